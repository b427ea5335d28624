using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;

namespace Obnenex
{
  /// <summary>
  /// Device base class.
  /// </summary>
  public class Device : IDisposable
  {
    /// <summary>
    /// Device resource.
    /// </summary>
    public class Resource : Obnenex.Resource
    {
      private Device _device;

      /// <summary>
      /// Constructor.
      /// </summary>
      public Resource(Device device)
      {
        _device = device;
      }

      /// <summary>
      /// Get device the resource belongs to.
      /// </summary>
      public Device Device { get { return _device; } }
    }

    /// <summary>
    /// Namer for profiling device stop function.
    /// </summary>
    public const string ProfilerName_Stop = "Device.Stop";
    /// <summary>
    /// Device profiling function resolution in milliseconds.
    /// </summary>
    public static int Profiler_MinElapsedTimeMilliseconds = 100;

    /// <summary>
    /// Default device lock timeout in milliseconds.
    /// </summary>
    public const int DefaultLockMillisecondsTimeout = 10000;
    /// <summary>
    /// Device lock timeout used in milliseconds.
    /// </summary>
    public static int LockMillisecondsTimeout = DefaultLockMillisecondsTimeout;

    #region Task definition

    /// <summary>
    /// Periodic device idle task.
    /// </summary>
    public class IdleTask : Task
    {
      private Device _device;
      public IdleTask(Device device)
      {
        _device = device;
      }
      public override void Run()
      {
        // Called by the timer every idle interval, forwarding to the device's virtual Idle.
        _device.Idle();
      }
      public override string ToString()
      {
        return String.Format("IdleTask( {0} )", _device);
      }
    }

    #endregion

    #region Device manager

    /// <summary>
    /// Device manager.
    /// </summary>
    public class Manager : IDisposable
    {
      #region Non-instance members

      /// <summary>
      /// Default maximum number of threads used by task scheduler.
      /// </summary>
      public const int DefaultMaxThreadCount = 16;
      /// <summary>
      /// Device idle timer period in milliseconds.
      /// </summary>
      public const int IdleInterval = 100;

      /// <summary>
      /// Debug flag.
      /// </summary>
      public static bool Debug = false;

      /// <summary>
      /// Debug locking flag.
      /// </summary>
      public static bool DebugLocking = Debug && false;

      /// <summary>
      /// The one and only instance.
      /// </summary>
      public static Manager TheOne = new Manager();

      #endregion

      /// <summary>
      /// View of device manager.
      /// </summary>
      public class View
      {
        /// <summary>
        /// Notification of updated devices since the previous call.
        /// </summary>
        public virtual void DevicesUpdated(List<Device> updatedDevices)
        {
        }
      }

      private bool _isStarted = false;
      private int _taskSchedulerThreadCount;
      private ResourceManager _resourceManager = null;

      private Mutex _devicesMutex = null;
      private List<Device> _devices = null;

      private Task.Scheduler _taskScheduler = null;
      private TimerTask _timerTask = null;      

      private Mutex _updatedDevicesMutex = null;
      private List<Device> _updatedDevices = null;

      private List<View> _views = null;

      /// <summary>
      /// Private: the only instance is TheOne, used through the static methods.
      /// </summary>
      private Manager()
      {
      }

      #region Dispose

      private bool _disposed = false;

      ///<summary>
      /// Dispose managed resources.
      ///</summary>
      public void Dispose()
      {
        Dispose(true);
        // Suppress finalization: dispose has been called.
        GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Do dispose.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
        if (!_disposed)
        {
          if (disposing)
          {
            // Free managed resources.
            try
            {
              // Failures are swallowed so Dispose always marks the manager disposed.
              _Stop();
            }
            catch (Exception /*exception*/)
            {
            }
          }

          _disposed = true;
        }
      }

      ~Manager()
      {
        if (!_disposed)
        {
          // Only logs. A finalizer must not touch other managed members such as the mutexes, which
          // may already be finalized.
          SystemLog.Error(String.Format("Obnenex.Device.~Manager: not disposed!"), false);
        }
      }

      #endregion

      #region Start

