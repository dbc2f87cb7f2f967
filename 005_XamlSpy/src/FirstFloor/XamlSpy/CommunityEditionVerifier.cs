namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Tells whether the features of the paid editions are closed: they are where the licence is
    /// restricted.
    /// </summary>
    public static class CommunityEditionVerifier
    {
        public static bool Verify()
        {
            return LicenseStatus.GetCurrent().IsRestricted();
        }
    }
}
