/*
 * Converts a FontFamily to its Source string and back by building a new FontFamily from the text,
 * and suggests a fixed list of common font names.
 */
using Windows.UI.Xaml.Media;

namespace FirstFloor.XamlSpy.ComponentModel
{
    class FontFamilyConverter : ConverterBase<FontFamily>
    {
        public override FontFamily FromString(string value)
        {
            return new FontFamily(value);
        }

        public override string ToString(FontFamily value)
        {
            return value.Source;
        }

        public override string[] StandardValues
        {
            get 
            {
                // A new array is built on each read; the list is only a suggestion, since
                // StandardValuesExclusive is false and FromString accepts any name.
                return new[] { "Arial", "Arial Black", "Arial Unicode MS", "Calibri", "Cambria", "Cambria Math", 
                               "Comic Sans MS", "Candara", "Consolas", "Constantia", "Corbel", "Courier New", "Georgia",
                               "Lucida Grande/Lucida Sans Unicode", "Portable User Interface", "Segoe UI", "Symbol", 
                               "Tahoma", "Times New Roman", "Trebuchet MS", "Verdana", "Wingdings", "Wingdings 2", 
                               "Wingdings 3" };
            }
        }

        public override bool StandardValuesExclusive
        {
            get { return false; }
        }
    }
}
