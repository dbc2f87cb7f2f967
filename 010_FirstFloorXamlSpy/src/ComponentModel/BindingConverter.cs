/*
 * Formats a XAML Binding as markup-extension text for display, and turns off conversion from
 * strings. ToString joins the key/value pairs that GetBindingProperties yields lazily, so only the
 * settings that pass its checks appear in the text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Windows.UI.Xaml.Data;

namespace FirstFloor.XamlSpy.ComponentModel
{
    // Type converter for XAML binding
    internal class BindingConverter : ConverterBase<Binding>
    {
        public override bool CanConvertFromString
        {
            get { return false; }
        }

        public override string ToString(Binding value)
        {
            var s = new StringBuilder("{Binding");
            var isFirst = true;
            foreach (var x in GetBindingProperties(value))
            {
                // The first pair is written as " Path=x" and later ones as ", Mode=TwoWay", giving
                // {Binding Path=x, Mode=TwoWay}; with no pairs the result is just {Binding}.
                s.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}={2}", isFirst ? "" : ",", x.Key, x.Value);
                isFirst = false;
            }
            s.Append("}");
            return s.ToString();
        }

        private static IEnumerable<KeyValuePair<string, string>> GetBindingProperties(Binding binding)
        {
            if (binding.Path != null && !string.IsNullOrEmpty(binding.Path.Path))
                yield return new KeyValuePair<string, string>("Path", binding.Path.Path);
        
            if (binding.Converter != null)
            {
                // The converter is shown by its runtime type name as a StaticResource reference,
                // not by a resource key.
                yield return new KeyValuePair<string, string>("Converter", string.Format(CultureInfo.InvariantCulture,
                    "{{StaticResource {0}}}", binding.Converter.GetType().Name));
            
                // ConverterLanguage and ConverterParameter are emitted only when a converter is
                // set.
                if (!string.IsNullOrEmpty(binding.ConverterLanguage))
                    yield return new KeyValuePair<string, string>("ConverterLanguage", binding.ConverterLanguage);

                if (binding.ConverterParameter != null)
                    yield return new KeyValuePair<string, string>("ConverterParameter", binding.ConverterParameter.ToString());
            }

            // OneWay is left out, so only other modes appear.
            if (binding.Mode != BindingMode.OneWay)
                yield return new KeyValuePair<string, string>("Mode", binding.Mode.ToString());

            if (!string.IsNullOrEmpty(binding.ElementName))
                yield return new KeyValuePair<string, string>("ElementName", binding.ElementName);
        }
    }
}