      /// <summary>
      /// Start device manager.
      /// </summary>
      public static bool Start(int taskSchedulerThreadCount = DefaultMaxThreadCount)
      {
        return TheOne._Start(taskSchedulerThreadCount);
      }

      private bool _Start(int taskSchedulerThreadCount)
      {
        if (!IsStarted())
        {
          _resourceManager = new ResourceManager(1, Int32.MaxValue);

          _taskSchedulerThreadCount = taskSchedulerThreadCount;
          _taskScheduler = new Task.Scheduler(_taskSchedulerThreadCount);
          // If the scheduler fails to start, _isStarted stays false and Start returns false.
          if (_taskScheduler.Start())
          {
            _timerTask = new TimerTask(_taskScheduler);
            // Idle tasks are run about every 100 ms, i.e. some ten times per second.
            _timerTask.Interval = IdleInterval;
            _timerTask.Enabled = true;
            _devicesMutex = new Mutex();
            _devices = new List<Device>();
            _updatedDevicesMutex = new Mutex();
            _updatedDevices = new List<Device>();
            _views = new List<View>();
            // Set last, so a true IsStarted means every member above exists.
            _isStarted = true;

            if (Debug) SystemLog.Debug(String.Format("Device.Manager.Start( {0} ): Started", _taskSchedulerThreadCount));
          }
        }
        else
        {
          SystemLog.Error(String.Format("Device.Manager.Start: device manager already started"));
        }

        return IsStarted();
      }
      #endregion

      #region Stop

      /// <summary>
      /// Stop device manager.
      /// </summary>
      public static void Stop()
      {
        TheOne._Stop();
      }

      private void _Stop()
      {
        if (IsStarted())
        {
          // Clear runs while _isStarted is still true. Once the manager counts as stopped,
          // DeviceDisposed and DeviceStopped, which device disposal calls, only log a warning.
          Clear();

          // Set before the mutexes, timer and scheduler are disposed, so calls that check
          // IsStarted after this point log instead of using disposed members.
          _isStarted = false;

          if (Debug) SystemLog.Debug(String.Format("Device.Manager.Stop: Stopped"));

          _views = null;
          _updatedDevices = null;
          try
          {
            _updatedDevicesMutex.Dispose();
          }
          catch (Exception /*exception*/)
          {
          }
          _updatedDevicesMutex = null;

          _devices = null;
          try
          {
            _devicesMutex.Dispose();
          }
          catch (Exception /*exception*/)
          {
          }
          _devicesMutex = null;

          try
          {
            _timerTask.Dispose();
          }
          catch (Exception /*exception*/)
          {
          }
          _timerTask = null;

          try
          {
            _taskScheduler.Dispose();
          }
          catch (Exception /*exception*/)
          {
          }
          _taskScheduler = null;

          try
          {
            _resourceManager.Dispose();
          }
          catch (Exception /*exception*/)
          {            
        }
          _resourceManager = null;
      }
      else
      {
        }
    }
    #endregion

      #region Reset

      /// <summary>
      /// Reset device manager, i.e. a stop and restart.
      /// </summary>
      public static bool Reset()
      {
        return TheOne._Reset();
      }

      private bool _Reset()
      {
        // Only a started manager is restarted, with the thread count it was started with. A
        // stopped manager stays stopped and Reset returns false.
        if (_IsStarted())
        {
          _Stop();
          _Start(_taskSchedulerThreadCount);
        }

        return _IsStarted();
      }
      #endregion 

      #region IsStarted

      /// <summary>
      /// Check if device manager is started.
      /// </summary>
      public static bool IsStarted()
      {
        return TheOne._IsStarted();
      }

      private bool _IsStarted()
      {
        return _isStarted;
      }
      #endregion

      #region Clear

      /// <summary>
      /// Clear device manager.
      /// </summary>
      public static void Clear()
      {
        TheOne._Clear();
      }

