using System;
using System.Runtime.Serialization;
using Windows.UI;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Provides a container for xap details.
    /// </summary>
    [DataContract(Name = "app")]
    public class XamlApplicationInfo
    {
        /// <summary>
        /// Initializes a new instance of the XamlApplicationInfo class.
        /// </summary>
        public XamlApplicationInfo()
        {
            // DataContractSerializer does not run constructors, so this Transparent default
            // applies only to instances built in code. A deserialized instance takes
            // IconBackground from "ib" or gets the default Color. ProcessId and IsAttached carry
            // no DataMember, so they never travel and are null and false after deserialization.
            // The short member names are the wire contract and must match the peer.
            IconBackground = Colors.Transparent;
        }

        /// <summary>
        /// Gets or sets the application name.
        /// </summary>
        [DataMember(Name = "n")]
        public String Name { get; set; }

        /// <summary>
        /// Gets or sets the application description.
        /// </summary>
        [DataMember(Name = "d")]
        public String Description { get; set; }

        /// <summary>
        /// Gets or sets the application platform.
        /// </summary>
        [DataMember(Name = "p")]
        public Platform Platform { get; set; }

        /// <summary>
        /// Gets or sets the version of the platform targeted by the application, e.g. "4.0".
        /// </summary>
        [DataMember(Name = "v")]
        public String PlatformVersion { get; set; }

        /// <summary>
        /// Gets or sets the application architecture.
        /// </summary>
        [DataMember(Name = "a")]
        public String Architecture { get; set; }

        /// <summary>
        /// Gets or sets the XAP's source.
        /// </summary>
        [DataMember(Name = "s")]
        public Uri Source { get; set; }

        /// <summary>
        /// Gets or sets the Windows Store package ID.
        /// </summary>
        [DataMember(Name = "ai")]
        public String ApplicationId { get; set; }

        /// <summary>
        /// Gets or sets the application type.
        /// </summary>
        [DataMember(Name = "at")]
        public XamlApplicationType ApplicationType { get; set; }

        /// <summary>
        /// Identifies an application, i.e. all versions of the same application will have the same family id.
        /// A family id is, for example, stored in a Windows Phone 8 application manifest file (WMAppManifest.xml).
        /// Another example is WPF applications, which gain a special "family id" when published, i.e. an application
        /// will have a Publisher key in its subkey in
        /// HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Uninstall\[GUID], which identifies its family and can
        /// thus be used as its family id.
        /// </summary>
        [DataMember(Name = "fi")]
        public String FamilyId { get; set; }

        /// <summary>
        /// Gets or sets application icon.
        /// Supported formats: .jpeg, .png.
        /// </summary>
        [DataMember(Name = "i")]
        public Byte[] Icon { get; set; }

        /// <summary>
        /// Gets or sets the color used when rendering application icon over a background.
        /// </summary>
        [DataMember(Name = "ib")]
        public Color IconBackground { get; set; }

        /// <summary>
        /// Gets or sets the application's process ID.
        /// </summary>
        public Int32? ProcessId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this application is attached.
        /// </summary>
        public Boolean IsAttached { get; set; }
    }
}
