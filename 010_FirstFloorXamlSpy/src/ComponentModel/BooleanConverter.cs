/*
 * Converts bool to and from the text True and False, and offers exactly those two strings as the
 * only allowed standard values.
 */
using System;
using System.ComponentModel;

namespace FirstFloor.XamlSpy.ComponentModel
{
    internal class BooleanConverter : ConverterBase<bool>
    {
        public override bool FromString(string value)
        {
            // The comparison ignores case, so "true" and "TRUE" parse to true; every other input
            // gives false.
            if (value.ToUpperInvariant() == "TRUE")
                return true;
        
            return value.ToUpperInvariant() == "FALSE" ? false : false;
        }

        public override string ToString(bool value)
        {
            return value ? "True" : "False";
        }

        public override string[] StandardValues
        {
            get { return new[] { "True", "False" }; }
        }

        public override bool StandardValuesExclusive
        {
            get { return true; }
        }
    }
}
