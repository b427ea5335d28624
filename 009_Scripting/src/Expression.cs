/*
 * A recursive-descent parser over a TokenReader that either evaluates an expression straight onto
 * an EvaluatorStack or compiles it into a PostfixExpression; the two paths mirror each other step
 * for step. It reads an operand first, then consumes binary operators in a loop. The right side of
 * each operator is parsed by EvaluateNextOperand or CompileNextOperand, which recurse while the
 * next operator takes precedence, so higher-precedence work comes out first. Lookahead pairs
 * GetNextToken with RestoreLastTokenPosition to put back a token that belongs to an outer
 * construct. Parentheses, function arguments and list indices each get a new Expression sharing
 * the same reader, so reader position is the state that links them.
 */
using System;

namespace Scripting
{
	public class Expression : Evaluator
	{
		/// <summary>
		/// Shared with every nested Expression created while parsing; its position advances as each
		/// one consumes tokens.
		/// </summary>
		private TokenReader _reader;

		public Expression(TokenReader reader)
		{
			_reader = reader;
		}

		/// <summary>
		/// Top-level entry: builds a fresh stack rooted at the given container, then rejects any
		/// character left after the expression, so trailing text is an error rather than being
		/// ignored.
		/// </summary>
		public Value Evaluate(Container parent)
		{
			Value value = GetValue(new EvaluatorStack(parent));
			if (_reader.HasNextChar())
				throw new ScriptingException(_reader, string.Format(ScriptingException.UnexpectedCharacterFormat, _reader.PeekNextChar()));
			return value;
		}

		public override void Compile(PostfixExpression postfixExpression)
		{
			CompileOperand(postfixExpression);
			Operator oper;
			// Loops only over operators at the outermost level; operators that take precedence
			// have already been consumed inside CompileNextOperand.
			while ((oper = GetBinaryOperator(postfixExpression)) != null)
				CompileNextOperand(postfixExpression, oper);
		}

		public override void Evaluate(EvaluatorStack stack)
		{
			EvaluateOperand(stack);
			Operator oper;
			while ((oper = GetBinaryOperator(stack)) != null)
				EvaluateNextOperand(stack, oper);
		}

		/// <summary>
		/// Evaluates and returns the value resulting from the expression.
		/// </summary>
		public override Value GetValue(EvaluatorStack stack)
		{
			Evaluate(stack);
			// Evaluate leaves exactly the expression's result on the stack, and popping it here
			// means GetValue leaves the stack as it found it.
			return stack.PopValue();
		}

		private void EvaluateOperand(EvaluatorStack stack)
		{
			// evaluate next operand on stack
			Token token = _reader.GetNextToken(Token.Types.Value, Token.Types.Identifier, Token.Types.Operator, Token.Types.ParenthOpen);
			if (token == null)
				throw new ScriptingException(ScriptingException.MissingOperand);

			switch (token.Type)
			{
				case Token.Types.Value:
					(token as ValueToken).Value.Evaluate(stack);
					break;
				case Token.Types.Identifier:
					// Identifiers are resolved by name in the stack's parent container; a result
					// that is neither a Function nor a Variable falls through to the
					// unknown-identifier error below.
					Evaluator evaluator = stack.Parent.GetIdentifier((token as IdentifierToken).Name);
					if (evaluator is Function)
					{
						Function function = evaluator as Function;
						int argumentCount = function.ArgumentCount;
						// if the function is constant, there is no function call to be made
						if (!function.IsConstant())
						{
							_reader.GetNextToken(Token.Types.ParenthOpen);
							if (argumentCount > 0)
								for (int i = 0; i < argumentCount; i++)
								{
									new Expression(_reader).Evaluate(stack);
									_reader.GetNextToken(i + 1 < argumentCount ? Token.Types.Comma : Token.Types.ParenthClose);
								}
							else
								_reader.GetNextToken(Token.Types.ParenthClose);
						}

						function.Evaluate(stack);
						break;
					}

					if (evaluator is Variable)
					{
						Variable variable = evaluator as Variable;

						token = _reader.PeekNextToken(null);
						// Peeking without consuming decides between an indexed read such as
						// list[i] and a plain variable read.
						if (token != null && token.Type == Token.Types.BracketOpen)
						{
							if (variable is ValueListVariable)
							{
								ValueListVariable valueListVariable = variable as ValueListVariable;
								_reader.GetNextToken(Token.Types.BracketOpen);
								new Expression(_reader).Evaluate(stack);
								_reader.GetNextToken(Token.Types.BracketClose);

								// The index expression has just been evaluated onto the stack,
								// right before this item evaluator runs.
								new ValueListVariableItem(valueListVariable).Evaluate(stack);
							}
							else
								throw new ScriptingException(string.Format(ScriptingException.UnexpectedTokenFormat, variable.Name));
						}
						else
						{
							variable.Evaluate(stack);
						}

						// Both the indexed and the plain form may be followed by a postfix
						// operator.
						HandlePostUnaryOperator(stack);
						break;
					}

					// The Function branch always breaks and the Variable branch always breaks or
					// throws, so token still holds the identifier token here.
					throw new ScriptingException(string.Format(ScriptingException.UnknownIdentifierFormat, (token as IdentifierToken).Name));
				case Token.Types.Operator:
					{
						Operator oper = (token as OperatorToken).Operator;
						// An operator in operand position must be prefix unary; if it can switch,
						// the shared Operator object is changed to its prefix form before its
						// operand is parsed.
						if (!oper.IsPrefixUnary())
						{
							if (!oper.CanSetPrefixUnary())
								throw new ScriptingException(string.Format(ScriptingException.InvalidTokenFormat, token.Text));

							oper.SetPrefixUnary();
						}
						// The prefix operator goes through the binary precedence path, so it binds
						// to the next operand plus any following operators that take precedence
						// over it.
						EvaluateNextOperand(stack, oper);
					}
					break;
				case Token.Types.ParenthOpen:
					{
						// The nested Expression stops at the first token that is not a binary
						// operator, which leaves ")" to be consumed here.
						new Expression(_reader).Evaluate(stack);
						_reader.GetNextToken(Token.Types.ParenthClose);
					}
					break;
				default:
					throw new ScriptingException(string.Format(ScriptingException.InvalidTokenFormat, token.Text));
			}
		}

