/*
 * Shares one MX socket adapter per local network interface among every user that talks to remote
 * addresses through that interface. The nested Manager singleton finds or creates the MxChannel
 * for a network, then asks it for a User keyed by remote IP address. A channel opens its socket
 * when its first user is added and closes it when a removal leaves it with no users. Replies and
 * unsolicited PDUs raised by the adapter go by sender address to the matching User, which
 * re-raises them on its own ReceivedPdu event. Outgoing PDUs go from a User through its channel to
 * the shared adapter. Manager.Start must succeed before users can be created or deleted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using Obnenex;
using NetUtils;
using MxSocket;

namespace GARTETRO
{
    public class MxChannel
    {

        private NetUtils.Network _network;
        private Obnenex.Log _log;
        private MxSocket.Adapter _socket;
        /// <summary>
        /// Holds one User per remote address. Its count decides when the socket is opened and
        /// closed, so every add and remove is done under a lock on this object.
        /// </summary>
        private IDictionary<IPAddress,User> _users = new ConcurrentDictionary<IPAddress,User>();

        /// <summary>
        /// Only Manager creates channels. The log given by the first caller for an interface is the
        /// one the channel keeps for its socket.
        /// </summary>
        private MxChannel( NetUtils.Network network, Obnenex.Log log = null )
        {
            _network = network;
            _log = log;
        }

        public NetUtils.Network Network
        {
            get { return _network; }
        }

        public Obnenex.Log Log
        {
            get { return _log; }
        }

        public override string ToString()
        {
            return String.Format( "MxChannel( {0} )", _network.InterfaceAddress );
        }

        private User NewUser( IPAddress remoteIPAddress )
        {
            lock ( _users )
            {
                // The first user opens the shared socket. If opening fails, no user is added and
                // null is returned, so the count stays 0 and the next call tries again.
                if ( _users.Count == 0 )
                {
                    if ( !OpenSocket() )
                        return null;
                }

                User user = new User( this, remoteIPAddress );

                // IDictionary.Add throws ArgumentException when the address already has a user on
                // this channel, so a remote address can be registered only once per channel.
                _users.Add( remoteIPAddress, user );

                return user;
            }
        }

        private void RemoveUser( User user )
        {
            lock ( _users )
            {
                // Ignores a user created by another channel, even if it carries a remote address
                // registered here.
                if ( user.Channel == this )
                {
                    // Remove returns false for an address that is not registered, so deleting the
                    // same user twice leaves the socket alone. The socket closes only when a
                    // removal empties the dictionary.
                    if ( _users.Remove( user.RemoteIPAddress ) && _users.Count == 0 )
                    {
                        CloseSocket();
                    }
                }
            }
        }

        private void RemoveAllUsers()
        {
            // A C# lock is re-entrant on the same thread, so the nested lock taken inside
            // RemoveUser does not block here.
            lock ( _users )
            {
                // RemoveUser modifies the dictionary, so enumerate a copy of the keys
                List<IPAddress> remoteIPAddresses = new List<IPAddress>( _users.Keys );
                foreach ( IPAddress address in remoteIPAddresses )
                {
                    RemoveUser( _users[ address ] );
                }
            }
        }

        private bool OpenSocket()
        {
            bool ok = false;

            // A new adapter is built on every open, because CloseSocket disposes and clears the
            // previous one.
            _socket = new MxSocket.Adapter( _network, _log );

            // Settings are copied from Program.Options before Start, so a changed option takes
            // effect the next time a first user opens the socket.
            _socket.ConnectionType = Program.Options.MxSocketConnectionType;
            _socket.RemoteControlServerEnabled = Program.Options.MxSocketRcServerEnabled;
            _socket.RemoteServerConnectionsAllowed = Program.Options.MxSocketRemoteServerConnectionsAllowed;
            _socket.MaxServerConnectionsCount = Program.Options.MxSocketMaxServerConnectionsCount;
            _socket.ServerConnectionIdleTimeMilliseconds = Program.Options.MxSocketServerConnectionIdleTimeMilliseconds;
            try
            {
                // Address text that IPAddress.Parse rejects is ignored, and the property keeps
                // whatever value the new adapter had.
                _socket.ClientConnectionServerAddress = IPAddress.Parse( Program.Options.MxSocketClientConnectionServerAddress );
            }
            catch { }

            if ( _socket.Start() )
            {
                // The handler is attached only after Start succeeds. On failure the adapter is
                // stopped, disposed and cleared instead.
                _socket.ReceivedPdu += ReceivedPduEventHandler;
                ok = true;
            }
            else
            {
                CloseSocket();
                SystemLog.Debug( String.Format( "{0}.OpenSocket: Could not start MX socket adapter", this ) );
            }

            return ok;
        }

        private void CloseSocket()
        {
            // Each step has its own try, so a failing unsubscribe, Stop or Dispose does not stop
            // the later steps, and _socket is always cleared.
            try
            {
                _socket.ReceivedPdu -= ReceivedPduEventHandler;
            }
            catch { }

            try { _socket.Stop(); } catch ( Exception ) { }
            try { _socket.Dispose(); } catch ( Exception ) { }
            _socket = null;
        }

        /// <summary>
        /// Needs an open socket, which exists only while the channel has at least one user. The
        /// result is whatever the adapter returns.
        /// </summary>
        public Obnenex.Error SendPdu( Pdu pdu, IPAddress remoteIPAddress )
        {
            return _socket.SendPdu( pdu, remoteIPAddress );
        }

        /// <summary>
        /// Runs on the adapter's thread and reads _users without taking its lock; the dictionary is
        /// concurrent, so that is safe while a user is added or removed. Requests are
        /// dropped, and so are PDUs from addresses with no registered user; the failed lookup is
        /// swallowed.
        /// </summary>
        private void ReceivedPduEventHandler( object sender, ReceivedPduEventArgs e )
        {
            if ( e != null )
            {
                // received PDU must be a reply or unsolicited
                if ( e.Pdu.IsReply() || e.Pdu.IsUnsolicited() )
                {
                    // Exceptions thrown by a user's own ReceivedPdu handlers are caught here as
                    // well, so they never reach the adapter's thread.
                    try
                    {
                        User user = _users[ e.RemoteIPAddress ];
                        user.OnReceivedPdu( e );
                    }
                    catch {}
                }
            }
        }

        public class User
        {
            private MxChannel _channel;
            private IPAddress _remoteIPAddress;

            public User( MxChannel channel, IPAddress remoteIPAddress )
            {
                _channel = channel;
                _remoteIPAddress = remoteIPAddress;
            }
            
            public MxChannel Channel
            {
                get { return _channel; }
            }

            public IPAddress RemoteIPAddress
            {
                get { return _remoteIPAddress; }
            }

            public Obnenex.Log Log
            {
                get { return _channel.Log; }
            }

            public override string ToString()
            {
                return String.Format( "MxChannel.User( {0}, {1} )", _channel, _remoteIPAddress );
            }

            public Obnenex.Error SendPdu( Pdu pdu )
            {
                return SendPdu( pdu, _remoteIPAddress );
            }

            /// <summary>
            /// Can send through the channel's socket to any address, not only the one this user is
            /// registered for. Replies from another address reach only a user registered for that
            /// address.
            /// </summary>
            public Obnenex.Error SendPdu( Pdu pdu, IPAddress remoteIPAddress )
            {
                return _channel.SendPdu( pdu, remoteIPAddress );
            }

            public event MxSocket.ReceivedPduEventHandler ReceivedPdu;

            /// <summary>
            /// Called from the adapter's thread, so subscribers run on that thread.
            /// </summary>
            public void OnReceivedPdu( ReceivedPduEventArgs e )
            {
                if ( ReceivedPdu != null )
                    ReceivedPdu( this, e );
            }
        }

        public class Manager
        {
            private static Manager TheOne = new Manager();
            private bool _started = false;
            private List<MxChannel> _channels = new List<MxChannel>();

            private Manager()
            {
            }

            public static bool Start()
            {
                return TheOne._Start();
            }

            /// <summary>
            /// Returns false when already started, so a second Start reports failure and changes
            /// nothing.
            /// </summary>
            private bool _Start()
            {
                bool ok = false;

                if ( !IsStarted() )
                {
                    _started = true;
                    ok = true;
                }

                return ok;
            }

            public static void Stop()
            {
                TheOne._Stop();
            }

            private void _Stop()
            {
                // Removing all users closes every channel's socket. The channels stay in the list
                // and are reused after a restart.
                if ( IsStarted() )
                {
                    _DeleteAllUsers();

                    _started = false;
                }
            }

            public static bool IsStarted()
            {
                return TheOne._IsStarted();
            }

            private bool _IsStarted()
            {
                return _started;
            }

            public static User NewUser( Network network, IPAddress remoteIPAddress, Obnenex.Log log = null )
            {
                return TheOne._NewUser( network, remoteIPAddress, log );
            }

            private User _NewUser( Network network, IPAddress remoteIPAddress, Obnenex.Log log = null )
            {
                if ( network == null || remoteIPAddress == null )
                {
                    Obnenex.Log.Error( log, String.Format( "MxChannel.Manager.NewUser: invalid parameter" ) );
                    return null;
                }

                if ( !IsStarted() )
                {
                    Obnenex.Log.Error( log, String.Format( "MxChannel.Manager.NewUser( {0} ): Manager is not started", network.InterfaceAddress ) );
                    return null;
                }

                // Locks are always taken in the order _channels, then a channel's _users, in
                // _NewUser, _DeleteUser and _DeleteAllUsers alike.
                lock ( _channels )
                {
                    // Takes the first channel whose network reports HasInterfaceAddress for the
                    // requested interface address. Later calls for that interface reuse it and its
                    // original log.
                    MxChannel channel = _channels.Find(
                        delegate( MxChannel x )
                        {
                            return x.Network.HasInterfaceAddress( network.InterfaceAddress );
                        }
                    );

                    if ( channel == null )
                    {
                        channel = new MxChannel( network, log );
                        _channels.Add( channel );
                    }

                    // Returns null when the channel cannot open its socket. The channel stays in
                    // the list and will try again on the next request.
                    return channel.NewUser( remoteIPAddress );
                }
            }

            public static void DeleteUser( User user )
            {
                TheOne._DeleteUser( user );
            }

            private void _DeleteUser( User user )
            {
                if ( user == null )
                {
                    SystemLog.Error( String.Format( "MxChannel.Manager.DeleteUser: invalid parameter" ) );
                    return;
                }

                if ( !IsStarted() )
                {
                    Obnenex.Log.Error( user.Log, String.Format( "MxChannel.Manager.DeleteUser( {0} ): Manager is not started", user ) );
                    return;
                }

                lock ( _channels )
                {
                    user.Channel.RemoveUser( user );
                }
            }

            private void _DeleteAllUsers()
            {
                lock ( _channels )
                {
                    foreach ( MxChannel channel in _channels )
                    {
                        channel.RemoveAllUsers();
                    }
                }
            }

        }
    }
}
