/*
 * Turns script source into tokens, one per call, for a parser. Each GetNextToken call first skips
 * any mix of whitespace and comments. It then stores a copy of the reader state as the last token
 * position and reads the longest operator, word, number, quoted string or char, or punctuation
 * mark that starts there. That stored copy has two users: every ScriptingException thrown here
 * reports it as the error location, and RestoreLastTokenPosition copies it back so PeekNextToken
 * can look ahead without consuming. Clone captures the full reader state through the widest
 * constructor, and both the snapshot and the comment backtracking rely on it.
 */
using System;

namespace Scripting
{
    public class TokenReader : StringReader
    {
        /// <summary>
        /// Reader state at the start of the most recent token, taken after the skipped whitespace
        /// and comments. It stays null until the first GetNextToken or PeekNextToken call, and each
        /// later call replaces it with a fresh clone.
        /// </summary>
        private StringReader _lastTokenPosition = null;

        /// <summary>
        /// Tags that name a constructor form at the call site: Files.UseFile reads the named file,
        /// Modes.Values reads a plain text, Flags.RegisterStrings reads a text that carries a filename.
        /// </summary>
        public enum Files { UseFile }
        /// <summary>
        /// Each tag enum has a single member, and the constructors that take one never read its
        /// value; only its type decides which overload a call site binds to.
        /// </summary>
        public enum Modes { Values }
        public enum Flags { RegisterStrings }

        /// <summary>
        /// Filename-only form: no text is passed, so the two-argument base constructor receives
        /// just the filename and tab size.
        /// </summary>
        public TokenReader(string filename, int tabSize = DefaultTabSize)
            : base(
                filename,
                tabSize)
        { }

        /// <summary>
        /// Discards the Files tag and chains to the filename-only constructor, so both calls build
        /// the same reader.
        /// </summary>
        public TokenReader(string filename, Files files, int tabSize = DefaultTabSize)
            : this(filename, tabSize)
        { }

        /// <summary>
        /// Inside namespace Scripting the name String binds to Scripting.String, not System.String.
        /// So here the raw text is wrapped in a script string value and passed on to the text-only
        /// constructor, and the Modes tag is dropped.
        /// </summary>
        public TokenReader(string text, Modes mode, int tabSize = DefaultTabSize)
            : this(new String(text), tabSize)
        { }

        /// <summary>
        /// Drops the Flags tag and chains to the filename-plus-text constructor, keeping the
        /// filename alongside the given script string value.
        /// </summary>
        public TokenReader(string filename, String text, Flags flags, int tabSize = DefaultTabSize)
            : this(filename, text, tabSize)
        { }

        /// <summary>
        /// Text-only form with no filename; here, as in every constructor of this class, String is
        /// Scripting.String.
        /// </summary>
        public TokenReader(String text, int tabSize = DefaultTabSize)
            : base(
                text,
                tabSize)
        { }

        public TokenReader(string filename, String text, int tabSize = DefaultTabSize)
            : base(
                filename,
                text,
                tabSize)
        { }

        /// <summary>
        /// Passes a start index and an end index into the text to the base reader along with the
        /// text.
        /// </summary>
        public TokenReader(String text, int startIndex, int endIndex, int tabSize = DefaultTabSize)
            : base(
                text,
                startIndex,
                endIndex,
                tabSize)
        { }

        public TokenReader(string filename, String text, int startIndex, int endIndex, int tabSize = DefaultTabSize)
            : base(
                filename,
                text,
                startIndex,
                endIndex,
                tabSize)
        { }

        /// <summary>
        /// Also hands the base reader a current index, line and column, on top of the start and end
        /// indexes.
        /// </summary>
        public TokenReader(
            String text, int startIndex, int endIndex, int index, int line, int column, int tabSize = DefaultTabSize)
            : base(
                text,
                startIndex,
                endIndex,
                index,
                line,
                column,
                tabSize)
        { }

        /// <summary>
        /// Widest form, taking every piece of reader state. Clone calls it so that a copy matches
        /// the original field for field.
        /// </summary>
        public TokenReader(
            string filename,
            string baseDirectory,
            String stringValue,
            int startIndex,
            int endIndex,
            int index,
            int line,
            int column,
            int tabSize = DefaultTabSize)
            : base(
                filename,
                baseDirectory,
                stringValue,
                startIndex,
                endIndex,
                index,
                line,
                column,
                tabSize)
        { }

