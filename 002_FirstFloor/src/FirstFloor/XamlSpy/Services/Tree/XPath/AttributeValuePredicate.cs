/*
 * XPath predicate that compares a named member of a node with a constant. The constant is either a
 * string or a number, depending on which constructor built the predicate. The member is read
 * through the node's member service, and a node without that member fails.
 */
using System;
using System.Collections.Generic;
using CodePlex.XPathParser;

namespace FirstFloor.XamlSpy.Services.Tree.XPath
{
    internal class AttributeValuePredicate : IPredicate
    {
        private readonly string attributeName;
        private readonly string strValue;
        private readonly double dblValue;
        private readonly XPathOperator op;

        /// <summary>
        /// Leaves dblValue at 0, and a non-null value selects string comparison. Passing null for
        /// value makes Evaluate compare numerically against 0.
        /// </summary>
        public AttributeValuePredicate(string attributeName, string value, XPathOperator op)
        {
            this.attributeName = attributeName;
            this.strValue = value;
            this.op = op;
        }

        /// <summary>
        /// Leaves strValue null, which is what selects numeric comparison.
        /// </summary>
        public AttributeValuePredicate(string attributeName, double value, XPathOperator op)
        {
            this.attributeName = attributeName;
            this.dblValue = value;
            this.op = op;
        }

        public bool Evaluate<T>(ITreeService<T> service, T node, IList<T> nodeSet)
            where T : class
        {
            // The form without an attribute name is not supported here, unlike AttributePredicate,
            // where a null name passes every node.
            if (this.attributeName == null)
                throw new NotSupportedException();

            object value;
            if (node.GetMemberService().TryGetValue(node, this.attributeName, out value))
            {
                return (this.strValue != null) ? this.EvaluateString(value) : this.EvaluateNumber(value);
            }

            return false;
        }

        /// <summary>
        /// Accepts int, double, bool (as 1 or 0) and any enum (as its underlying numeric value).
        /// Any other type, strings included, fails the comparison. So a member holding true
        /// compares equal to 1.
        /// </summary>
        private bool TryConvertToDouble(object value, out double result)
        {
            if (value is int)
            {
                result = (int) value;
                return true;
            }

            if (value is double)
            {
                result = (double)value;
                return true;
            }

            if (value is bool)
            {
                result = (bool)value ? 1 : 0;
                return true;
            }

            if (value is Enum)
            {
                result = Convert.ToDouble(value);
                return true;
            }

            result = 0;
            return false;
        }

        private bool TryConvertToString(object value, out string result)
        {
            return ServiceProvider
                .GetService<ConverterService>()
                .TryConvertToString(value, out result);
        }

        private bool EvaluateNumber(object value)
        {
            double d;
            if (this.TryConvertToDouble(value, out d))
            {
                // Only =, >=, >, <= and < are handled; any other operator yields false.
                switch (this.op)
                {
                    case XPathOperator.Eq:
                        return d == this.dblValue;
                    case XPathOperator.Ge:
                        return d >= this.dblValue;
                    case XPathOperator.Gt:
                        return d > this.dblValue;
                    case XPathOperator.Le:
                        return d <= this.dblValue;
                    case XPathOperator.Lt:
                        return d < this.dblValue;
                    default:
                        break;
                }
            }

            return false;
        }

        private bool EvaluateString(object value)
        {
            string s;
            if (this.TryConvertToString(value, out s))
            {
                // Only equality is supported, as exact case-sensitive ordinal equality of the
                // converted text; other operators yield false.
                switch (this.op)
                {
                    case XPathOperator.Eq:
                        return (s == this.strValue);
                    default:
                        break;
                }
            }

            return false;
        }
    }
}