      private void _Clear()
      {
        if (IsStarted())
        {
          // Devices are copied under the lock and disposed outside the loop over _devices.
          // Device.Dispose calls DeviceDisposed, which removes the device from _devices, and
          // changing the list inside its own foreach would throw.
          List<Device> devices = new List<Device>();

          LockDevices(string.Format("{0}.Clear", this));
          foreach (Device device in _devices)
          {
            devices.Add(device);
          }
          ReleaseDevices();

          foreach (Device device in devices)
          {
            try
            {
              // Each failure is swallowed so one device never keeps the others from being
              // disposed.
              device.Dispose();
            }
            catch(Exception /*exception*/) {}
          }

          LockDevices(string.Format("{0}.Clear", this));
          devices.Clear();
          ReleaseDevices();
        }
        else
        {
          SystemLog.Warning(String.Format("Device.Manager.Clear: device manager not started"));
        }
      }
      #endregion

      #region RegisterDevice

      /// <summary>
      /// Create device unique number.
      /// </summary>
      public static int RegisterDevice(Device device)
      {
        return TheOne._RegisterDevice(device);
      }

      private int _RegisterDevice(Device device)
      {
        // Needs a started manager, because _resourceManager is only set by Start.
        return _resourceManager.Register(new Device.Resource(device));
      }
      #endregion

      #region UnregisterDevice

      /// <summary>
      /// Destroy device with unique number.
      /// </summary>
      public static void UnregisterDevice(Device device)
      {
        TheOne._UnregisterDevice(device);
      }

      private void _UnregisterDevice(Device device)
      {
        _resourceManager.Unregister(device._handle);
      }
      #endregion

      #region DeviceCreated

      /// <summary>
      /// Notification of device created.
      /// </summary>
      public static void DeviceCreated(Device device)
      {
        TheOne._DeviceCreated(device);
      }

      private void _DeviceCreated(Device device)
      {
        if (IsStarted())
        {
          if (Debug) SystemLog.Debug(String.Format("Device.Manager.DeviceCreated( {0} )", device));

          LockDevices(string.Format("{0}.DeviceCreated( {1} )", this, device));
          _devices.Add(device);
          ReleaseDevices();
        }
        else
        {
          SystemLog.Error(String.Format("Device.Manager.DeviceCreated( {0} ): device manager not started", device));
        }
      }
      #endregion

      #region DeviceDisposed

      /// <summary>
      /// Notification of device disposed.
      /// </summary>
      public static void DeviceDisposed(Device device)
      {
        TheOne._DeviceDisposed(device);
      }

      private void _DeviceDisposed(Device device)
      {
        if (IsStarted())
        {
          LockDevices(string.Format("{0}.DeviceDisposed( {1} )", this, device));
          _devices.Remove(device);
          ReleaseDevices();

          if (Debug) SystemLog.Debug(String.Format("Device.Manager.DeviceDisposed( {0} )", device));
        }
        else
        {
          SystemLog.Warning(String.Format("Device.Manager.DeviceDisposed( {0} ): device manager not started", device));
        }
      }
      #endregion

      #region DeviceStarted

      /// <summary>
      /// Notification, device connection attempt started.
      /// </summary>
      public static bool DeviceStarted(Device device, Task idleTask)
      {
        return TheOne._DeviceStarted(device, idleTask);
      }

      private bool _DeviceStarted(Device device, Task idleTask)
      {
        bool result = false;

        if (IsStarted())
        {
          if (Debug) SystemLog.Debug(String.Format("Device.Manager.DeviceStarted( {0} )", device));

          // False when the timer refuses the task or the manager is not started.
          result = AddIdleTask(idleTask);
      }
      else
      {
          SystemLog.Warning(String.Format("Device.Manager.DeviceStarted( {0} ): device manager not started", device));
      }

        return result;
      }
      #endregion

      #region DeviceStopped

      /// <summary>
      /// Notification, device connection closed.
      /// </summary>
      public static void DeviceStopped(Device device, Task idleTask)
      {
        TheOne._DeviceStopped(device, idleTask);
      }

