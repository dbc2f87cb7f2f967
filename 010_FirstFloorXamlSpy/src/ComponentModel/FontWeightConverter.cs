/*
 * Maps FontWeight values to and from the names of the static properties on FontWeights through
 * ConverterBase helpers, and offers only those names as choices.
 */
using Windows.UI.Text;

namespace FirstFloor.XamlSpy.ComponentModel
{
    class FontWeightConverter : ConverterBase<FontWeight>
    {
        public override FontWeight FromString(string value)
        {
            return GetStaticPropertyValue(typeof(FontWeights), value);
        }

        public override string ToString(FontWeight value)
        {
            return GetStaticPropertyName(typeof(FontWeights), value);
        }

        public override string[] StandardValues
        {
            get { return GetStaticPropertyNames(typeof(FontWeights), false); }
        }

        public override bool StandardValuesExclusive
        {
            get { return true; }
        }
    }
}
