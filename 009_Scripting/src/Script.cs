/*
 * Compiles a script read as tokens into a tree of containers and statement nodes, then runs named
 * functions from that tree. At the top level, each item is either an include, which compiles
 * another file into the same parent container at most once, or a declaration. A declaration
 * becomes a function or a variable list, chosen by the token that follows the name. Function
 * bodies pass through CompileStatements and CompileStatement, which hand keywords to the if, for,
 * while, do, break, continue and return handlers; each handler builds child containers and adds a
 * statement node to its parent. Compile must run before RunFunction, HasFunction, NewStack or
 * StartThreadedFunction, because they all read the container it creates.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using Obnenex;

namespace Scripting
{
	// script to be compiled, containing functions that can be executed
	public class Script : IDisposable
	{
		public Script()
		{
		}

		#region Implementation of IDisposable.

		public void Dispose()
		{
			Dispose(true);
			// The finalizer only logs a missing Dispose, so once Dispose has run it has nothing
			// left to do and is suppressed.
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					// Cleanup releases the manager's resources first, then the manager itself is
					// disposed.
					Cleanup();
					try
					{
						// Any exception from the resource manager is swallowed so that _disposed
						// is still set and the reference is still cleared.
						_objectManager.Dispose();
					}
					catch (Exception)
					{
					}
					_objectManager = null;
				}
				_disposed = true;
			}
		}

		/// <summary>
		/// This finalizer releases nothing; it only reports a Script that was never disposed.
		/// </summary>
		~Script()
		{
			if (!_disposed)
				SystemLog.Error("Scripting.~Script: not disposed!");
		}

		#endregion

		#region Properties.

		public string Filename => _filename;

		public ScriptContainer Container => _container;

		/// <summary>
		/// Exposes the same object that Cleanup and Dispose act on.
		/// </summary>
		public ResourceManager ResourceManager => _objectManager;

		#endregion

		#region Public methods.

		// get rid of unneccesary stuff consuming memory
		public void Cleanup()
		{
			// Only the manager's resources are released; the compiled container tree stays, so the
			// script can still be run afterwards.
			_objectManager.DisposeResources();
		}

		// compile script from the given reader
		public void Compile(TokenReader reader, UserContainer userContainer = null)
		{
			// the directory to which any included files are relative
			_filename = reader.Filename;
			// keep track of fully qualified filenames of already included files
			_includedFiles.Clear();

			// Without a caller-supplied user container, a fresh empty one is used; RunFunction
			// initializes it before every call.
			_userContainer = userContainer ?? new UserContainer();
			// Each Compile replaces the whole container tree, so functions from an earlier compile
			// are no longer reachable.
			_container = new ScriptContainer(this, _userContainer);
			Compile(reader, _container);
		}

		public string Decompile()
		{
			var buffer = new StringBuilder();
			// Before Compile there is no container, and the result is an empty string.
			if (_container != null)
				_container.Decompile(buffer, 0);
			return buffer.ToString();
		}

		// create a call stack that can be used by RunFunction
		public EvaluatorStack NewStack()
		{
			// The stack is bound to the current container, so a stack made before a later Compile
			// refers to the old tree.
			return new EvaluatorStack(_container);
		}

		// runs the script's main() function
		public void Run()
		{
			RunFunction("main");
		}

		// return whether function exists or not
		public bool HasFunction(string name)
		{
			// Returns false both when the name is unknown and when it names something other than a
			// function, such as a variable.
			return _container.GetIdentifier(name) is ScriptFunction;
		}

		// Runs the given function.
		// Returns the return value of the function if there is one.
		//	stack: where to run
		public Value RunFunction(string name, EvaluatorStack stack = null)
		{
			// Each call without a stack gets a fresh one, so no stack state is shared between such
			// calls.
			if (stack == null)
				stack = NewStack();

			// get function
			var function = _container.GetIdentifier(name) as ScriptFunction;
			if (function == null)
				throw new ScriptingException($"Function \"{name}\" not found");

			// Both containers are initialized before every run, so top-level variables start again
			// from their initializers on each call.
			_userContainer.Initialize();
			_container.Initialize();
			// New() is called on the function before GetValue evaluates it on the given stack; its
			// value is returned to the caller.
			return function.New().GetValue(stack);
		}

		// RunFunction in a separate Thread
		public ThreadedScriptFunctionCall StartThreadedFunction(string name, bool runOnce, int settings)
		{
			// get function
			var function = _container.GetIdentifier(name) as ScriptFunction;
			if (function == null)
				throw new ScriptingException($"Function \"{name}\" not found");

			// The function object is handed to ThreadedScriptFunctionCall together with runOnce
			// and settings unchanged.
			var thread = new ThreadedScriptFunctionCall(function, runOnce, settings);
			thread.Start();
			return thread;
		}

		// callbacks might be checking for abort, so their threads will finish and let us quit
		public void AbortRequest()
		{
			// The null checks in the three abort methods make them do nothing, or return false,
			// before Compile has created a container.
			if (_container != null)
				_container.AbortRequest();
		}

		public bool IsAbort()
		{
			var abort = false;
			if (_container != null)
				abort = _container.IsAbort();
			return abort;
		}

		public void ResetAbort()
		{
			if (_container != null)
				_container.ResetAbort();
		}

		#endregion

		#region Private methods.

		private void Compile(TokenReader reader, Container parent)
		{
			// Sets the base directory from the top-level file, and this runs again for each
			// included file as well; because _filename is not changed by an include, it is always
			// the directory of the file given to the public Compile.
			if (!string.IsNullOrEmpty(_filename))
				reader.BaseDirectory = new Obnenex.Path(_filename).GetDirectory();
			Token token;
			// Peeking without consuming lets the include and declaration handlers read the first
			// token themselves; the loop ends when the reader returns null at the end of input.
			while ((token = reader.PeekNextToken()) != null)
			{
				if ((token.Type == Token.Types.Identifier) && (token.Text == "include"))
					CompileInclude(reader, parent);
				else
					CompileDeclaration(reader, parent);
			}
		}

		// include other file
		private void CompileInclude(TokenReader reader, Container parent)
		{
			reader.GetNextToken();	//	skip keyword
			var value = ((ValueToken)reader.GetNextToken(Token.Types.Value)).Value;
			if (value.Type != Value.Types.String)
				throw new ScriptingException(reader, $"Invalid Include parameter \"{value}\"");
			// The include name is resolved against the including reader's file path, not against
			// the base directory set above.
			var filename = new Obnenex.Path(reader.Filename).NewPath(((String)value).Value).GetPath();
			if (!File.Exists(filename))
				throw new ScriptingException(reader, $"Include file \"{filename}\" not found");

			// avoid including the same file more than once
			if (_includedFiles.IndexOf(filename.ToLower()) >= 0)
				return;
			_includedFiles.Add(filename.ToLower());
			// The included file is compiled into the same parent container, so its declarations
			// share the scope of the file that includes it.
			Compile(new TokenReader(filename, TokenReader.Files.UseFile), parent);
		}

		private void CompileDeclaration(TokenReader reader, Container parent)
		{
			var declarator = ((DeclaratorToken)reader.GetNextToken(Token.Types.Declarator)).Declarator;

			// Saves the reader position before the name, so that when this turns out to be a
			// variable declaration the name can be read again.
			var reset = reader.Clone() as StringReader;	// so we can restore position in order to sneak look
			var name = ((IdentifierToken)reader.GetNextToken(Token.Types.Identifier)).Name;

			// Example: for "string a, b;" the token after "a" is a comma, so the reader is reset
			// to "a" and the multi-variable path reads "a", ",", "b" and ";"; for "int f(" the
			// function path continues just after the parenthesis.
			switch (reader.GetNextToken(Token.Types.ParenthOpen, Token.Types.Semicolon, Token.Types.Comma, Token.Types.Operator, Token.Types.BracketOpen).Type)
			{
				case Token.Types.ParenthOpen:
					CompileFunctionDeclaration(reader, parent, declarator, name);
					break;
				case Token.Types.Comma:
				case Token.Types.Semicolon:
				case Token.Types.Operator:
				case Token.Types.BracketOpen:
					reader.Assign(reset);
					CompileMultiVariableDeclaration(reader, parent, declarator);
					break;
			}
		}

		// e.g. "string milliSeconds, timeString;"
		private void CompileMultiVariableDeclaration(TokenReader reader, Container parent, Declarator declarator)
		{
			Token token;
			do
			{
				CompileSingleVariableDeclaration(reader, parent, declarator);
				// Each single declaration leaves its terminating comma or semicolon unread, and
				// this line consumes it; a comma repeats the loop.
				token = reader.GetNextToken(Token.Types.Comma, Token.Types.Semicolon);
			} while (token.Type == Token.Types.Comma);
		}

		// single variable following an already read declarator, may not include declarator
		private void CompileSingleVariableDeclaration(TokenReader reader, Container parent, Declarator declarator)
		{
			var name = ((IdentifierToken)reader.GetNextToken(Token.Types.Identifier)).Name;
			var token = reader.GetNextToken(Token.Types.Semicolon, Token.Types.Comma, Token.Types.Operator, Token.Types.BracketOpen);
			switch (token.Type)
			{
				case Token.Types.Operator:
					// assignment
					if (!(((OperatorToken)token).Operator is AssignOperator))
						throw new ScriptingException(reader.LastTokenPosition, $"Unexpected token \"{token.Text}\"");
					var initializer = new PostfixExpression(parent);
					// The expression stops before the comma or semicolon, which
					// CompileMultiVariableDeclaration or CompileFor then consume.
					new Expression(reader).Compile(initializer);
					Declaration declaration = new VariableDeclaration(parent, name, declarator.Type, initializer);
					parent.AddStatement(declaration);
					declaration.Declare();
					break;
				case Token.Types.BracketOpen:
					{
						// list
						PostfixExpression size = null;
						var peek = reader.PeekNextToken(Token.Types.ExpressionStart, Token.Types.BracketClose);
						// The size expression is optional: "int a[];" leaves size null, while "int
						// a[3];" compiles "3" as the size.
						if (peek.Type != Token.Types.BracketClose)
						{
							size = new PostfixExpression(parent);
							new Expression(reader).Compile(size);
						}
						reader.GetNextToken(Token.Types.BracketClose);

						List<PostfixExpression> values = null;
						token = reader.GetNextToken(Token.Types.Semicolon, Token.Types.Comma, Token.Types.Operator);
						switch (token.Type)
						{
							case Token.Types.Operator:
								if (!(((OperatorToken)token).Operator is AssignOperator))
									throw new ScriptingException(reader.LastTokenPosition, $"Unexpected token \"{token.Text}\"");
								// An initializer list must be in braces, with values separated by
								// commas, as in "= {1, 2}"; the loop ends at the closing brace.
								reader.GetNextToken(Token.Types.AccoladeOpen);
								values = new List<PostfixExpression>();
								do
								{
									var value = new PostfixExpression(parent);
									new Expression(reader).Compile(value);
									values.Add(value);
									token = reader.GetNextToken(Token.Types.AccoladeClose, Token.Types.Comma);
								} while (token.Type == Token.Types.Comma);
								break;
							case Token.Types.Comma:
							case Token.Types.Semicolon:
								// The comma or semicolon is pushed back so the caller consumes it,
								// the same as when a scalar variable has no initializer.
								reader.RestoreLastTokenPosition();
								break;
						}
						Declaration listDeclaration = new ValueListVariableDeclaration(parent, name, declarator.Type, size, values);
						parent.AddStatement(listDeclaration);
						listDeclaration.Declare();
						break;
					}
				case Token.Types.Comma:
				case Token.Types.Semicolon:
					declaration = new VariableDeclaration(parent, name, declarator.Type, null);
					parent.AddStatement(declaration);
					declaration.Declare();
					// The token is put back after the declaration is added, so the caller reads
					// the comma or semicolon.
					reader.RestoreLastTokenPosition();
					break;
			}
		}

		private void CompileFunctionDeclaration(TokenReader reader, Container parent, Declarator declarator, string name)
		{
			var functionContainer = new ScriptFunctionContainer(parent, name);

			// arguments
			var arguments = new Declarations();
			Token token;
			do
			{
				token = reader.GetNextToken(Token.Types.Declarator, Token.Types.ParenthClose);
				// An empty list "()" ends the loop here before any argument is read.
				if (token is ParenthCloseToken)
					break;
				var argumentDeclarator = ((DeclaratorToken)token).Declarator;
				var argumentName = ((IdentifierToken)reader.GetNextToken(Token.Types.Identifier)).Name;

				token = reader.PeekNextToken();
				Declaration argumentDeclaration;
				// A null peek at the end of input is treated as a plain scalar argument.
				if ((token != null) && (token.Type == Token.Types.BracketOpen))
				{
					reader.GetNextToken(Token.Types.BracketOpen);
					reader.GetNextToken(Token.Types.BracketClose);
					// An array argument "int a[]" takes no size or values, and only empty brackets
					// are accepted here.
					argumentDeclaration = new ValueListVariableDeclaration(functionContainer, argumentName, argumentDeclarator.Type, null, null);
				}
				else
					argumentDeclaration = new VariableDeclaration(functionContainer, argumentName, argumentDeclarator.Type, null);
				arguments.Add(argumentDeclaration);
				// Arguments are declared in the function container, and the body container is its
				// child, so the body can see them.
				argumentDeclaration.Declare();

				token = reader.GetNextToken(Token.Types.Comma, Token.Types.ParenthClose);
			} while (!(token is ParenthCloseToken));

			// body
			var bodyContainer = new ScriptFunctionBodyContainer(functionContainer);
			CompileStatements(reader, bodyContainer);

			// The function's declaration is added to the parent only after its body has been
			// compiled.
			Declaration declaration = new FunctionDeclaration(parent, name, declarator.Type, functionContainer, arguments, bodyContainer);
			parent.AddStatement(declaration);
			declaration.Declare();
		}

		private void CompileStatements(TokenReader reader, Container container)
		{
			reader.GetNextToken(Token.Types.AccoladeOpen);
			// CompileStatement returns false on a closing brace, which is then consumed below; the
			// block must therefore be wrapped in braces.
			while (CompileStatement(reader, container))
			{
			}
			reader.GetNextToken(Token.Types.AccoladeClose);
		}

		private bool CompileStatement(TokenReader reader, Container parent)
		{
			switch (reader.PeekNextToken(Token.Types.Declarator, Token.Types.Keyword, Token.Types.ExpressionStart,
			  Token.Types.AccoladeOpen, Token.Types.AccoladeClose).Type)
			{
				case Token.Types.Declarator:
					CompileDeclaration(reader, parent);
					break;
				case Token.Types.Keyword:
					CompileKeyword(reader, parent);
					break;
				// These token types are the ones expected under ExpressionStart, and each begins
				// an expression statement.
				case Token.Types.Identifier:
				case Token.Types.Value:
				case Token.Types.Operator:
				case Token.Types.ParenthOpen:
					CompileExpression(reader, parent);
					break;
				case Token.Types.AccoladeOpen:
					// A nested block is added to the parent before its contents are compiled,
					// giving it its own scope.
					var visibleContainer = new VisibleContainer(parent);
					parent.AddStatement(visibleContainer);
					CompileStatements(reader, visibleContainer);
					break;
				default:
					return false;
			}
			return true;
		}

		private void CompileExpression(TokenReader reader, Container parent)
		{
			var postfixExpression = new PostfixExpression(parent);
			new Expression(reader).Compile(postfixExpression);
			parent.AddStatement(postfixExpression);
			reader.GetNextToken(Token.Types.Semicolon);
		}

		private void CompileKeyword(TokenReader reader, Container parent)
		{
			var keyword = ((KeywordToken)reader.GetNextToken(Token.Types.Keyword)).Keyword;
			switch (keyword.Type)
			{
				case Keyword.Types.If:
					CompileIf(reader, parent);
					break;
				case Keyword.Types.Else:
					// An else is legal only straight after the statement of an if, where CompileIf
					// consumes it; reaching it here is an error.
					throw new ScriptingException(reader.LastTokenPosition, $"Misplaced token \"{keyword.Text}\"");
				case Keyword.Types.For:
					CompileFor(reader, parent);
					break;
				case Keyword.Types.While:
					CompileWhile(reader, parent);
					break;
				case Keyword.Types.Do:
					CompileDo(reader, parent);
					break;
				case Keyword.Types.Break:
					CompileBreak(reader, parent);
					break;
				case Keyword.Types.Continue:
					CompileContinue(reader, parent);
					break;
				case Keyword.Types.Return:
					CompileReturn(reader, parent);
					break;
				default:
					throw new ScriptingException(reader.LastTokenPosition, $"Invalid token \"{keyword.Text}\"");
			}
		}

		private void CompileIf(TokenReader reader, Container parent)
		{
			reader.GetNextToken(Token.Types.ParenthOpen);
			var condition = new PostfixExpression(parent);
			new Expression(reader).Compile(condition);
			reader.GetNextToken(Token.Types.ParenthClose);
			var doContainer = new IfContainer(parent);
			CompileStatement(reader, doContainer);
			IfContainer elseContainer = null;
			// The next token is read to look for else; a null token at the end of input counts as
			// no else, and any other token is pushed back.
			var token = reader.GetNextToken();
			if ((token != null) && (token.Type == Token.Types.Keyword) && (((KeywordToken)token).Keyword.Type == Keyword.Types.Else))
			{
				elseContainer = new IfContainer(parent);
				CompileStatement(reader, elseContainer);
			}
			else
				reader.RestoreLastTokenPosition();
			parent.AddStatement(new If(parent, condition, doContainer, elseContainer));
		}

		private void CompileFor(TokenReader reader, Container container)
		{
			// the for "head" is its own little block of stuff that goes out of scope
			Container parent = new Container(container);
			container.AddStatement(parent);
			container = parent;

			reader.GetNextToken(Token.Types.ParenthOpen);
			PostfixExpression initializer = null;
			if (reader.PeekNextToken(Token.Types.ExpressionStart, Token.Types.Declarator).Type == Token.Types.Declarator)
			{
				var declarator = ((DeclaratorToken)reader.GetNextToken(Token.Types.Declarator)).Declarator;
				// A declared loop variable is added to the head container as a statement ahead of
				// the For node, and initializer stays null.
				CompileSingleVariableDeclaration(reader, container, declarator);
			}
			else
			{
				initializer = new PostfixExpression(parent);
				new Expression(reader).Compile(initializer);
			}
			// This consumes the semicolon that the declaration pushed back, or the one that ends
			// the initializer expression.
			reader.GetNextToken(Token.Types.Semicolon);
			var condition = new PostfixExpression(parent);
			new Expression(reader).Compile(condition);
			reader.GetNextToken(Token.Types.Semicolon);
			var increment = new PostfixExpression(parent);
			new Expression(reader).Compile(increment);
			reader.GetNextToken(Token.Types.ParenthClose);
			var doContainer = new ForContainer(parent);
			CompileStatement(reader, doContainer);
			parent.AddStatement(new For(parent, initializer, condition, increment, doContainer));
		}

		private void CompileWhile(TokenReader reader, Container parent)
		{
			reader.GetNextToken(Token.Types.ParenthOpen);
			var condition = new PostfixExpression(parent);
			new Expression(reader).Compile(condition);
			reader.GetNextToken(Token.Types.ParenthClose);
			var doContainer = new WhileContainer(parent);
			CompileStatement(reader, doContainer);
			parent.AddStatement(new While(parent, condition, doContainer));
		}

		private void CompileDo(TokenReader reader, Container parent)
		{
			var doContainer = new DoContainer(parent);
			CompileStatement(reader, doContainer);
			// The body must be followed by the keyword while; any other keyword is reported as a
			// missing while.
			if (((KeywordToken)reader.GetNextToken(Token.Types.Keyword)).Keyword.Type != Keyword.Types.While)
				throw new ScriptingException(reader.LastTokenPosition, "Missing \"while\" to go with \"do\"");
			reader.GetNextToken(Token.Types.ParenthOpen);
			var condition = new PostfixExpression(parent);
			new Expression(reader).Compile(condition);
			reader.GetNextToken(Token.Types.ParenthClose);
			reader.GetNextToken(Token.Types.Semicolon);
			parent.AddStatement(new Do(parent, doContainer, condition));
		}

		private void CompileBreak(TokenReader reader, Container parent)
		{
			reader.GetNextToken(Token.Types.Semicolon);
			parent.AddStatement(new Break(parent));
		}

		private void CompileContinue(TokenReader reader, Container parent)
		{
			reader.GetNextToken(Token.Types.Semicolon);
			parent.AddStatement(new Continue(parent));
		}

		private void CompileReturn(TokenReader reader, Container parent)
		{
			var token = reader.GetNextToken(Token.Types.ExpressionStart, Token.Types.Semicolon);
			PostfixExpression value = null;
			// A bare "return;" leaves value null; otherwise the first token of the expression is
			// pushed back before the expression is compiled.
			if (token.Type != Token.Types.Semicolon)
			{
				reader.RestoreLastTokenPosition();
				value = new PostfixExpression(parent);
				new Expression(reader).Compile(value);
				reader.GetNextToken(Token.Types.Semicolon);
			}
			parent.AddStatement(new Return(parent, value));
		}

		#endregion

		/// <summary>
		/// Holds lower-cased full paths of files included so far and is cleared at the start of
		/// each public Compile.
		/// </summary>
		public List<string> _includedFiles = new List<string>();

		private string _filename;
		/// <summary>
		/// Created with the object and used by Cleanup and Dispose; after Dispose it is null.
		/// </summary>
		private ResourceManager _objectManager = new ResourceManager(1);
		private UserContainer _userContainer;
		private ScriptContainer _container;
		private bool _disposed;
	}
}