      private void _DeviceStopped(Device device, Task idleTask)
      {
        if (IsStarted())
        {
          RemoveIdleTask(idleTask);

          if (Debug) SystemLog.Debug(String.Format("Device.Manager.DeviceStopped( {0} )", device));
        }
        else
        {
          SystemLog.Warning(String.Format("Device.Manager.DeviceStarted( {0} ): device manager not started", device));
        }
      }
      #endregion

      #region AddIdleTask

      /// <summary>
      /// Add periodic devicee idle task.
      /// </summary>
      /// <returns>True if success, otherwise false (e.g. task scheduler full).</returns>
      public static bool AddIdleTask(Task idleTask)
      {
        return TheOne._AddIdleTask(idleTask);
      }

      private bool _AddIdleTask(Task idleTask)
      {
        bool result = false;

        if (IsStarted())
        {
          if (Debug) SystemLog.Debug(String.Format("Device.Manager.AddIdleTask( {0} )", idleTask));

          if (_timerTask.AddTask(idleTask))
          {
            result = true;
          }
        }
        else
        {
          SystemLog.Warning(String.Format("Device.Manager.AddIdleTask( {0} ): device manager not started", idleTask));
        }

        return result;
      }
      #endregion

      #region RemoveIdleTask

      /// <summary>
      /// Remove idle task.
      /// </summary>
      public static void RemoveIdleTask(Task idleTask)
      {
        TheOne._RemoveIdleTask(idleTask);
      }

      private void _RemoveIdleTask(Task idleTask)
      {
        if (IsStarted())
        {
          _timerTask.RemoveTask(idleTask);

          if (Debug) SystemLog.Debug(String.Format("Device.Manager.RemoveIdleTask( {0} )", idleTask));
        }
        else
        {
          SystemLog.Warning(String.Format("Device.Manager.RemoveIdleTask( {0} ): device manager not started", idleTask));
        }
      }
      #endregion

      #region DeviceUpdated

      /// <summary>
      /// Notification of device update, new(ish) dynamic state.
      /// </summary>
      public static void DeviceUpdated(Device device)
      {
        TheOne._DeviceUpdated(device);
      }

      private void _DeviceUpdated(Device device)
      {
        if (IsStarted())
        {
          LockDevices(string.Format("{0}.DeviceUpdated( {1} )", this, device));
          // A device reported several times between two UpdateViews calls is listed once
          // (reference comparison). The list is guarded by the devices mutex here and in
          // _UpdateViews.
          if (_updatedDevices.Find((Device d) => { return d == device; }) == null)
          {
            _updatedDevices.Add(device);
            if (Debug) SystemLog.Debug(String.Format("Device.Manager.DeviceUpdated( {0} )", device));
          }
          ReleaseDevices();
        }
        else
        {
          SystemLog.Warning(String.Format("Device.Manager.DeviceUpdated( {0} ): device manager not started", device));
        }
      }
      #endregion

      #region AddView

      /// <summary>
      /// Add device manager view.
      /// </summary>
      public static bool AddView(View view)
      {
        return TheOne._AddView(view);
      }

      private bool _AddView(View view)
      {
        if (IsStarted())
        {
          // Views are kept only while started. Stop drops the list, so views must be added again
          // after Stop/Start or Reset.
          _views.Add(view);
          return true;
        }
        else
        {
          SystemLog.Warning(String.Format("Device.Manager.AddView( {0} ): device manager not started", view));
          return false;
        }
      }
      #endregion

      #region RemoveView

      /// <summary>
      /// Remove device manager view.
      /// </summary>
      public static void RemoveView(View view)
      {
        TheOne._RemoveView(view);
      }

      private void _RemoveView(View view)
      {
        if (IsStarted())
        {
          // While stopped this does nothing, since Stop already dropped all views.
          _views.Remove(view);
        }
        else
        {
        }
      }
      #endregion

      #region UpdateViews

      /// <summary>
      /// Notify views about device updates.
      /// </summary>
      public static void UpdateViews()
      {
        TheOne._UpdateViews();
      }

