/*
 * Turns a Binding into name/value text pairs and yields only the settings that differ from their
 * defaults, so a plain binding produces few or no pairs. Because the method is an iterator, a null
 * binding fails only on the first MoveNext, not at the call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using FirstFloor.XamlSpy;

internal sealed class BindingSerializer : ExpressionBase<Binding> {
	
	public static IEnumerable<KeyValuePair<string, string>> GetBindingProperties(Binding binding) {
		if (binding.Path != null && !string.IsNullOrEmpty(binding.Path.Path)) {
			yield return new KeyValuePair<string, string>(StringResources.ym(-1524101909), binding.Path.Path);
		}
		
		if (binding.Converter != null) {
			// The converter is described only by its runtime type name, formatted with the
			// invariant culture.
			yield return new KeyValuePair<string, string>(StringResources.ym(-1524101920), string.Format(System.Globalization.CultureInfo.InvariantCulture, StringResources.ym(-1524101872), binding.Converter.GetType().Name));
		}
		
		if (binding.ConverterCulture != null) {
			yield return new KeyValuePair<string, string>(StringResources.ym(-1524101837), binding.ConverterCulture.Name);
		}
		
		if (binding.ConverterParameter != null) {
			yield return new KeyValuePair<string, string>(StringResources.ym(-1524101852), binding.ConverterParameter.ToString());
		}
		
		// OneWay is left out, so a OneWay binding with no other settings yields nothing.
		if (binding.Mode != BindingMode.OneWay) {
			yield return new KeyValuePair<string, string>(StringResources.ym(-1524101821), binding.Mode.ToString());
		}
		
		if (!string.IsNullOrEmpty(binding.ElementName)) {
			yield return new KeyValuePair<string, string>(StringResources.ym(-1524101768), binding.ElementName);
		}
	}
}
