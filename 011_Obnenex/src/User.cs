using System.Collections.Generic;

namespace Obnenex
{
	/// <summary>
	/// A user known to a User.Manager, with the rights it holds. RcConnection keeps the user that
	/// logged in and checks the right each command requires (Command.GetRequiredRight).
	/// </summary>
	public class User
	{
		/// <summary>
		/// A named right; rights are compared by name.
		/// </summary>
		public class Right
		{
			private string _name;

			public Right( string name )
			{
				_name = name;
			}

			public string Name
			{
				get { return _name; }
			}

			public override string ToString()
			{
				return string.Format( "User.Right( {0} )", _name );
			}
		}

		/// <summary>
		/// The users a server accepts. The list is fixed at construction, so Login can be called
		/// from any connection's thread.
		/// </summary>
		public class Manager
		{
			private List<User> _users;

			public Manager( params User[] users )
			{
				_users = new List<User>();
				if( users != null )
				{
					foreach( User user in users )
					{
						if( user != null ) _users.Add( user );
					}
				}
			}

			/// <summary>
			/// The user with this name and password, or null when there is none.
			/// </summary>
			public User Login( string username, string password )
			{
				foreach( User user in _users )
				{
					if( user._name == username && user._password == password )
					{
						return user;
					}
				}
				return null;
			}
		}

		private string _name;
		private string _password;
		private List<Right> _rights;

		public User( string name, string password, params Right[] rights )
		{
			_name = name;
			_password = password;
			_rights = new List<Right>();
			if( rights != null )
			{
				foreach( Right right in rights )
				{
					if( right != null ) _rights.Add( right );
				}
			}
		}

		public string Name
		{
			get { return _name; }
		}

		public bool HasRight( string rightName )
		{
			return _rights.Exists( r => r.Name == rightName );
		}

		public override string ToString()
		{
			return string.Format( "User( {0} )", _name );
		}
	}
}
