/*
 * Attribute that marks a method or class with a minimum Version, parsed from a string.
 */
using System;

namespace FirstFloor.XamlSpy.Services.Proxy
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public class RequiredVersionAttribute : Attribute
    {
        #region Private Fields

        private Version _version;

        #endregion

        #region Public Methods

        /// <summary>
        /// The string is parsed when the attribute is instantiated, so a malformed value throws at
        /// that point rather than at compile time.
        /// </summary>
        public RequiredVersionAttribute(string version)
        {
            Version = new Version(version);
        }

        public Version Version
        {
            get { return _version; }
            private set { _version = value; }
        }

        #endregion
    }
}
