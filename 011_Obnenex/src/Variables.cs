using System;
using System.Collections.Generic;
using System.Threading;

namespace Obnenex
{
	/// <summary>
	/// Parameter container: a tree of variables below Root, shared between threads, which take
	/// it with Lock and give it back with Release (on the same thread).
	/// Also encodes lists of variables into messages (see SystemGetParametersResponse).
	/// </summary>
	public class Variables : IDisposable
	{
		public const string Tag = "Variables";
		public const string TagVariable = "Variable";
		public const string TagName = "Name";
		public const string TagValue = "Value";
		public const string AttrType = "Type";

		private Variable _root = null;
		private Mutex _mutex = new Mutex();
		private bool _disposed = false;

		public Variables()
		{
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool disposing )
		{
			if( !_disposed )
			{
				if( disposing )
				{
					try { _mutex.Dispose(); }
					catch( Exception ) { }
					_mutex = null;
					_root = null;
				}
				_disposed = true;
			}
		}

		public Variable Root
		{
			get { return _root; }
			set { _root = value; }
		}

		public override string ToString()
		{
			return "Variables";
		}

		#region Lock / Release

		/// <summary>
		/// Waits at most Task.LockMillisecondsTimeout; on timeout it logs an error and then waits
		/// with no limit, so the caller never goes on without owning the lock. The lock is
		/// reentrant.
		/// </summary>
		public void Lock( string caller )
		{
			if( Task.DebugLocking ) SystemLog.Debug( string.Format( "{0}.Lock{1}", this, string.IsNullOrEmpty( caller ) ? "" : string.Format( "( {0} )", caller ) ) );

			if( !_mutex.WaitOne( Task.LockMillisecondsTimeout ) )
			{
				SystemLog.Error( string.Format( "{0}.Lock{1}: Timeout waiting for mutex.", this, string.IsNullOrEmpty( caller ) ? "" : string.Format( "( {0} )", caller ) ) );
				_mutex.WaitOne();
			}
		}

		public void Release()
		{
			if( Task.DebugLocking ) SystemLog.Debug( string.Format( "{0}.Release", this ) );

			_mutex.ReleaseMutex();
		}

		#endregion

		#region Xml encoder / decoder

		/// <summary>
		/// Adds a "Variables" node with one "Variable" per item: its path (one "Name" per path
		/// item), its value (text, with the value class in the Type attribute) and its
		/// definition. A null list adds nothing, so DecodeXml's caller finds no node and keeps
		/// null.
		/// </summary>
		public static MyXmlNode EncodeXml( MyXmlNode parentNode, List<Variable> variables )
		{
			if( variables == null )
			{
				return null;
			}

			MyXmlNode variablesNode = new MyXmlNode( Tag, null );
			foreach( Variable variable in variables )
			{
				if( variable == null ) continue;

				MyXmlNode variableNode = new MyXmlNode( TagVariable, null );
				foreach( string name in variable.GetPathItems() )
				{
					variableNode.AddChild( new MyXmlNode( TagName, name ) );
				}
				if( variable.Value != null )
				{
					string text = null;
					try { text = variable.Value.CastToString().Value; }
					catch( Exception ) { }
					if( text != null )
					{
						MyXmlNode valueNode = new MyXmlNode( TagValue, text );
						valueNode.AddAttribute( AttrType, variable.Value.GetType().Name );
						variableNode.AddChild( valueNode );
					}
				}
				if( variable.HasDefinition() )
				{
					variable.GetDefinition().EncodeXml( variableNode );
				}
				variablesNode.AddChild( variableNode );
			}
			parentNode.AddChild( variablesNode );
			return variablesNode;
		}

		/// <summary>
		/// Rebuilds the variables written by EncodeXml in a new tree, so that each one keeps its
		/// full path (GetPath). Items without a path are skipped.
		/// </summary>
		public static List<Variable> DecodeXml( MyXmlNode variablesNode )
		{
			List<Variable> variables = new List<Variable>();
			if( variablesNode == null )
			{
				return variables;
			}

			Variable root = new Variable( null, (Value)null, (Variable.Definition)null );
			Variable.Factory factory = new Variable.Factory();
			foreach( MyXmlNode variableNode in variablesNode.GetChildren( TagVariable ) )
			{
				List<string> names = new List<string>();
				foreach( MyXmlNode nameNode in variableNode.GetChildren( TagName ) )
				{
					names.Add( nameNode.Value ?? "" );
				}
				if( names.Count == 0 ) continue;

				Value value = null;
				MyXmlNode valueNode = variableNode.GetChild( TagValue );
				if( valueNode != null )
				{
					string type;
					if( !valueNode.TryGetAttribute( AttrType, out type ) ) type = null;
					value = NewValue( type, valueNode.Value ?? "" );
				}

				Variable.Definition definition = Variable.Definition.DecodeXml( variableNode.GetChild( Variable.Definition.Tag ) );

				// A path given twice (or first as the branch of a longer one) keeps its node and
				// takes the later value.
				Variable variable = root;
				foreach( string name in names )
				{
					variable = (variable != null) ? variable.GetChild( name ) : null;
				}
				if( variable != null )
				{
					variable.Value = value;
					if( definition != null ) variable.SetDefinition( definition );
				}
				else
				{
					variable = root.AddChildByPath( names.ToArray(), value, factory, definition );
				}
				if( variable != null ) variables.Add( variable );
			}
			return variables;
		}

		/// <summary>
		/// A value of the named value class read from text; text the class can't read, and
		/// classes not known here, give a StringValue.
		/// </summary>
		private static Value NewValue( string type, string text )
		{
			try
			{
				switch( type )
				{
					case "ByteValue": return new ByteValue( text );
					case "CharValue": return new CharValue( text );
					case "IntValue": return new IntValue( text );
					case "LongValue": return new LongValue( text );
					case "FloatValue": return new FloatValue( text );
					case "DoubleValue": return new DoubleValue( text );
					case "BoolValue": return new BoolValue( text );
					case "IPAddressValue": return new IPAddressValue( text );
					case "DateTimeValue": return new DateTimeValue( text );
					case "TimeSpanValue": return new TimeSpanValue( text );
				}
			}
			catch( Exception ) { }
			return new StringValue( text );
		}

		#endregion
	}
}
