using System;
using System.IO;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// The licence of this installation, as the options page shows it. A licence file is signed by
    /// the maker and can only be checked with the maker's key, which this code base doesn't hold
    /// (README, "Stand-ins"): every licence file is refused, and the store is always the evaluation
    /// licence, with no licensee, issued and running until today.
    /// </summary>
    internal class LicenseStore
    {
        private LicenseStore()
        {
        }

        /// <summary>
        /// Gets the licence of this installation: the evaluation licence.
        /// </summary>
        public static LicenseStore Retrieve()
        {
            return new LicenseStore();
        }

        /// <summary>
        /// Reads a licence file. Its signature can't be checked, so it is refused.
        /// </summary>
        public static LicenseStore FromXml(string xml)
        {
            throw new InvalidDataException("Invalid license file.");
        }

        /// <summary>
        /// Saves the licence where <see cref="Retrieve"/> finds it. The evaluation licence is the one
        /// found without a file, so nothing is written.
        /// </summary>
        public void SaveExternal()
        {
        }

        public string GetLicensee()
        {
            return null;
        }

        public LicenseScope GetLicenseType()
        {
            return LicenseScope.Evaluation;
        }

        public DateTime GetIssueDate()
        {
            return DateTime.Today;
        }

        public DateTime GetExpirationDate()
        {
            return DateTime.Today;
        }

        public int GetUpdateDays()
        {
            return 0;
        }

        public bool Expired()
        {
            return false;
        }

        public string GetProfessionalLicenseType()
        {
            return null;
        }
    }
}
