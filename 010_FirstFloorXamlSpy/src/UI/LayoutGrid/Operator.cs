/*
 * Pairs a sign character, '+' or '-' when produced by ExpressionValue.Parse, with its operand.
 */
namespace FirstFloor.XamlSpy.UI.LayoutGrid
{
    internal struct Operator
    {
        public char Value { get; set; }
        public Number Operand { get; set; }
    }
}
