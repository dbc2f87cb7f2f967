/*
 * Holds an XPath number literal as text and parses it on demand with the invariant culture.
 */
namespace FirstFloor.XamlSpy.Services.Tree.XPath
{
    using System.Globalization;
    using System.IO;

    internal class NumberExpression : Expression
    {
        public string Value { get; set; }
        
        /// <summary>
        /// Used for positions. A literal with a fraction, such as 2.5, makes int.Parse throw
        /// FormatException.
        /// </summary>
        public int IntValue 
        {
            get 
            {
                return int.Parse(this.Value, NumberStyles.Integer, CultureInfo.InvariantCulture); 
            }
        }

        /// <summary>
        /// Used for attribute comparisons; accepts forms such as 1.5 or 1e3.
        /// </summary>
        public double DoubleValue
        {
            get
            {
                return double.Parse(this.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }

        public override void Print(StringWriter writer, int indent = 0)
        {
            writer.WriteLine("{0}Number {1}", new string(' ', indent), this.Value);
        }
    }
}
