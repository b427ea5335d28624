/*
 * Runs UPnP discovery from two sources behind one process-wide singleton: a WindowsUPnP object
 * whose DeviceAdded callbacks are forwarded to WindowsUPnPDeviceAdded, and the SSDP search of
 * MyUPnP.Manager. Start creates a thread whose start callback launches each source enabled by its
 * static flag, and whose stop callback shuts them down again. Both sources report devices to
 * DeviceDetector with the UPnP detection type. A source that throws on start has its flag cleared,
 * so later starts and stops skip it.
 */
using System;
using Obnenex;
using System.Net;

using NetUtils;

namespace GARTETRO
{
    public class UPnP : IDisposable
    {
        public const string DetectionType = "UPnP";

        public static bool UseWindowsUPnP = true;

        public static bool UseMyUPnP = true;

        private static UPnP TheOne = new UPnP();

        private bool _started;
        private MyThread _thread;
        private WindowsUPnP _windowsUPnP;

        /// <summary>
        /// Adapter from the Upnp base class to the owner: each device the base reports as added
        /// goes to the owner's handler.
        /// </summary>
        public class WindowsUPnP : Upnp
        {
            private UPnP _owner;

            public WindowsUPnP(UPnP owner)
            {
                _owner = owner;
            }

            public override void DeviceAdded(Device device)
            {
                _owner.WindowsUPnPDeviceAdded(device);
            }
        }

        private bool _disposed;

        private UPnP()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    try
                    {
                        Stop();
                    }
                    catch (Exception)
                    {
                    }
                }
                _disposed = true;
            }
        }

        ~UPnP()
        {
            if (!_disposed)
            {
                SystemLog.Error("GARTETRO.~UPnP: not disposed!");
            }
        }

        public static bool Start()
        {
            return TheOne._Start();
        }

        private bool _Start()
        {
            if (!_started)
            {
                _thread = new MyThread(DetectionType, ThreadStarted, ThreadIdle, null, ThreadStopped);
                _thread.Start();
                _started = true;
            }
            else
            {
                SystemLog.Warning($"UPnP.Start: already started");
            }

            return _started;
        }

        public static void Stop()
        {
            TheOne._Stop();
        }

        /// <summary>
        /// _started is cleared before the thread is stopped, so device callbacks arriving during
        /// shutdown are ignored by WindowsUPnPDeviceAdded.
        /// </summary>
        private void _Stop()
        {
            if (_started)
            {
                SystemLog.Debug($"{this}.Stop: Begin");

                _started = false;

                // stop and wait until thread has processed message
                _thread.Stop();

                SystemLog.Debug($"{this}.Stop: End");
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

        /// <summary>
        /// On failure the partly created Windows source is stopped and disposed, each call in its
        /// own try, since the object may be null or only half started.
        /// </summary>
        private void ThreadStarted(MyThread thread)
        {
            if (UseWindowsUPnP)
            {
                try
                {
                    _windowsUPnP = new WindowsUPnP(this);
                    _windowsUPnP.Start();
                }
                catch(Exception ex)
                {
                    SystemLog.Error($"UPnP.StartWindowsUPnP: Exception: {ex.Message}");

                    try
                    {
                        _windowsUPnP.Stop();
                    }
                    catch(Exception)
                    {
                    }
                    try
                    {
                        _windowsUPnP.Dispose();
                    }
                    catch(Exception)
                    {
                    }
                    _windowsUPnP = null;

                    UseWindowsUPnP = false;
                }
            }

            if (UseMyUPnP)
            {
                try
                {
                    MyUPnP.Manager.Start();
                }
                catch (Exception ex)
                {
                    SystemLog.Error($"UPnP.StartMyUPnP: Exception: {ex.Message}");

                    try
                    {
                        MyUPnP.Manager.Stop();
                    }
                    catch (Exception)
                    {
                    }

                    UseMyUPnP = false;
                }
            }
        }
        private void ThreadIdle(MyThread thread)
        {
            // do sleep, otherwise log is flooded with exceptions
            System.Threading.Thread.Sleep(50);
        }

        /// <summary>
        /// Stops the Manager before the Windows source; each source is torn down only if its flag
        /// is still set, which also skips one that failed to start.
        /// </summary>
        private void ThreadStopped(MyThread thread)
        {
            if (UseMyUPnP)
            {
                try
                {
                    MyUPnP.Manager.Stop();
                }
                catch (Exception)
                {
                }
            }

            if (UseWindowsUPnP)
            {
                try
                {
                    _windowsUPnP.Stop();
                }
                catch (Exception)
                {
                }
                try
                {
                    _windowsUPnP.Dispose();
                }
                catch (Exception)
                {
                }
                _windowsUPnP = null;
            }
        }

        

        /// <summary>
        /// Ignores callbacks while stopped, and reports only root devices. The report uses ports 80
        /// and 80, the adapter found for the device address, and the device's friendly name,
        /// manufacturer, model name, description and serial number.
        /// </summary>
        public void WindowsUPnPDeviceAdded(Upnp.Device device)
        {
            if (!IsStarted())
            {
                return;
            }

            if (device == null || !device.IsRootDevice)
            {
                return;
            }

            DeviceDetector.DeviceDetected
                (new DeviceDetector.DetectedDevice(DetectionType, Network.Adapters.FindNetworkByHostAddress(device.IPAddress), device.IPAddress, null, null,
                                                   false, false,
                                                   80, 80,
                                                   null,
                                                   null,
                                                   device.FriendlyName, device.ManufacturerName, device.ModelName, device.Description, device.SerialNumber,
                                                   null,
                                                   null,
                                                   null
                                                   ));
        }

        public override string ToString()
        {
            return string.Format($"UPnP.Manager");
        }
    }
}
