/*
 * Declares copyable user and rights types with XML encoding, plus a registry of open views. User
 * pairs Credentials with optional Rights, deep-copies both when cloned, and writes itself as an
 * element with a Name attribute and an optional Password child. ViewManager keeps its views in a
 * list guarded by a Mutex. Each close or update operation copies the matching views under the
 * lock, releases it, and then acts on every copied view. As a result, Close and Update run without
 * the lock held, and CloseView can take the lock again to unregister a view.
 */
using System;
using System.Collections.Generic;
using Obnenex;

namespace GARTETRO
{
    // ==================== Right ====================
	
    public class Right : ICloneable
    {
        // Public Constructors
        public Right()
        {
            Init();
        }
        /// <summary>
        /// A null argument gives an empty Right, because Copy falls back to Init.
        /// </summary>
        public Right(Right right)
        {
            Copy(right);
        }
        /// <summary>
        /// Sets the name directly without calling Init.
        /// </summary>
        public Right(string name)
        {
            _name = name;
        }
        // Public Methods
        public void Init()
        {
            _name = null;
        }
        public void Copy(Right right)
        {
            if (right != null)
            {
                _name = right._name;
            }
            else
            {
                Init();
            }
        }
        /// <summary>
        /// Built through the copy constructor; the only field is an immutable string, so the clone
        /// shares no mutable state with the source.
        /// </summary>
        public virtual object Clone()
        {
            return new Right(this);
        }
        
        // Private Data Members
        private string _name;
    }

    // ==================== Rights ====================
	
    public class Rights : ICloneable
    {
        // Public Constants
        public const string XmlTag = "Rights";
        
        // Public Constructors
        public Rights()
        {
            Init();
        }
        public Rights(Rights rights)
        {
            Copy(rights);
        }
        
        // Public Methods
        public void Init()
        {
        }
        public void Copy(Rights rights)
        {
            if (rights == null)
            {
                Init();
            }
        }
        public virtual object Clone()
        {
            return new Rights(this);
        }

        public MyXmlNode EncodeXml(MyXmlNode parentXml) 
        {
            return null;
        }
        public static Rights DecodeXml(MyXmlNode rightsXml)
        {
            return null;
        }
    }

    // ==================== User ====================
	
    public class User : ICloneable
    {
        // Public Constants
        public const string XmlTag = "User";
        
        // Public Constructors
        public User()
        {
            Init();
        }
        public User(User user)
        {
            Copy(user);
        }
        /// <summary>
        /// Rights is stored as passed, not cloned, so the caller and this User share the same
        /// instance.
        /// </summary>
        public User(string name, string password, Rights rights)
        {
            _credentials = new Credentials(name, password);
            _rights = rights;
        }
        
        // Public Methods
        public void Init()
        {
            _credentials = null;
            _rights = null;
        }
        /// <summary>
        /// Clones both members so the copy shares neither with the source; a null member stays
        /// null, and a null source clears both through Init.
        /// </summary>
        public void Copy(User user)
        {
            if (user != null)
            {
                _credentials = user._credentials != null ? user._credentials.Clone() as Credentials : null;
                _rights = user.HasRights() ? user.Rights.Clone() as Rights : null;
            }
            else
            {
                Init();
            }
        }
        public virtual object Clone()
        {
            return new User(this);
        }

        public string Name
        {
            get
            {
                // Returns "" instead of null when there are no credentials; a credential with an
                // empty username is covered by HasName, not here.
                return HasCredentials() ? _credentials.Username : "";
            }
        }
        public string Password
        {
            get
            {
                return HasCredentials() ? _credentials.Password : "";
            }
        }
        public Rights Rights
        {
            get
            {
                return _rights;
            }
        }

        public bool HasCredentials()
        {
            return _credentials != null;
        }
        public bool HasName()
        {
            return HasCredentials() && _credentials.HasUsername();
        }
        public bool HasPassword()
        {
            return HasCredentials() && _credentials.HasPassword();
        }
        public bool HasRights()
        {
            return _rights != null;
        }
        /// <summary>
        /// A null parentXml gives null. Otherwise a new User element is returned, with the Name
        /// attribute only when HasName is true and the Password child only when HasPassword is
        /// true.
        /// </summary>
        public MyXmlNode EncodeXml(MyXmlNode parentXml)
        {
            MyXmlNode userXml = null;
            if (parentXml != null)
            {
                userXml = new MyXmlNode(XmlTag);
                if (HasName())
                {
                    userXml.AddAttribute(XmlAttr_Name, Name);
                }
                if (HasPassword())
                {	// Password is optional
                    userXml.AddChild(new MyXmlNode(XmlTag_Password, Password));
                }
                if (HasRights())
                {	// Rights is optional
                    _rights.EncodeXml(userXml);
                }
            }
            return userXml;
        }
        /// <summary>
        /// A null node gives null. Otherwise, each missing part decodes to null: for example, a
        /// User element with Name "a" and no children gives a User with name "a", a null password
        /// and null rights.
        /// </summary>
        public static User DecodeXml(MyXmlNode userXml)
        {
            User user = null;
            if (userXml != null)
            {
                string name = null;
                try
                {
                    // The empty catch below leaves name null when the attribute cannot be read, so
                    // decoding still produces a User.
                    name = userXml.GetAttribute(XmlAttr_Name);
                }
                catch
                {
                }

                string password = null;
                MyXmlNode passwordXml = userXml.GetChild(XmlTag_Password);	// can return null
                if (passwordXml != null)
                {
                    password = passwordXml.Value;
                }

                Rights rights = null;
                MyXmlNode rightsXml = userXml.GetChild(Rights.XmlTag);	// can return null
                if (rightsXml != null)
                {
                    rights = Rights.DecodeXml(rightsXml);
                }

                user = new User(name, password, rights);
            }
            return user;
        }
        
