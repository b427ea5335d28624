namespace Scripting
{
	/// <summary>
	/// A main container for the Universal Scripting file itself
	/// </summary>
	public class UserContainer : Container
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public UserContainer() : base(BaseContainer.TheOne) { }
	}
}
