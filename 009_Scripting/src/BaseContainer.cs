using System;

namespace Scripting
{
	/// <summary>
	/// A specialized base container for an arbitrary script file
	/// </summary>
	public class BaseContainer : Container
	{
		/// <summary>
		/// The base container
		/// </summary>
		public static BaseContainer TheOne = new BaseContainer();

		/// <summary>
		/// True when initialization is complete
		/// </summary>
		private bool _initialized;
		/// <summary>
		/// Constructor
		/// </summary>
		public BaseContainer() : base(null)
		{
			// Registration has to finish before _initialized is set, because after that any
			// further AddIdentifier throws.
			CastFunctions.AddTo(this);
			ConsoleFunctions.AddTo(this);
			SystemFunctions.AddTo(this);
			TimeFunctions.AddTo(this);
			MathFunctions.AddTo(this);
			StringFunctions.AddTo(this);
			FileFunctions.AddTo(this);
			HttpFunctions.AddTo(this);
			SystemLogFunctions.AddTo(this);
			ThreadingFunctions.AddTo(this);
			ValueListFunctions.AddTo(this);
			XmlFunctions.AddTo(this);
			_initialized = true;
		}
		/// <summary>
		/// Declare an identifier
		/// </summary>
		/// <param name="identifier">The identifier to declare</param>
		public override void AddIdentifier(Identifier identifier)
		{
			if (_initialized)
			{
				throw new Exception("BaseContainer.AddIdentifier(): Forbidden");
			}
			base.AddIdentifier(identifier);
		}

		/// <summary>
		/// Get the identifier by name
		/// </summary>
		/// <param name="name">The name of the identifier</param>
		/// <returns>The identifier</returns>
		public override Identifier GetIdentifier(string name)
		{
			Identifier identifier;
			if (Identifiers.TryGetValue(name, out identifier))
			{
				return identifier;
			}
			// The root has no parent, so an unknown name ends the lookup here as null.
			return null;
		}

		/// <summary>
		/// Add a statement
		/// </summary>
		/// <param name="statement">The statement to add</param>
		public override void AddStatement(Statement statement)
		{
			throw new Exception("BaseContainer.AddStatement(): Forbidden");
		}

		/// <summary>
		/// Get the Script
		/// </summary>
		public override Script Script
		{
			get { throw new Exception("BaseContainer.Script: Forbidden"); }
		}

		/// <summary>
		/// Get the string representation of the container
		/// </summary>
		/// <returns>The string representation</returns>
		public override string ToString()
		{
			return string.Format("{0}", this.GetType().ToString().Replace("Scripting.", ""));
		}
	}
}