      private void _UpdateViews()
      {
        if (IsStarted())
        {
          LockDevices(string.Format("{0}.UpdateViews", this));
          // The list is swapped for a new one while the lock is held. Devices reported while views
          // are being notified go into the new list, and the next call delivers them. Views are
          // called after the mutex is released, and the manager keeps no reference to the list it
          // hands over.
          List<Device> updatedDevices = _updatedDevices;
          _updatedDevices = new List<Device>();
          ReleaseDevices();

          if (updatedDevices.Count > 0 && _views.Count > 0)
          {
            foreach (View view in _views)
            {
              view.DevicesUpdated(updatedDevices);
            }
          }
        }
        else
        {
          SystemLog.Warning(String.Format("Device.Manager.UpdateViews: device manager not started"));
        }
      }
      #endregion

      //
      // Tasks
      //

      #region RunTask

      /// <summary>
      /// Schedule a request to run a task.
      /// </summary>
      /// <param name="task">Task to run.</param>
      /// <returns>True if request was accepted, otherwise false.</returns>
      public static bool RunRequest(Task task)
      {
        return TheOne._RunRequest(task);
      }

      /// <summary>
      /// Schedule a request to run a task.
      /// </summary>
      /// <returns>True if request was accepted, otherwise false.</returns>
      public bool _RunRequest(Task task)
      {
        if (!IsStarted())
        {
          SystemLog.Error(String.Format("Device.Manager.RunRequest: device manager not started"));
          return false;
        }

        if (Task.DebugLocking)
        {
          SystemLog.Debug(String.Format("Device.Manager.RunRequest( {0} )", task));
        }

        return _taskScheduler.RunRequest(task);
      }
      #endregion

      #region CancelRunRequest

      /// <summary>
      /// Cancel a request to run a task.
      /// </summary>
      /// <param name="task">Task to run.</param>
      public static void CancelRunRequest(Task task)
      {
        TheOne._CancelRunRequest(task);
      }

      /// <summary>
      /// Cancel a request to run a task.
      /// </summary>
      public void _CancelRunRequest(Task task)
      {
        if (!IsStarted())
        {
          SystemLog.Error(String.Format("Device.Manager.CancelRunRequest: device manager not started"));
          return;
        }

        if (Task.DebugLocking)
        {
          SystemLog.Debug(String.Format("Device.Manager.CancelRunRequest( {0} )", task));
        }

        _taskScheduler.CancelRunRequest(task);
      }
      #endregion

      #region StopRun

      /// <summary>
      /// Stop a running task.
      /// </summary>
      /// <param name="task">Task to stop.</param>
      public static void StopRun(Task task)
      {
        TheOne._StopRun(task);
      }

      /// <summary>
      /// Stop a running task.
      /// </summary>
      public void _StopRun(Task task)
      {
        if (!IsStarted())
        {
          SystemLog.Error(String.Format("Device.Manager.StopRun: device manager not started"));
          return;
        }

        if (Task.DebugLocking)
        {
          SystemLog.Debug(String.Format("Device.Manager.StopRun( {0} )", task));
        }

        _taskScheduler.StopRun(task);
      }
      #endregion

      #region Lock / Release

      private void LockDevices(string caller = null)
      {
        if (DebugLocking) SystemLog.Debug(String.Format("{0}.LockDevices{1}", this, String.IsNullOrEmpty(caller) ? "" : String.Format("( {0} )", caller)));

        // Waits at most LockMillisecondsTimeout (10000 ms by default). On timeout it logs an error
        // and then waits with no limit, so a caller never goes on without owning the mutex. The
        // mutex is owned by the locking thread, so the ReleaseDevices call that pairs with this
        // lock must run on that same thread.
        if (!_devicesMutex.WaitOne(LockMillisecondsTimeout))
        {
          SystemLog.Error(String.Format("{0}.LockDevices{1}: Timeout waiting for mutex.", this, String.IsNullOrEmpty(caller) ? "" : String.Format("( {0} )", caller)));
          _devicesMutex.WaitOne();
        }
      }

      private void ReleaseDevices()
      {
        if (DebugLocking) SystemLog.Debug(String.Format("{0}.ReleaseDevices", this));

        _devicesMutex.ReleaseMutex();
      }

      #endregion
    }

    #endregion

    #region Access method