        // Private Data Members
        private Credentials _credentials;
        private Rights _rights;
        
        // Private Constants
        private const string XmlAttr_Name = "Name";
        private const string XmlTag_Password = "Password";
    }

    /// <summary>
    /// Owns the view list and its Mutex and must be disposed; the finalizer only logs when Dispose
    /// was not called.
    /// </summary>
    public class ViewManager : IDisposable
    {
        // Public Methods
        public ViewManager()
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The _disposed flag makes repeated calls no-ops. Errors from closing views are swallowed,
        /// so the mutex is still disposed afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    try
                    {
                        CloseAllViews();
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        _mutex.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                    _mutex = null;
                }
                _disposed = true;
            }
        }
        /// <summary>
        /// Releases nothing; it only records that Dispose was skipped.
        /// </summary>
        ~ViewManager()
        {
            if (!_disposed)
            {
                SystemLog.Error(String.Format("GARTETRO.~ViewManager: not disposed!"), false);
            }
        }

        /// <summary>
        /// Matches views by reference with ==, so the same view is never added twice; returns false
        /// if it is already registered.
        /// </summary>
        public bool RegisterView(View view)
        {
            bool viewRegistered = false;
            Lock();
            if (_views.Find(x => x == view) == null)
            {
                _views.Add(view); viewRegistered = true;
            }
            Release();
            return viewRegistered;
        }
        /// <summary>
        /// Unregistering a view that is not in the list does nothing.
        /// </summary>
        public void UnregisterView(View view)
        {
            Lock();
            if (_views.Find(x => x == view) != null)
            {
                _views.Remove(view);
            }
            Release();
        }
        /// <summary>
        /// Closing works on a snapshot because CloseView removes views from _views through
        /// UnregisterView, which would break an enumeration over _views itself.
        /// </summary>
        public void CloseAllViews()
        {
            Lock();
            List<View> views = new List<View>();
            foreach (View view in _views)
            {
                views.Add(view);
            }
            Release();
            foreach (View view in views)
            {
                CloseView(view);
            }
        }
        /// <summary>
        /// Selects only DeviceView instances whose HasDevice returns true for this device.
        /// </summary>
        public void CloseAllDeviceViews(Device device)
        {
            Lock();
            List<View> views = new List<View>();
            foreach (View view in _views)
            {
                if (view is DeviceView && (view as DeviceView).HasDevice(device))
                {
                    views.Add(view);
                }
            }
            Release();
            foreach (View view in views)
            {
                CloseView(view);
            }
        }
        /// <summary>
        /// Same snapshot-then-close pattern, restricted to ConnectedDeviceView instances for this
        /// device.
        /// </summary>
        public void CloseAllConnectedDeviceViews(Device device)
        {
            Lock();
            List<View> views = new List<View>();
            foreach (View view in _views)
            {
                if (view is ConnectedDeviceView && (view as ConnectedDeviceView).HasDevice(device))
                {
                    views.Add(view);
                }
            }
            Release();
            foreach (View view in views)
            {
                CloseView(view);
            }
        }
        /// <summary>
        /// Update runs on each matching view after the lock is released, so a view's update cannot
        /// block other threads waiting on the list.
        /// </summary>
        public void UpdateAllDeviceViews(Device device)
        {
            Lock();
            List<View> views = new List<View>();
            foreach (View view in _views)
            {
                if (view is DeviceView && (view as DeviceView).HasDevice(device))
                {
                    views.Add(view);
                }
            }
            Release();
            foreach (View view in views)
            {
                view.Update();
            }
        }
        /// <summary>
        /// A Mutex is owned by the thread that takes it: every Lock needs a matching Release on the
        /// same thread, or ReleaseMutex throws.
        /// </summary>
        public void Lock()
        {
            _mutex.WaitOne();
        }
        public void Release()
        {
            _mutex.ReleaseMutex();
        }
        /// <summary>
        /// Returns the live list, not a copy; callers should hold Lock while enumerating or
        /// changing it.
        /// </summary>
        public List<View> Views
        {
            get
            {
                return _views;
            }
        }

        // Private Methods
        private void CloseView(View view)
        {
            // A failing Close is ignored, so the view is still unregistered.
            try
            {
                view.Close();
            }
            catch
            {
            }
            UnregisterView(view);
        }

        // Private Data Members
        private bool _disposed = false;
        private System.Threading.Mutex _mutex = new System.Threading.Mutex();
        private List<View> _views = new List<View>();
    }
}
