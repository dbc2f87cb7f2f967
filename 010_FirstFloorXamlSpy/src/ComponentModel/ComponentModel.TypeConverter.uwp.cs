/*
 * Converts only the exact text "TransitionCollection" into a new, empty TransitionCollection and
 * offers that text as its single standard value.
 */
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace FirstFloor.XamlSpy.ComponentModel
{
    internal class TransitionCollectionConverter : ConverterBase<TransitionCollection>
    {
        private const string Transitions = "TransitionCollection";

        /// <summary>
        /// This converter reports that it cannot turn a value into text, so it only works from
        /// string to collection.
        /// </summary>
        public override bool CanConvertToString
        {
            get { return false; }
        }

        public override sealed bool StandardValuesExclusive
        {
            get { return true; }
        }

        public override string[] StandardValues
        {
            get { return new[] { Transitions }; }
        }

        public override TransitionCollection FromString(string value)
        {
            // The string == comparison is ordinal and case-sensitive, so any other text, including
            // null, yields null.
            if (value == Transitions)
            {
                return new TransitionCollection();
            }
            return null;
        }
    }
}
