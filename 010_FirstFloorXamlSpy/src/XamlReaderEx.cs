using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;

namespace FirstFloor.XamlSpy
{
    public static class XamlReaderEx
    {
        public static object LoadXaml(string xaml, params object[] o)
        {
            // Formatting is applied only when arguments are given, so braces in plain XAML are not
            // read as placeholders.
            if (o.Length > 0)
            {
                xaml = string.Format(CultureInfo.InvariantCulture, xaml, o);
            }
            try
            {
                return XamlReader.Load(xaml);
            }
            catch (XamlParseException xe)
            {
                // XamlParseException might wrap the exception we really want to caught.
                //
                // NOTE: XamlParseException has an InnerException but does not passthrough
                // exceptions via Message or ToString(). The only way to get at it is
                // via XamlParseException.Data.

                var msg = xe.Data["RestrictedDescription"] as string;
                if (msg != null)
                {
                    throw new ArgumentException(msg);
                }
                throw;
            }
        }

        internal static ControlTemplate LoadTemplate(string controlName)
        {
            // The resource name follows "<root namespace>.Assets.<control>Template.xaml".
            string file = string.Format(CultureInfo.InvariantCulture, "{0}.Assets.{1}Template.xaml", "FirstFloor.XamlSpy", controlName);
            TypeInfo ti = typeof(XamlReaderEx).GetTypeInfo();
            Assembly a = ti.Assembly;
            // A missing resource gives a null stream, and the StreamReader then throws.
            using (Stream s = a.GetManifestResourceStream(file))
            {
                using (StreamReader reader = new StreamReader(s))
                {
                    return (ControlTemplate)XamlReader.Load(reader.ReadToEnd());
                }
            }
        }
    }
}
