using System.Collections.Generic;
using System.Text;

namespace Obnenex
{
	/// <summary>
	/// Ordered list of key=value arguments, encoded as text like "PresetNumber=3, PresetName=Door".
	/// A key or value that is empty, has leading or trailing white space, or holds one of
	/// , = ( ) " \ or a line break is written in double quotes, with \ before " and \.
	/// </summary>
	public class Arguments
	{
		private List<KeyValuePair<string, string>> _items = new List<KeyValuePair<string, string>>();

		public Arguments()
		{
		}

		public Arguments( List<KeyValuePair<string, string>> items )
		{
			if( items != null )
			{
				_items.AddRange( items );
			}
		}

		public Arguments( Arguments arguments )
		{
			if( arguments != null )
			{
				_items.AddRange( arguments._items );
			}
		}

		public void Add( KeyValuePair<string, string> item )
		{
			_items.Add( item );
		}

		public void Add( Arguments arguments )
		{
			if( arguments != null )
			{
				_items.AddRange( arguments._items );
			}
		}

		/// <summary>
		/// The value of the first argument with this key (case-sensitive); null if there is none.
		/// </summary>
		public string GetValue( string key )
		{
			foreach( KeyValuePair<string, string> item in _items )
			{
				if( item.Key == key )
				{
					return item.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// "" when there are no arguments.
		/// </summary>
		public string Encode()
		{
			StringBuilder sb = new StringBuilder();
			foreach( KeyValuePair<string, string> item in _items )
			{
				if( sb.Length > 0 )
				{
					sb.Append( ", " );
				}
				AppendToken( sb, item.Key );
				sb.Append( '=' );
				AppendToken( sb, item.Value );
			}
			return sb.ToString();
		}

		public override string ToString()
		{
			return Encode();
		}

		/// <summary>
		/// Reads text written by Encode. Null for null text or text that is not a list of
		/// key=value items; empty or blank text gives no arguments.
		/// </summary>
		public static Arguments Decode( string encoded )
		{
			if( encoded == null )
			{
				return null;
			}

			Arguments arguments = new Arguments();
			int pos = 0;
			SkipWhiteSpace( encoded, ref pos );
			while( pos < encoded.Length )
			{
				string key, value;
				if( !ReadToken( encoded, ref pos, true, out key ) || pos >= encoded.Length || encoded[pos] != '=' )
				{
					return null;
				}
				pos++;
				if( !ReadToken( encoded, ref pos, false, out value ) )
				{
					return null;
				}
				arguments.Add( new KeyValuePair<string, string>( key, value ) );

				if( pos < encoded.Length )
				{
					if( encoded[pos] != ',' )
					{
						return null;
					}
					pos++;
					SkipWhiteSpace( encoded, ref pos );
					if( pos >= encoded.Length )
					{
						// A trailing separator has no item after it.
						return null;
					}
				}
			}
			return arguments;
		}

		private static bool NeedsQuotes( string token )
		{
			if( string.IsNullOrEmpty( token ) || char.IsWhiteSpace( token[0] ) || char.IsWhiteSpace( token[token.Length - 1] ) )
			{
				return true;
			}
			return token.IndexOfAny( new char[] { ',', '=', '(', ')', '"', '\\', '\r', '\n' } ) >= 0;
		}

		private static void AppendToken( StringBuilder sb, string token )
		{
			if( !NeedsQuotes( token ) )
			{
				sb.Append( token );
				return;
			}
			sb.Append( '"' );
			if( token != null )
			{
				foreach( char c in token )
				{
					if( c == '"' || c == '\\' )
					{
						sb.Append( '\\' );
					}
					sb.Append( c );
				}
			}
			sb.Append( '"' );
		}

		private static void SkipWhiteSpace( string text, ref int pos )
		{
			while( pos < text.Length && char.IsWhiteSpace( text[pos] ) )
			{
				pos++;
			}
		}

		/// <summary>
		/// Reads a quoted or plain token and the white space after it. A plain key ends at = or ,
		/// and a plain value at , ; surrounding white space is not part of a plain token.
		/// </summary>
		private static bool ReadToken( string text, ref int pos, bool isKey, out string token )
		{
			SkipWhiteSpace( text, ref pos );
			StringBuilder sb = new StringBuilder();
			if( pos < text.Length && text[pos] == '"' )
			{
				pos++;
				bool closed = false;
				while( pos < text.Length )
				{
					char c = text[pos++];
					if( c == '\\' && pos < text.Length )
					{
						sb.Append( text[pos++] );
					}
					else if( c == '"' )
					{
						closed = true;
						break;
					}
					else
					{
						sb.Append( c );
					}
				}
				token = sb.ToString();
				SkipWhiteSpace( text, ref pos );
				return closed;
			}
			while( pos < text.Length && text[pos] != ',' && !(isKey && text[pos] == '=') )
			{
				sb.Append( text[pos++] );
			}
			token = sb.ToString().TrimEnd();
			return !isKey || token.Length > 0;
		}
	}
}