        /// <summary>
        /// Copies all nine values of reader state into a new TokenReader through the widest
        /// constructor, so the copy resumes at the same index, line and column. The copy's own last
        /// token position is not carried over and starts null. MoveToNextToken and GetCommentToken
        /// call this to snapshot a position that Assign can later copy back.
        /// </summary>
        public override object Clone()
        {
            return new TokenReader(
                Filename,
                BaseDirectory,
                Text,
                StartIndex,
                EndIndex,
                Index,
                Line,
                Column,
                TabSize);
        }

        /// <summary>
        /// Returns the stored snapshot itself, not a copy. Every error in GetNextToken passes it to
        /// ScriptingException, so messages point at where the failing token began rather than at
        /// the character that failed.
        /// </summary>
        public StringReader LastTokenPosition
        {
            get
            {
                return _lastTokenPosition;
            }
        }

        /// <summary>
        /// Copies the snapshot back with Assign, moving the reader to the start of the last token.
        /// The snapshot was taken after skipping, so the whitespace and comments before that token
        /// are not read again.
        /// </summary>
        public void RestoreLastTokenPosition()
        {
            Assign(_lastTokenPosition);
        }

        /// <summary>
        /// Reads one token with the same expectedTypes checks as GetNextToken, then rewinds to that
        /// token's start. The following GetNextToken call therefore reads the same text again, and
        /// LastTokenPosition still points at that start afterwards.
        /// </summary>
        public Token PeekNextToken(params Token.Types[] expectedTypes)
        {
            Token token = GetNextToken(expectedTypes);

            RestoreLastTokenPosition();

            return token;
        }