    /// <summary>
    /// Access method base class.
    /// </summary>
    public class Access : ICloneable
    {
      public enum Methods
      {
        IP
      }

      private Methods _method;

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="method">Method.</param>
      public Access(Methods method)
      {
        _method = method;
      }

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="access">Access to clone.</param>
      public Access(Access access)
      {
        _method = access._method;
      }

      #region ICloneable Members

      /// <summary>
      /// Clone access object.
      /// </summary>
      /// <returns>Cloned accees.</returns>
      public virtual object Clone()
      {
        return new Access(this);
      }

      #endregion

      /// <summary>
      /// Access method.
      /// </summary>
      public Methods Method { get { return _method; } }

      /// <summary>
      /// Get string representation.
      /// </summary>
      public override string ToString()
      {
        return String.Format("Access( {0} )", _method);
      }
    }

    /// <summary>
    /// TCP-IP access method.
    /// </summary>
    public class IPAccess : Access
    {
      private string _hostname;
      private int _port;
      private string _username;
      private string _password;

      /// <summary>
      /// Constructor.
      /// </summary>
      public IPAccess(string hostname, int port, string username, string password)
        : base(Methods.IP)
      {
        _hostname = hostname;
        _port = port;
        _username = username;
        _password = password;
      }

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="ipAccess">IP access configuration to clone.</param>
      public IPAccess(IPAccess ipAccess)
        : base(Methods.IP)
      {
        _hostname = ipAccess._hostname;
        _port = ipAccess._port;
        _username = ipAccess._username;
        _password = ipAccess._password;
      }

      #region ICloneable Members

      /// <summary>
      /// Clone access object.
      /// </summary>
      /// <returns>Cloned accees.</returns>
      public override object Clone()
      {
        return new IPAccess(this);
      }

      #endregion

      #region Hostname +IPAddress

      /// <summary>
      /// Hostname to connect to.
      /// </summary>
      public string Hostname
      {
        get { return _hostname; }
        set { _hostname = value; }
      }

      /// <summary>
      /// Hostname as .Net IPAddress.
      /// </summary>
      public IPAddress IPAddress
      {
        get
        {
          IPAddress result;
          try
          {
            result = IPAddress.Parse(_hostname);
          }
          catch (Exception /*exception*/)
          {
            result = new IPAddress(0);
          }

          return result;
        }

        set
        {
          // Stores the address as text; the getter parses it back.
          _hostname = value.ToString();
        }
      }
      #endregion

      /// <summary>
      /// Port to connect to.
      /// </summary>
      public int Port
      {
        get { return _port; }
        set { _port = value; }
      }

      /// <summary>
      /// Username for login.
      /// </summary>
      public string Username
      {
        get { return _username; }
        set { _username = value; }
      }

      /// <summary>
      /// Password for login.
      /// </summary>
      public string Password
      {
        get { return _password; }
        set { _password = value; }
      }

      /// <summary>
      /// Get string representation.
      /// </summary>
      public override string ToString()
      {
        // Shows the parsed address, so a host name that is not an IP literal prints as 0.0.0.0.
        return IPAddress.ToString();
      }
    }

    #endregion

    private int _handle;
    private Access _access;
    /// <summary>
    /// Order matters: the State setter compares values against Offline, and Offline is also the
    /// initial state.
    /// </summary>
    public enum States
    {
      Offline,
      Disconnected,
      Connecting,
      Connected,
      ForcedOffline = Offline // the program's name for a device that is not started
    }
    private States _state = States.Offline;

    private IdleTask _idleTask = null;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="access">Access method and parmeters.</param>
    public Device(Access access)
    {
      // The manager must be started before any Device is built, since registering needs the
      // resource manager that Start creates. The handle is taken before the device is listed.
      _handle = Manager.RegisterDevice(this);
      _access = access;
      Manager.DeviceCreated(this);
    }

    #region Dispose

    private bool _disposed = false;