		/// <summary>
		/// Mirrors EvaluateOperand token for token, but identifiers are resolved against
		/// postfixExpression.Parent and each step appends to the postfix expression instead of
		/// computing a value.
		/// </summary>
		private void CompileOperand(PostfixExpression postfixExpression)
		{
			// evaluate next operand on stack
			Token token = _reader.GetNextToken(Token.Types.Value, Token.Types.Identifier, Token.Types.Operator, Token.Types.ParenthOpen);
			if (token == null)
				throw new ScriptingException(ScriptingException.MissingOperand);

			switch (token.Type)
			{
				case Token.Types.Value:
					(token as ValueToken).Value.Compile(postfixExpression);
					break;
				case Token.Types.Identifier:
					Evaluator evaluator = postfixExpression.Parent.GetIdentifier((token as IdentifierToken).Name);
					if (evaluator is Function)
					{
						Function function = evaluator as Function;
						int argumentCount = function.ArgumentCount;
						// if the function is constant, there is no function call to be made
						if (!function.IsConstant())
						{
							_reader.GetNextToken(Token.Types.ParenthOpen);
							if (argumentCount > 0)
								for (int i = 0; i < argumentCount; i++)
								{
									new Expression(_reader).Compile(postfixExpression);
									_reader.GetNextToken(i + 1 < argumentCount ? Token.Types.Comma : Token.Types.ParenthClose);
								}
							else
								_reader.GetNextToken(Token.Types.ParenthClose);
						}

						function.Compile(postfixExpression);
						break;
					}

					if (evaluator is Variable)
					{
						Variable variable = evaluator as Variable;

						token = _reader.PeekNextToken(null);
						if (token != null && token.Type == Token.Types.BracketOpen)
						{
							if (variable is ValueListVariable)
							{
								ValueListVariable valueListVariable = variable as ValueListVariable;
								_reader.GetNextToken(Token.Types.BracketOpen);
								new Expression(_reader).Compile(postfixExpression);
								_reader.GetNextToken(Token.Types.BracketClose);

								new ValueListVariableItem(valueListVariable).Compile(postfixExpression);
							}
							else
								throw new ScriptingException(_reader, string.Format(ScriptingException.UnexpectedTokenFormat, variable.Name));
						}
						else
						{
							variable.Compile(postfixExpression);
						}

						HandlePostUnaryOperator(postfixExpression);
						break;
					}

					throw new ScriptingException(_reader, string.Format(ScriptingException.UnknownIdentifierFormat, (token as IdentifierToken).Name));
				case Token.Types.Operator:
					{
						Operator oper = (token as OperatorToken).Operator;
						if (!oper.IsPrefixUnary())
						{
							if (!oper.CanSetPrefixUnary())
								throw new ScriptingException(string.Format(ScriptingException.InvalidTokenFormat, token.Text));

							oper.SetPrefixUnary();
						}
						CompileNextOperand(postfixExpression, oper);
					}
					break;
				case Token.Types.ParenthOpen:
					{
						new Expression(_reader).Compile(postfixExpression);
						_reader.GetNextToken(Token.Types.ParenthClose);
					}
					break;
				default:
					throw new ScriptingException(string.Format(ScriptingException.InvalidTokenFormat, token.Text));
			}
		}
		/// <summary>
		/// Consumes the next token only if it is, or can be turned into, a postfix unary operator;
		/// anything else, including a binary operator, is put back for the caller.
		/// </summary>
		private void HandlePostUnaryOperator(EvaluatorStack stack)
		{
			Token token = _reader.GetNextToken(null);
			if (token != null)
			{
				if (token is OperatorToken)
				{
					Operator oper = (token as OperatorToken).Operator;
					// The conversion changes the shared Operator object itself, which is how an
					// operator token after a variable gets read as postfix.
					if (!oper.IsPostfixUnary() && oper.CanSetPostfixUnary())
						oper.SetPostfixUnary();
					if (oper.IsPostfixUnary())
						oper.Evaluate(stack);
					else
						_reader.RestoreLastTokenPosition();
				}
				else
					_reader.RestoreLastTokenPosition();
			}
		}
		private void HandlePostUnaryOperator(PostfixExpression postfixExpression)
		{
			Token token = _reader.GetNextToken(null);
			if (token != null)
			{
				if (token is OperatorToken)
				{
					Operator oper = (token as OperatorToken).Operator;
					if (!oper.IsPostfixUnary() && oper.CanSetPostfixUnary())
						oper.SetPostfixUnary();
					if (oper.IsPostfixUnary())
						oper.Compile(postfixExpression);
					else
						_reader.RestoreLastTokenPosition();
				}
				else
					_reader.RestoreLastTokenPosition();
			}
		}

