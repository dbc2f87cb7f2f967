using System;

namespace FirstFloor.XamlSpy.Platforms.WindowsPhone
{
    /// <summary>
    /// Windows Phone platform versions.
    /// </summary>
    public static class WindowsPhoneVersions
    {
        /// <summary>
        /// Windows Phone 7.0/7.1.
        /// </summary>
        public const int V7 = 10;
        /// <summary>
        /// Windows Phone 8.
        /// </summary>
        public const int V8 = 11;
        /// <summary>
        /// Windows Phone 8.1.
        /// </summary>
        public const int V81 = 12;

        /// <summary>
        ///  Translates the SDK version into Visual Studio platform version.
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static int Translate(Version version)
        {
            if (version.Major == 8)
            {
                if (version.Minor == 0)
                {
                    return V8;
                }
                return V81;
            }
            return V7;
        }
    }
}