    ///<summary>
    /// Dispose managed resources.
    ///</summary>
    public void Dispose()
    {
      Dispose(true);
      // Suppress finalization: dispose has been called.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Do dispose.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!_disposed)
      {
        if (disposing)
        {
          // Free managed resources.
          {
            try
            {
              // Order: the device leaves the manager's list, then Stop (virtual, so overrides run)
              // removes its idle task, then its handle is freed. Each step is caught on its own so
              // a failure never skips the next.
              Manager.DeviceDisposed(this);
            }
            catch (Exception /*exception*/) { }
            try
            {
              Stop();
            }
            catch (Exception /*exception*/) { }
            try
            {
              Manager.UnregisterDevice(this);
            }
            catch (Exception /*exception*/) { }

            _handle = 0;
          }
        }

        _disposed = true;
      }
    }

    ~Device()
    {
      if (!_disposed)
      {
        // Only logs, for the same reason as in the manager finalizer.
        SystemLog.Error(String.Format("Obnenex.~Device: not disposed!"), false);
      }
    }

    #endregion

    /// <summary>
    /// Get device unique handle,
    /// </summary>
    public int Handle { get { return _handle; } }

    /// <summary>
    /// Get access method and parameters.
    /// </summary>
    public Access GetAccess()
    {
      return _access;
    }

    #region Start

    /// <summary>
    /// Start device.
    /// OBS! This method MUST be overridden in derived classes, beginning with a call to this base method.
    /// </summary>
    public virtual bool Start()
    {
      if (!IsStarted())
      {
        // The state leaves Offline before the idle task is handed over, so Start returns true
        // whatever DeviceStarted returns.
        _state = States.Disconnected;

        // A new idle task for each start, because Stop disposes the one in use.
        _idleTask = new IdleTask(this);
        Manager.DeviceStarted(this, _idleTask);
      }
      else
      {
        SystemLog.Error(String.Format("Device( {0} ).Start: already started", this));
      }

      return IsStarted();
    }
    #endregion

    #region Stop

    /// <summary>
    /// Stop device.
    /// OBS! This method MUST be overridden in derived classes, beginning with a call to this base method.
    /// </summary>
    public virtual void Stop()
    {
      // The access object is part of the timer name, so different devices are profiled apart.
      string timerName = String.Format("Obnenex.Device( {0} ).Stop", _access);
      // The profiler timer covers the whole Stop, including calls on a device that is not started.
      Profiler.Manager.StartTimer(ProfilerName_Stop, timerName, Profiler_MinElapsedTimeMilliseconds);

      if (IsStarted())
      {
        // Offline is set first, so IsStarted is false and the State setter does nothing for the
        // rest of Stop.
        _state = States.Offline;

        // The idle task is removed from the timer before it is disposed.
        Manager.DeviceStopped(this, _idleTask);
        Profiler.Manager.MarkTimer(ProfilerName_Stop, timerName, "Manager.DeviceStopped");

        try
        {
          _idleTask.Dispose();
        }
        catch (Exception /*exception*/) { }
        _idleTask = null;
      }
      else
      {
      }

      Profiler.Manager.StopTimer(ProfilerName_Stop, timerName);
    }
    #endregion

    /// <summary>
    /// Restart device.
    /// </summary>
    /// <returns>True if success, otherwise false (state problem, maybe access problem).</returns>
    public bool Restart()
    {
      // A stopped device stays stopped and Restart returns false. Stop and Start are virtual, so
      // derived overrides run in this order.
      if (IsStarted())
      {
        // Stop and restart.
        Stop();
        Start();
      }

      return IsStarted();
    }

    /// <summary>
    /// Check if device has been started.
    /// </summary>
    public bool IsStarted()
    {
      return _state != States.Offline;
    }

    /// <summary>
    /// Get/set device state.
    /// </summary>
    public States State
    {
      get { return _state; }
      protected set
      {
        // The setter can never set Offline and never changes a device that is not started; only
        // Start and Stop move a device in or out of Offline. The comparison relies on Offline
        // being the lowest value.
        if (IsStarted() && value > States.Offline)
        {
          _state = value;
        }
      }
    }

    /// <summary>
    /// Idle task event handler (override in derived class).
    /// </summary>
    public virtual void Idle()
    {
    }
  }
}
