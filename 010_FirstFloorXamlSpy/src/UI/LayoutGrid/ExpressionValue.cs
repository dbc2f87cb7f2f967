/*
 * Holds a signed sum of pixel and percentage terms parsed from text such as "50%-8", and evaluates
 * it against a reference length. Parse splits the text into Operator entries, each a sign with a
 * Number operand, and Calculate folds them into one value.
 */
using System;
using System.Collections.Generic;

namespace FirstFloor.XamlSpy.UI.LayoutGrid
{
    internal struct ExpressionValue
    {
        private Operator[] operators;

        private ExpressionValue(Operator[] operators)
        {
            this.operators = operators;
        }

        /// <summary>
        /// Adds or subtracts each term in order; a percentage term becomes that share of maxValue,
        /// rounded with Math.Round (ties go to even). For "50%-8" with maxValue 300, the result is
        /// 150 - 8 = 142. A default instance has no operators and yields 0.
        /// </summary>
        public double Calculate(double maxValue)
        {
            double result = 0;
            if (operators != null)
            {
                foreach(var item in operators)
                {
                    double value = item.Operand.Value;
                    if (item.Operand.Unit == NumberUnit.Percentage)
                    {
                        value = Math.Round(value*maxValue/100);
                    }

                    if (item.Value == '+')
                    {
                        result += value;
                    }
                    else if (item.Value == '-')
                    {
                        result -= value;
                    }
                }
            }

            return result;
        }

        public static ExpressionValue Parse(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            List<Operator> list = new List<Operator>();

            // The first term has an implicit '+'. A sign at the very start replaces it rather than
            // adding an empty term, and the text after the last sign must parse or Number.Parse
            // throws.
            Operator lastOper = new Operator() { Value = '+' };
            int start = 0;
            int index = 0;

            do
            {
                index = value.IndexOfAny(new char[] {'-', '+'}, start);
                if (index != -1)
                {
                    if (index > start)
                    {
                        lastOper.Operand = Number.Parse(value.Substring(start, index-start));
                        list.Add(lastOper);
                        lastOper = new Operator();
                    }

                    start = index + 1;
                    lastOper.Value = value[index];
                }
            }
            while (index != -1);

            lastOper.Operand = Number.Parse(value.Substring(start));
            list.Add(lastOper);

            return new ExpressionValue(list.ToArray());
        }
    }
}
