using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

/// <summary>
/// Describes the settings of a <see cref="Binding"/> as name/value pairs
/// </summary>
internal sealed class BindingPropertyList : ValueConverter<Binding> {
    /// <summary>
    /// Binding to array of property values
    /// </summary>
    /// <remarks>
    /// Used to append binding data in format
    /// [0] = "ConverterCulture", [1] = binding.ConverterCulture.Name
    /// </remarks>
    public override IEnumerable<KeyValuePair<string, string>> GetDetails(Binding binding) {
        // An empty path is left out, so a binding to the data context itself shows no Path entry.
        if (binding.Path != null) {
            if (!String.IsNullOrEmpty(binding.Path.Path)) { 
                yield return new KeyValuePair<string, string>("Path", binding.Path.Path);
            }
        }

        // Culture and parameter are only reported alongside a converter, even when set without
        // one.
        if (binding.Converter != null) {
            // Only the short type name is shown, not the full name.
            yield return new KeyValuePair<string, string>("Converter", string.Format(CultureInfo.InvariantCulture, "{0}", binding.Converter.GetType().Name));
            if (binding.ConverterCulture != null) {
                yield return new KeyValuePair<string, string>("ConverterCulture", binding.ConverterCulture.Name);
            }

            if (binding.ConverterParameter != null) {
                yield return new KeyValuePair<string, string>("ConverterParameter", binding.ConverterParameter.ToString());
            }
        }

        // OneWay is treated as the default and omitted; any other mode, including Default, is
        // listed.
        if (binding.Mode != BindingMode.OneWay) {
            yield return new KeyValuePair<string, string>("Mode", binding.Mode.ToString());
        }

        if (!String.IsNullOrEmpty(binding.ElementName)) {
            yield return new KeyValuePair<string, string>("ElementName", binding.ElementName);
        }
    }
}
