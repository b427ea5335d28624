//##########################################################################
using System;
using System.Collections.Generic;
using Obnenex;
//##########################################################################
namespace GARTETRO
{
    /// <summary>
    /// Base for managing the user accounts on a device. Every Can* query and
    /// IsUserAuthenticationEnabled return false, every action returns an UnsupportedCommand Error,
    /// and the getters return null. Each action has a matching Can* query, so a caller can test for
    /// support before acting, and a subclass overrides the pairs it implements.
    /// </summary>
    public class UserManagement
    {
        // members
        private Device _device;
        //--------------------------------------------------------------------------
        public UserManagement(Device device)
        {
            _device = device;
        }
        //--------------------------------------------------------------------------
        public virtual bool IsUserAuthenticationEnabled()
        {
            // The base reports authentication as off.
            return false;
        }
        //--------------------------------------------------------------------------
        public virtual bool CanEnableUserAuthentication()
        {
            return false;
        }
        //--------------------------------------------------------------------------
        public virtual Error EnableUserAuthentication()
        {
            // Failure comes back as an Error value instead of an exception, so callers must
            // inspect the returned code.
            return new Error(Error.Codes.UnsupportedCommand);
        }
        //--------------------------------------------------------------------------
        public virtual bool CanDisableUserAuthentication()
        {
            return false;
        }
        //--------------------------------------------------------------------------
        public virtual Error DisableUserAuthentication()
        {
            return new Error(Error.Codes.UnsupportedCommand);
        }
        //--------------------------------------------------------------------------
        public virtual bool CanGetUsers()
        {
            return false;
        }
        //--------------------------------------------------------------------------
        public virtual Users GetUsers()
        {
            // Null, rather than an empty Users list, is how the base signals that listing users is
            // unsupported.
            return null;
        }
        //--------------------------------------------------------------------------
        public virtual bool CanGetUser(String username = null)
        {
            // The username is optional, so the query can cover both the operation in general and
            // one specific account.
            return false;
        }
        //--------------------------------------------------------------------------
        public virtual User GetUser(String username)
        {
            return null;
        }
        //--------------------------------------------------------------------------
        public virtual bool CanAddUser(String username = null, String password = null, Rights rights = null)
        {
            // Every argument is optional, so support can be asked about in general or for a
            // particular name, password or set of rights.
            return false;
        }
        //--------------------------------------------------------------------------
        public virtual Error AddUser(String username, String password, Rights rights)
        {
            return new Error(Error.Codes.UnsupportedCommand);
        }
        //--------------------------------------------------------------------------
        public virtual bool CanDeleteUser(String username = null)
        {
            // The base reports that no user can be deleted, for any username or none.
            return false;
        }
        //--------------------------------------------------------------------------
        public virtual Error DeleteUser(String username)
        {
            return new Error(Error.Codes.UnsupportedCommand);
        }
        //--------------------------------------------------------------------------
        public virtual bool CanChangeUser(String username = null, String password = null, Rights rights = null)
        {
            return false;
        }
        //--------------------------------------------------------------------------
        public virtual Error ChangeUser(String username, String password = null, Rights rights = null)
        {
            // Unlike AddUser, password and rights are optional here; the base ignores all
            // arguments and returns UnsupportedCommand.
            return new Error(Error.Codes.UnsupportedCommand);
        }
        //--------------------------------------------------------------------------
    }
    //##########################################################################
    public class Users : List<User>, ICloneable
    {
        //--------------------------------------------------------------------------
        public Users()
        {
            // Starts empty through Init, the same reset that Copy uses for a null source.
            Init();
        }
        //--------------------------------------------------------------------------
        public Users(Users users)
        {
            // Builds a list of clones of the source's users; a null source gives an empty list.
            Copy(users);
        }
        //--------------------------------------------------------------------------
        public void Init()
        {
            Clear();
        }
        //--------------------------------------------------------------------------
        public void Copy(Users users)
        {
            // A null source leaves the list empty through Init rather than throwing.
            if (users != null)
            {
                Clear();
                // Each user is cloned, so the new list shares no User objects with the source.
                foreach (User user in users)
                    Add(user.Clone() as User);
            }
            else
            {
                Init();
            }
        }
        //--------------------------------------------------------------------------
        public virtual object Clone()
        {
            // Returns a copy built by the copy constructor, with every User cloned.
            return new Users(this);
        }
        //--------------------------------------------------------------------------
    }
    //##########################################################################
}
//##########################################################################
