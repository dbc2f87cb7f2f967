/*
 * Receives callbacks from the XPath parser and builds the Expression tree used for tree queries.
 * Each callback wraps its arguments in the matching node type without checking them. Unsupported
 * constructs, such as functions or variables, are therefore only detected when the tree is
 * resolved. Sub-expressions arrive already built, so the tree is assembled bottom-up.
 */
namespace FirstFloor.XamlSpy.Services.Tree.XPath
{
    using System;
    using System.Collections.Generic;
    using System.Xml.XPath;
    using CodePlex.XPathParser;

    internal class XPathExpressionBuilder : IXPathBuilder<Expression>
    {
        /// <summary>
        /// No state is kept between builds, so there is nothing to reset.
        /// </summary>
        public void StartBuild()
        {
        }

        /// <summary>
        /// The finished root is returned unchanged.
        /// </summary>
        public Expression EndBuild(Expression result)
        {
            return result;
        }

        /// <summary>
        /// Attribute node tests are kept as axis expressions so that PredicateExpression and
        /// OperatorExpression can recognise them by NodeType.
        /// </summary>
        public Expression Axis(XPathAxis xpathAxis, XPathNodeType nodeType, string prefix, string name)
        {
            return new AxisExpression() { XPathAxis = xpathAxis, NodeType = nodeType, Prefix = prefix, Name = name };
        }

        public Expression Function(string prefix, string name, IList<Expression> args)
        {
            return new FunctionExpression() { Prefix = prefix, Name = name, Arguments = args };
        }

        /// <summary>
        /// A path such as a/b becomes a join that resolves Left first and feeds its results to
        /// Right as context.
        /// </summary>
        public Expression JoinStep(Expression left, Expression right)
        {
            return new JoinStepExpression() { Left = left, Right = right };
        }

        public Expression Number(string value)
        {
            return new NumberExpression() { Value = value };
        }

        public Expression Operator(XPathOperator op, Expression left, Expression right)
        {
            return new OperatorExpression() { Operator = op, Left = left, Right = right };
        }

        /// <summary>
        /// The condition is interpreted later by PredicateExpression, for example [2] as a
        /// position.
        /// </summary>
        public Expression Predicate(Expression node, Expression condition, bool reverseStep)
        {
            return new PredicateExpression() { Node = node, Condition = condition, ReverseStep = reverseStep };
        }

        public Expression String(string value)
        {
            return new StringExpression() { Value = value };
        }

        public Expression Variable(string prefix, string name)
        {
            return new VariableExpression() { Prefix = prefix, Name = name };
        }
    }
}
