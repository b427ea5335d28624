/*
 * Classifies a word from the script as one of the control-flow keywords and keeps both the
 * original text and the matching Types value. Matching is exact and case-sensitive, and any other
 * text, null included, becomes Invalid.
 */
using System;

namespace Scripting
{
    /// <summary>
    /// A keywrord construct. Valid keyword are if, else, while, for, do, break, continue and return.
    /// </summary>
    public class Keyword
    {
		public const string InvalidText = "invalid";
		public const string IfText = "if";
		public const string ElseText = "else";
		public const string ForText = "for";
		public const string WhileText = "while";
		public const string DoText = "do";
		public const string BreakText = "break";
		public const string ContinueText = "continue";
		public const string ReturnText = "return";
        public enum Types
        { 
            Invalid,
            If,
            Else,
            For,
            While,
            Do,
            Break,
            Continue,
            Return,
        }
        private string _text;
        private Types _type;

		/// <summary>
		/// Inverse of GetType; Invalid and any value without a case give "invalid".
		/// </summary>
		private static string GetTypeText(Keyword.Types type)
		{
			switch (type)
			{
				case Keyword.Types.If: return IfText;
				case Keyword.Types.Else: return ElseText;
				case Keyword.Types.For: return ForText;
				case Keyword.Types.While: return WhileText;
				case Keyword.Types.Do: return DoText;
				case Keyword.Types.Break: return BreakText;
				case Keyword.Types.Continue: return ContinueText;
				case Keyword.Types.Return: return ReturnText;
				default: return InvalidText;
			}
		}

		private static Keyword.Types GetType(string text)
		{
			if (text == IfText) return Keyword.Types.If;
			if (text == ElseText) return Keyword.Types.Else;
			if (text == ForText) return Keyword.Types.For;
			if (text == WhileText) return Keyword.Types.While;
			if (text == DoText) return Keyword.Types.Do;
			if (text == BreakText) return Keyword.Types.Break;
			if (text == ContinueText) return Keyword.Types.Continue;
			if (text == ReturnText) return Keyword.Types.Return;
			return Keyword.Types.Invalid;
		}

        /// <summary>
        /// The text is stored as given even when it is not a keyword: "If" keeps Text "If" and gets
        /// Type Invalid.
        /// </summary>
        public Keyword(string text)
        {
            _text = text;
            _type = GetType(_text);
        }

        public string Text
        {
            get { return _text; }
        }

        public Types Type
        {
            get { return _type; }
        }

        /// <summary>
        /// False for any text other than the eight lower-case keywords.
        /// </summary>
        public bool IsValid()
        {
            return _type != Types.Invalid;
        }
    }
}
