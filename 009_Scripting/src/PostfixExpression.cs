/*
 * Holds an expression as a sequence of evaluators in postfix order and runs them against one
 * shared stack to compute its value. Evaluate creates a stack bound to the parent container, lets
 * each evaluator work on it in turn, and returns the value left on top.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Scripting
{
	/// <summary>
	/// A postfix expression is the expression that remains after the expression
	/// is executed.
	/// </summary>
	public class PostfixExpression : Statement
	{
		/// <summary>
		/// The evalators of this sequence.
		/// </summary>
		private List<Evaluator> _evaluators = new List<Evaluator>();

		public PostfixExpression(Container parent) : base (parent)
		{
		}

		protected PostfixExpression(Container parent, List<Evaluator> evaluators) : base(parent)
		{
			_evaluators = evaluators;
		}

		public void Add(Evaluator evaluator)
		{
			_evaluators.Add(evaluator);
			evaluator.Owner = this;
		}

		public override Statement New(Container parent)
		{
			// The copy shares this object's evaluator list, so only the parent container differs
			// between the two.
			return new PostfixExpression(parent, _evaluators);
		}

		public override void Run()
		{
			// When run as a statement, the computed value is discarded.
			Evaluate();
		}

		public Value Evaluate()
		{
            EvaluatorStack stack = new EvaluatorStack(Parent);
			foreach (var evaluator in _evaluators)
			{
				evaluator.Evaluate(stack);
			}
            return stack.PopValue();
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			for (int i = 0; i < _evaluators.Count; i++)
			{
				if (i > 0)
				{
					sb.Append(", ");
				}
				sb.Append(_evaluators[i].ToString());
			}
			return sb.ToString();
		}

        public override void Decompile(StringBuilder sb, int indentLevel)
        {
			sb.AppendFormat("{0}{1};\n", Indent(indentLevel), this);
		}
	}
}