		private Operator GetBinaryOperator(EvaluatorStack stack)
		{
			// Returns the next binary operator, or restores the position and returns null when the
			// next token is anything else.
			Token token = _reader.GetNextToken(null);
			if (!(token is OperatorToken) || !(token as OperatorToken).Operator.IsBinary())
			{
				_reader.RestoreLastTokenPosition();
				return null;
			}

			return (token as OperatorToken).Operator;
		}

		private Operator GetBinaryOperator(PostfixExpression postfixExpression)
		{
			Token token = _reader.GetNextToken(null);
			if (!(token is OperatorToken) || !(token as OperatorToken).Operator.IsBinary())
			{
				_reader.RestoreLastTokenPosition();
				return null;
			}

			return (token as OperatorToken).Operator;
		}

		/// <summary>
		/// Parses the right operand of oper, then absorbs following operators that take precedence
		/// over it before applying oper. For a + b * c - d, assuming '*' outranks '+' and '-' does
		/// not: b is read, b * c is handled first, '-' is put back, and '+' then runs on a and the
		/// product.
		/// </summary>
		private void EvaluateNextOperand(EvaluatorStack stack, Operator oper)
		{
			EvaluateOperand(stack);

			Operator nextOper = GetBinaryOperator(stack);
			while (nextOper != null && nextOper.TakesPrecedenceOver(oper))
			{
				EvaluateNextOperand(stack, nextOper);
				nextOper = GetBinaryOperator(stack);
			}
			// The operator that ended the loop is put back so an outer level can apply it.
			if (nextOper != null)
				_reader.RestoreLastTokenPosition();
			oper.Evaluate(stack);
		}
		/// <summary>
		/// Same precedence climbing as EvaluateNextOperand, but oper.Compile appends each operator
		/// after its operands, giving postfix order such as a b c * +.
		/// </summary>
		private void CompileNextOperand(PostfixExpression postfixExpression, Operator oper)
		{
			CompileOperand(postfixExpression);

			Operator nextOper = GetBinaryOperator(postfixExpression);
			while (nextOper != null && nextOper.TakesPrecedenceOver(oper))
			{
				CompileNextOperand(postfixExpression, nextOper);
				nextOper = GetBinaryOperator(postfixExpression);
			}
			if (nextOper != null)
				_reader.RestoreLastTokenPosition();
			oper.Compile(postfixExpression);
		}
	}
}
