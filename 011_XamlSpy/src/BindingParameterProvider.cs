/*
 * Turns a Binding into name/value pairs for display, produced lazily in a fixed order and only for
 * settings that are present: the path, the converter details, a mode other than OneWay, and the
 * element name.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;

using Windows.UI.Xaml.Data;

#endregion

/// <summary>Describes the settings of a binding as key/value pairs.</summary>
internal sealed class BindingParameterProvider : ParameterProvider<Binding> {
    protected override IEnumerable<KeyValuePair<string, string>> GetParameters(Binding binding) {
        if (binding.Path != null && !string.IsNullOrEmpty(binding.Path.Path)) {
            yield return new KeyValuePair<string, string>("Path", binding.Path.Path);
        }

        // Converter language and parameter are nested here, so they are reported only when a
        // converter is set, even if they were assigned without one.
        if (binding.Converter != null) {
            yield return new KeyValuePair<string, string>("Converter", string.Format(CultureInfo.InvariantCulture, "{0}", binding.Converter.GetType().Name));

            if (!string.IsNullOrEmpty(binding.ConverterLanguage)) {
                yield return new KeyValuePair<string, string>("ConverterLanguage", binding.ConverterLanguage);
            }

            if (binding.ConverterParameter != null) {
                yield return new KeyValuePair<string, string>("ConverterParameter", binding.ConverterParameter.ToString());
            }
        }

        // OneWay is left out, so a TwoWay binding yields the pair Mode/TwoWay while a OneWay
        // binding adds nothing.
        if (binding.Mode != BindingMode.OneWay) {
            yield return new KeyValuePair<string, string>("Mode", binding.Mode.ToString());
        }

        if (!string.IsNullOrEmpty(binding.ElementName)) {
            yield return new KeyValuePair<string, string>("ElementName", binding.ElementName);
        }
    }
}
