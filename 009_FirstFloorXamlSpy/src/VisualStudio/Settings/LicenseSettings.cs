/*
 * Shows a LicenseStore as read-only text rows in a property grid. ExpandableObjectConverter lets
 * the grid expand the object into these rows, and ToString supplies the one-line summary shown
 * while it is collapsed. Each getter asks the store again on every read, so nothing is cached
 * here. LicenseSettingsEditor builds a new instance whenever a license file is chosen, and
 * GetLicense hands the wrapped store back to code that needs it.
 */
using System.ComponentModel;
using System.Globalization;

namespace FirstFloor.XamlSpy.VisualStudio.Settings
{
    [TypeConverter(typeof (ExpandableObjectConverter))]
    public class LicenseSettings
    {
        /// <summary>
        /// Set once by the constructor; every property reads from this store.
        /// </summary>
        private readonly LicenseStore _license;

        internal LicenseSettings(LicenseStore license)
        {
            _license = license;
        }

        internal LicenseStore GetLicense()
        {
            return _license;
        }

        [DisplayName("Licensed to")]
        [Description("The licensee full name.")]
        [ReadOnly(true)]
        public string Licensee
        {
            get { return _license.GetLicensee(); }
        }

        [DisplayName("License type")]
        [Description("The type of the license.")]
        [ReadOnly(true)]
        public string LicenseType
        {
            get { return _license.GetLicenseType().ToString(); }
        }

        [DisplayName("Issue date")]
        [Description("The date the license was issued.")]
        [ReadOnly(true)]
        public string IssueDate
        {
            get { return _license.GetIssueDate().ToLongDateString(); }
        }

        [DisplayName("Expiration date")]
        [Description("License expiration date. Upon expiration you can continue to use XAML Spy, but you no longer have access to XAML Spy updates.")]
        [ReadOnly(true)]
        public string ExpirationDate
        {
            get
            {
                // The checks run in order: a positive update-day count wins, then expiry, then the
                // disabled text.
                string d = _license.GetExpirationDate().ToLongDateString();
                int i = _license.GetUpdateDays();

                // With 30 update days left the row reads as the long date followed by ", (30 days
                // left too receive updates)".
                if (i > 0)
                {
                    return TextFormatter.Format("{0}, ({1} days left too receive updates)", d,i);
                }

                // Reached only when no update days remain (zero or negative).
                if (_license.Expired())
                {
                    return TextFormatter.Format("{0} (expired)",d);
                }

                return TextFormatter.Format("{0} (updates are disabled)",d);
            }
        }

        [DisplayName("Expired")]
        [Description("Indicates whether the license has expired.")]
        [ReadOnly(true)]
        public YesNo Expired
        {
            // Mapped to YesNo so the grid shows a word instead of True/False.
            get { return _license.Expired() ? YesNo.Yes : YesNo.No; }
        }

        [DisplayName("Scope")]
        [Description("Specifies the scope of the license.")]
        [ReadOnly(true)]
        public string Scope
        {
            get
            {
                if (_license.GetLicenseType() == LicenseScope.Evaluation)
                {
                    return "XAML Spy is in evaluation mode";
                }

                if (_license.GetLicenseType() == LicenseScope.Personal)
                {
                    return "Free use for non-commercial development";
                }

                if (_license.GetLicenseType() == LicenseScope.Professional)
                {
                    return string.Format(CultureInfo.InvariantCulture, "Commercial{0}, 1 Developer", _license.GetProfessionalLicenseType(), _license.GetProfessionalLicenseType() == "Individual" ? "" : " Site/Company");
                }

                // Any value outside the three known scopes gives null, and the grid then shows an
                // empty cell.
                return null;
            }
        }

        public override string ToString()
        {
            // Kept as is for evaluation licenses, which have no licensee to show.
            string text = "unlicensed";

            if (_license.GetLicenseType() != LicenseScope.Evaluation)
            {
                text = string.Format(CultureInfo.InvariantCulture, "Licensed to {0}", Licensee);
            }

            // The expiry suffix applies to every scope, so an expired evaluation shows "unlicensed
            // (expired)".
            if (_license.Expired())
            {
                text = string.Format(CultureInfo.InvariantCulture, "{0} (expired)", text);
            }

            return text;
        }
    }
}
