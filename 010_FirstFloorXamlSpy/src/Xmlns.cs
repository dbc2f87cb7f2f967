/*
 * Collects fixed XML namespace URIs for XAML, manifest and deployment documents as constants, and
 * builds XAML namespace strings that point at CLR namespaces.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FirstFloor.XamlSpy
{
    public static class Xmlns
    {
        public const String AppxManifest = "http://schemas.microsoft.com/appx/2010/manifest";
        public const String AppxManifest2013 = "http://schemas.microsoft.com/appx/2013/manifest";
        public const String Client = "http://schemas.microsoft.com/client/2007";
        public const String ClientDeployment = "http://schemas.microsoft.com/client/2007/deployment";
        public const String ResourceDictionaryKey = "http://schemas.microsoft.com/xps/2005/06/resourcedictionary-key";
        public const String WindowsPhoneDeployment = "http://schemas.microsoft.com/windowsphone/2009/deployment";
        public const String WindowsPhone2012Deployment = "http://schemas.microsoft.com/windowsphone/2012/deployment";
        public const String Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        public const String XamlPresentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        public const String Xml = "http://www.w3.org/XML/1998/namespace";

        /// <summary>
        /// Prefix conventionally bound to the Xaml namespace.
        /// </summary>
        public const String PrefixXaml = "x";

        /// <summary>
        /// Uses the WinRT "using:" form with the namespace only, e.g. a type in Foo.Bar gives
        /// "using:Foo.Bar", and a type with no namespace gives "using:".
        /// </summary>
        public static String CreateXmlns(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            return String.Format(CultureInfo.InvariantCulture, "using:{0}", type.Namespace);
        }

        /// <summary>
        /// Builds the form that names the assembly as well, e.g.
        /// "clr-namespace:Foo.Bar;assembly=Foo".
        /// </summary>
        private static String CreateXmlns(String clrNamespace, String assemblyName)
        {
            return String.Format(CultureInfo.InvariantCulture, "clr-namespace:{0};assembly={1}", clrNamespace, assemblyName);
        }

		private static Dictionary<string, string> xmlnsMap =
			new Dictionary<string, string>();
    }
}
