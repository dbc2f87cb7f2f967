namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// The licence this install runs under. The licence store (LicenseInfo) reads its keys through
    /// the obfuscator's runtime and is not built (README), so no licence can be had: every install
    /// is restricted, and the limits of the free edition apply.
    /// </summary>
    public sealed class LicenseStatus
    {
        private static readonly LicenseStatus current = new LicenseStatus();

        private LicenseStatus()
        {
        }

        public static LicenseStatus GetCurrent()
        {
            return current;
        }

        public bool IsRestricted()
        {
            return true;
        }
    }
}