        /// <summary>
        /// At end of input this returns null when expectedTypes is null or empty. When expectedTypes is
        /// given, end of input and a token of any other type both throw. An invalid character
        /// always throws, whatever expectedTypes holds.
        /// </summary>
        public Token GetNextToken(params Token.Types[] expectedTypes)
        {
            // Stays null if the input is exhausted once whitespace and comments are skipped.
            Token token = null;

            // Must run before any reading: it both skips to the token and records
            // _lastTokenPosition, which every error below and RestoreLastTokenPosition depend on.
            MoveToNextToken();

            if (HasNextChar())
            {
                char c = GetNextChar();

                // The word test comes before the number test, so a character accepted by both
                // starts a word.
                if (IsWordFirstChar(c))
                {
                    string text = c.ToString();

                    // Greedy: the word takes every following character that IsWordNextChar
                    // accepts.
                    while (HasNextChar() && IsWordNextChar(PeekNextChar()))
                    {
                        text += GetNextChar().ToString();
                    }

                    // A word is tried as a Declarator first, then as a Keyword, and becomes an
                    // identifier only if neither accepts it; text valid as both is a declarator.
                    Declarator declarator = new Declarator(text);

                    if (declarator.IsValid())
                    {
                        token = new DeclaratorToken(declarator);
                    }
                    else
                    {
                        Keyword keyword = new Keyword(text);

                        if (keyword.IsValid())
                        {
                            token = new KeywordToken(keyword);
                        }
                        else
                        {
                            token = new IdentifierToken(text);
                        }
                    }
                }
                else if (IsNumberChar(c))
                {
                    string text = c.ToString();

                    // Collects the whole run of IsNumberChar characters before choosing a numeric
                    // type.
                    while (HasNextChar() && IsNumberChar(PeekNextChar()))
                    {
                        text += GetNextChar().ToString();
                    }

                    Value value;

                    // Int is tried first. Any exception from its constructor sends the same text
                    // to Scripting.Double, and an exception from Double is not caught here and
                    // leaves this method.
                    try
                    {
                        value = new Int(text);
                    }
                    catch (System.Exception)
                    {
                        value = new Scripting.Double(text);
                    }

                    token = new ValueToken(value);
                }
                else
                {
                    // Operators use one character of lookahead: the second character is consumed
                    // only when it completes a longer operator, otherwise it is left for the next
                    // token. Matching is greedy from the left, so "+++" reads as ++ then +, and "+
                    // =" reads as + then = because the space stops the match.
                    switch (c)
                    {
                        case '+':
                            if (HasNextChar())
                            {
                                switch (PeekNextChar())
                                {
                                    case '+':
                                        GetNextChar();
                                        token = new OperatorToken(new IncrementOperator());
                                        break;
                                    case '=':
                                        GetNextChar();
                                        token = new OperatorToken(new PlusAssignOperator());
                                        break;
                                }
                            }

                            // Still null when the next character is neither '+' nor '=' or the
                            // input has ended, so the single-character operator applies.
                            if (token == null)
                            {
                                token = new OperatorToken(new PlusOperator());
                            }
                            break;
                        case '-':
                            if (HasNextChar())
                            {
                                switch (PeekNextChar())
                                {
                                    case '-':
                                        GetNextChar();
                                        token = new OperatorToken(new DecrementOperator());
                                        break;
                                    case '=':
                                        GetNextChar();
                                        token = new OperatorToken(new MinusAssignOperator());
                                        break;
                                }
                            }

                            if (token == null)
                            {
                                token = new OperatorToken(new MinusOperator());
                            }
                            break;
                        case '*':
                            if (HasNextChar() && PeekNextChar() == '=')
                            {
                                GetNextChar();
                                token = new OperatorToken(new MultiplyAssignOperator());
                            }
                            else
                            {
                                token = new OperatorToken(new MultiplyOperator());
                            }
                            break;
                        case '/':
                            if (HasNextChar() && PeekNextChar() == '=')
                            {
                                GetNextChar();
                                token = new OperatorToken(new DivideAssignOperator());
                            }
                            else
                            {
                                token = new OperatorToken(new DivideOperator());
                            }
                            break;
                        case '%':
                            if (HasNextChar() && PeekNextChar() == '=')
                            {
                                GetNextChar();
                                token = new OperatorToken(new ModuloAssignOperator());
                            }
                            else
                            {
                                token = new OperatorToken(new ModuloOperator());
                            }
                            break;
                        case '!':
                            if (HasNextChar() && PeekNextChar() == '=')
                            {
                                GetNextChar();
                                token = new OperatorToken(new LogicalUnequalOperator());
                            }
                            else
                            {
                                token = new OperatorToken(new LogicalNotOperator());
                            }
                            break;
                        // Tilde has no two-character form and is always a bitwise not.
                        case '~':
                            token = new OperatorToken(new BitwiseNotOperator());
                            break;
                        case '&':
                            if (HasNextChar())
                            {
                                switch (PeekNextChar())
                                {
                                    case '&':
                                        GetNextChar();
                                        token = new OperatorToken(new LogicalAndOperator());
                                        break;
                                    case '=':
                                        GetNextChar();
                                        token = new OperatorToken(new BitwiseAndAssignOperator());
                                        break;
                                }
                            }

                            if (token == null)
                            {
                                token = new OperatorToken(new BitwiseAndOperator());
                            }
                            break;
                        case '|':
                            if (HasNextChar())
                            {
                                switch (PeekNextChar())
                                {
                                    case '|':
                                        GetNextChar();
                                        token = new OperatorToken(new LogicalOrOperator());
                                        break;
                                    case '=':
                                        GetNextChar();
                                        token = new OperatorToken(new BitwiseOrAssignOperator());
                                        break;
                                }
                            }

                            if (token == null)
                            {
                                token = new OperatorToken(new BitwiseOrOperator());
                            }
                            break;
                        case '^':
                            if (HasNextChar() && PeekNextChar() == '=')
                            {
                                GetNextChar();
                                token = new OperatorToken(new BitwiseXorAssignOperator());
                            }
                            else
                            {
                                token = new OperatorToken(new BitwiseXorOperator());
                            }
                            break;
                        // Three-character case: after a second '<', one more peek looks for '='.
                        // "<<=" gives shift-left-assign, "<<" shift-left, "<=" less-or-equal and a
                        // lone "<" less-than. The "<<" branch always sets a token, so the fallback
                        // below serves only the lone case.
                        case '<':
                            if (HasNextChar())
                            {
                                switch (PeekNextChar())
                                {
                                    case '<':
                                        GetNextChar();
                                        if (HasNextChar() && PeekNextChar() == '=')
                                        {
                                            GetNextChar();
                                            token = new OperatorToken(new BitwiseShiftLeftAssignOperator());
                                        }
                                        else
                                        {
                                            token = new OperatorToken(new BitwiseShiftLeftOperator());
                                        }
                                        break;
                                    case '=':
                                        GetNextChar();
                                        token = new OperatorToken(new LogicalLessThanOrEqualOperator());
                                        break;
                                }
                            }

                            if (token == null)
                            {
                                token = new OperatorToken(new LogicalLessThanOperator());
                            }
                            break;
                        // Mirrors the '<' case: ">>=", ">>", ">=" and ">" are resolved the same
                        // way, longest first.
                        case '>':
                            if (HasNextChar())
                            {
                                switch (PeekNextChar())
                                {
                                    case '>':
                                        GetNextChar();
                                        if (HasNextChar() && PeekNextChar() == '=')
                                        {
                                            GetNextChar();
                                            token = new OperatorToken(new BitwiseShiftRightAssignOperator());
                                        }
                                        else
                                        {
                                            token = new OperatorToken(new BitwiseShiftRightOperator());
                                        }
                                        break;
                                    case '=':
                                        GetNextChar();
                                        token = new OperatorToken(new LogicalGreaterThanOrEqualOperator());
                                        break;
                                }
                            }

                            if (token == null)
                            {
                                token = new OperatorToken(new LogicalGreaterThanOperator());
                            }
                            break;
                        // "==" is comparison; a single '=' is assignment.
                        case '=':
                            if (HasNextChar() && PeekNextChar() == '=')
                            {
                                GetNextChar();
                                token = new OperatorToken(new LogicalEqualOperator());
                            }
                            else
                            {
                                token = new OperatorToken(new AssignOperator());
                            }
                            break;
                        // The opening quote is already consumed. The loop runs up to the next
                        // unescaped quote, because an escaped quote is taken inside the backslash
                        // branch and never peeked as a terminator.
                        case '"':
                            {
                                string text = "";

                                while (HasNextChar() && PeekNextChar() != '"')
                                {
                                    c = GetNextChar();

                                    // A raw carriage return or line feed inside the quotes throws,
                                    // so a string literal cannot span lines and must use the \r or
                                    // \n escapes instead.
                                    if (c == '\n' || c == '\r')
                                    {
                                        // Like every error in this method, it reports
                                        // LastTokenPosition, which is the opening quote, not the
                                        // offending character.
                                        throw new ScriptingException(LastTokenPosition, "Invalid string character");
                                    }

                                    // Accepted escapes are \\, \r, \n, \b, \t, \", \' and \x
                                    // followed by two hex digits. Any other character after the
                                    // backslash, or a backslash at end of input, throws.
                                    if (IsBackslashChar(c))
                                    {
                                        if (HasNextChar())
                                        {
                                            c = GetNextChar();

                                            switch (c)
                                            {
                                                case '\\':
                                                    text += '\\';
                                                    break;
                                                case 'r':
                                                    text += '\r';
                                                    break;
                                                case 'n':
                                                    text += '\n';
                                                    break;
                                                case 'b':
                                                    text += '\b';
                                                    break;
                                                case 't':
                                                    text += '\t';
                                                    break;
                                                case '\"':
                                                    text += '"';
                                                    break;
                                                case '\'':
                                                    text += '\'';
                                                    break;
                                                case 'x':
                                                    if (HasNextChar())
                                                    {
                                                        // Both digits are read before either is checked; a
                                                        // negative value from GetHexDigit for either one
                                                        // throws.
                                                        int digit1 = GetHexDigit(GetNextChar());

                                                        if (HasNextChar())
                                                        {
                                                            int digit2 = GetHexDigit(GetNextChar());

                                                            if (digit1 >= 0 && digit2 >= 0)
                                                            {
                                                                // Exactly two digits form the code, high digit
                                                                // first: "\x41" gives 4 * 16 + 1 = 65. A third hex
                                                                // digit after them is ordinary string text.
                                                                text += ((char)(digit1 * 16 + digit2));
                                                            }
                                                            else
                                                            {
                                                                throw new ScriptingException(
                                                                    LastTokenPosition,
                                                                    "Invalid string character");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            throw new ScriptingException(
                                                                LastTokenPosition,
                                                                "Invalid string character");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        throw new ScriptingException(
                                                            LastTokenPosition,
                                                            "Invalid string character");
                                                    }
                                                    break;
                                                default:
                                                    throw new ScriptingException(
                                                        LastTokenPosition,
                                                        "Invalid string character");
                                            }
                                        }
                                        else
                                        {
                                            throw new ScriptingException(
                                                LastTokenPosition,
                                                "Invalid string character");
                                        }
                                    }
                                    else
                                    {
                                        text += c.ToString();
                                    }
                                }

                                // Consumes the closing quote so it is not read again as the start
                                // of a new string.
                                if (HasNextChar())
                                {
                                    GetNextChar();
                                }

                                token = new ValueToken(new Scripting.String(text));
                            }
                            break;
                        // A char literal holds exactly one raw character or one escape, from the
                        // same escape set as strings, and must then be followed by a closing
                        // quote.
                        case '\'':
                            if (HasNextChar())
                            {
                                // Any character other than a line break is taken raw, a quote
                                // included. For two quotes in a row the second becomes the
                                // content, so three quotes yield an apostrophe, and two quotes
                                // followed by anything else throw Missing.
                                c = GetNextChar();

                                if (c == '\n' || c == '\r')
                                {
                                    throw new ScriptingException(LastTokenPosition, "Invalid string character");
                                }

                                if (IsBackslashChar(c))
                                {
                                    if (HasNextChar())
                                    {
                                        c = GetNextChar();

                                        switch (c)
                                        {
                                            case '\\':
                                                c = '\\';
                                                break;
                                            case 'r':
                                                c = '\r';
                                                break;
                                            case 'n':
                                                c = '\n';
                                                break;
                                            case 'b':
                                                c = '\b';
                                                break;
                                            case 't':
                                                c = '\t';
                                                break;
                                            case '\"':
                                                c = '"';
                                                break;
                                            case '\'':
                                                c = '\'';
                                                break;
                                            case 'x':
                                                if (HasNextChar())
                                                {
                                                    int digit1 = GetHexDigit(GetNextChar());

                                                    if (HasNextChar())
                                                    {
                                                        int digit2 = GetHexDigit(GetNextChar());

                                                        if (digit1 >= 0 && digit2 >= 0)
                                                        {
                                                            // As in strings, the first digit is multiplied by 16
                                                            // and the second added; a non-hex digit in either
                                                            // place throws.
                                                            c = (char)(digit1 * 16 + digit2);
                                                        }
                                                        else
                                                        {
                                                            throw new ScriptingException(
                                                                LastTokenPosition,
                                                                "Invalid string character");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        throw new ScriptingException(
                                                            LastTokenPosition,
                                                            "Invalid string character");
                                                    }
                                                }
                                                else
                                                {
                                                    throw new ScriptingException(
                                                        LastTokenPosition,
                                                        "Invalid string character");
                                                }
                                                break;
                                            default:
                                                throw new ScriptingException(
                                                    LastTokenPosition,
                                                    "Invalid string character");
                                        }
                                    }
                                    else
                                    {
                                        throw new ScriptingException(
                                            LastTokenPosition,
                                            "Invalid string character");
                                    }
                                }
                            }
                            else
                            {
                                // Reached when the opening quote is the last character of the
                                // input.
                                throw new ScriptingException(LastTokenPosition, "Missing '" + '\'' + "'");
                            }

                            // The very next character after the content must be the closing quote;
                            // end of input or any other character throws Missing.
                            if (HasNextChar())
                            {
                                if (GetNextChar() != '\'')
                                {
                                    throw new ScriptingException(LastTokenPosition, "Missing '" + '\'' + "'");
                                }
                            }
                            else
                            {
                                throw new ScriptingException(LastTokenPosition, "Missing '" + '\'' + "'");
                            }

                            token = new ValueToken(new Scripting.Char(c));
                            break;
                        // Brackets, braces, comma and semicolon are each single-character tokens
                        // with no lookahead.
                        case '(':
                            token = new ParenthOpenToken();
                            break;
                        case ')':
                            token = new ParenthCloseToken();
                            break;
                        case '[':
                            token = new BracketOpenToken();
                            break;
                        case ']':
                            token = new BracketCloseToken();
                            break;
                        case '{':
                            token = new AccoladeOpenToken();
                            break;
                        case '}':
                            token = new AccoladeCloseToken();
                            break;
                        case ',':
                            token = new CommaToken();
                            break;
                        case ';':
                            token = new SemicolonToken();
                            break;
                        // Any other character becomes an InvalidCharToken only long enough for the
                        // check below to throw on it.
                        default:
                            token = new InvalidCharToken(c);
                            break;
                    }
                }
            }

            // Runs before the expectedTypes check, so an invalid character throws even when no
            // types are expected; GetNextToken never returns an InvalidChar token.
            if (token != null && token.Type == Token.Types.InvalidChar)
            {
                throw new ScriptingException(
                    LastTokenPosition,
                    "Invalid token \"" + ((token as InvalidCharToken).Char) + "\"");
            }

            // A null or empty expectedTypes disables checking and lets null through at end of
            // input. With types given, a missing token throws "Unexpected end of file", and a
            // token that HasType rejects throws with its Text in the message.
            if (expectedTypes != null && expectedTypes.Length > 0)
            {
                if (token == null)
                {
                    throw new ScriptingException(LastTokenPosition, "Unexpected end of file");
                }
                else if (!token.HasType(expectedTypes))
                {
                    throw new ScriptingException(LastTokenPosition, "Unexpected token \"" + token.Text + "\"");
                }
            }

            return token;
        }

        private void MoveToNextToken()
        {
            Token token = null;

            do
            {
                token = GetWhitespaceToken();

                if (token == null)
                {
                    token = GetCommentToken();
                }
            }
            while (token != null);

            // Taken after skipping, so it marks the first character of the coming token; the cast
            // is needed because Clone returns object.
            _lastTokenPosition = Clone() as StringReader;
        }

        /// <summary>
        /// Consumes the longest run of IsWhitespaceChar characters and returns a WhitespaceToken
        /// only if at least one was consumed; null means the reader did not move.
        /// </summary>
        private Token GetWhitespaceToken()
        {
            Token token = null;

            if (HasNextChar() && IsWhitespaceChar(PeekNextChar()))
            {
                GetNextChar();
                while (HasNextChar() && IsWhitespaceChar(PeekNextChar()))
                {
                    GetNextChar();
                }
                token = new WhitespaceToken();
            }

            return token;
        }

        private Token GetCommentToken()
        {
            Token token = null;

            if (HasNextChar() && IsSlashChar(PeekNextChar()))
            {
                // Taken before the slash is consumed, so a slash followed by some other character
                // can be put back for GetNextToken to read as division.
                StringReader tempReader = Clone() as StringReader;

                GetNextChar();

                if (HasNextChar())
                {
                    if (IsSlashChar(PeekNextChar()))
                    {
                        GetNextChar();

                        while (HasNextChar() && !IsReturnOrNewlineChar(PeekNextChar()))
                        {
                            GetNextChar();
                        }

                        // One optional carriage return and then one optional line feed are
                        // consumed, which covers CRLF, LF and lone CR endings; the comment text
                        // itself stops before either.
                        if (HasNextChar() && IsReturnChar(PeekNextChar()))
                        {
                            GetNextChar();
                        }

                        if (HasNextChar() && IsNewlineChar(PeekNextChar()))
                        {
                            GetNextChar();
                        }

                        token = new CommentToken();
                    }
                    else if (IsStarChar(PeekNextChar()))
                    {
                        GetNextChar();

                        char lastC = '\0';
                        char c = '\0';

                        while ((lastC != '*' || c != '/') && HasNextChar())
                        {
                            lastC = c;
                            c = GetNextChar();
                        }

                        token = new CommentToken();
                    }
                    else
                    {
                        // The slash was followed by neither '/' nor '*', so Assign rewinds to just
                        // before it.
                        Assign(tempReader);
                    }
                }
            }

            return token;
        }
    }
}
