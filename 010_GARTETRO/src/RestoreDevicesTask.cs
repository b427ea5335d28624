/*
 * Restores devices from backup folders in parallel. RestoreDevicesTask takes pairs of a target
 * device and a backup folder, plus flags for keeping network settings and SSL certificates, and
 * runs one DeviceTask per pair on its own scheduler. Each DeviceTask first reads the folder's
 * BackupDeviceIdentification and restores only when the read succeeds and the backup is marked
 * successful. After restoring, it compares the backed-up IP address with the device's. Unless
 * network settings were kept, it sets the device object to the backed-up address.
 */
using System;
using System.Net;
using System.Collections.Generic;
using Obnenex;

namespace GARTETRO {

    public class RestoreDevicesTask : Task {
        
        // Constants
        public const int DefaultNumberOfThreads = 8;
        /// <summary>
        /// Static and shared by every RestoreDevicesTask; it is read only when Run creates the
        /// scheduler.
        /// </summary>
        public static int NumberOfThreads = DefaultNumberOfThreads;
        
        // Variables
        private List<KeyValuePair<Device, string>> _items;    // Matching device, backup folder
        private bool                               _keepNetworkSettings;    // True if current network settings should be kept
        private bool                               _keepSslCertificates;    // True if current ssl certificates should be kept
        private Tasks                              _tasks;

        /// <summary>
        /// Pairs are not checked for duplicates: each pair becomes its own child task, even if a
        /// device or folder appears twice.
        /// </summary>
        public RestoreDevicesTask(List<KeyValuePair<Device, string>> items, bool keepNetworkSettings, bool keepSslCertificates)
        {
            // Setup the parameters
            _items               = items;
            _keepNetworkSettings = keepNetworkSettings;
            _keepSslCertificates = keepSslCertificates;

            // Setup the base task
            Name                 = "Restore";
            Description          = "Restoring the configuration of the given devices";
        }

        public override void Run()
        {
            // Initialize
            ProgressEnabled = true;
            CancelEnabled   = true;

            using (var scheduler = new Task.Scheduler(NumberOfThreads))
            {
                if (scheduler.Start())
                {
                    Log.Info(Log, String.Format("{0} started", Name));
                    Log.WriteLine(Log, "");

                    // Create child tasks
                    var childTasks = new List<Task>();
                    foreach (var item in _items)
                    {
                        // Both keep flags apply to every device alike.
                        childTasks.Add(new DeviceTask(item.Key, item.Value, _keepNetworkSettings, _keepSslCertificates, Log));
                    }

                    // Run the child tasks
                    using (_tasks = new Tasks(childTasks, scheduler))
                    {
                        _tasks.Log   = Log;
                        _tasks.Run();
                        // _tasks is non-null only inside this block, and the Info, Progress and
                        // Aborting overrides depend on that; Error takes the combined child
                        // result.
                        Error        = _tasks.Error;
                    }
                    _tasks = null;

                    // Dispose child tasks
                    foreach (var childTask in childTasks)
                    {
                        try
                        {
                            // Each child is disposed in its own try, so one failing Dispose does
                            // not stop the rest.
                            childTask.Dispose();
                        }
                        catch (Exception) { }
                    }

                    scheduler.Stop();
                    Log.Info(Log, String.Format("{0} ended", Name));
                }
                else
                {
                    Log.Error(Log, String.Format("Failed to start local task scheduler"));
                    // Without a scheduler no device is restored, and the run ends with an UNKNOWN
                    // error.
                    Error = new Error(Error.Codes.UNKNOWN);
                }
            }

            base.Run();
        }

        public override String Info
        {
            get
            {
                try
                {
                    // A null _tasks, before or after the children run, lands in the catch; Info
                    // then reports "Complete." and Progress reports 100.
                    return _tasks.Info;
                }
                catch (Exception)
                {
                    return "Complete.";
                }
            }
            set { base.Info = value; } // Make readonly
        }

        public override int Progress
        {
            get
            {
                try
                {
                    return _tasks.Progress;
                }
                catch (Exception)
                {
                    return 100;
                }
            }
            set { base.Progress = value; } // Make readonly
        }

        public override bool Aborting()
        {
            // Check abort request
            if (!base.Aborting())
            {
                return false;
            }

            // Request child tasks to abort
            try
            {
                // Children are asked to abort only after the base confirms an abort request; the
                // error is then ABORTED whether or not _tasks was set.
                _tasks.Aborting();
            }
            catch (Exception) { }

            // Update UI
            Log.WriteLine(Log, "");
            Log.Info(Log, String.Format("{0} aborted", Name));

            // Return error result
            Error = new Error(Error.Codes.ABORTED);
            return true;
        }

        // Private classes
        private class DeviceTask : Task {
            
            // Variables
            private Device _device;
            private string _folder;
            private bool   _keepNetworkSettings;
            private bool   _keepSslCertificates;

            /// <summary>
            /// Restores one device from one backup folder; output collects in a private log and is
            /// appended to the owner's Log at the end.
            /// </summary>
            public DeviceTask(Device device, string folder, bool keepNetworkSettings, bool keepSslCertificates, Log ownerLog)
            {
                // Setup the parameters
                _device               = device;
                _folder               = folder;
                _keepNetworkSettings  = keepNetworkSettings;
                _keepSslCertificates  = keepSslCertificates;

                // Setup the base task
                Log                   = ownerLog;
            }

            public override void Run()
            {
                // Log activity
                using (var deviceLog = new Log())
                {
                    Log.Info(deviceLog, String.Format("{0} restore from folder {1}", _device.GetNameAndIPAddress(), _folder));

                    // Read backup device identification
                    BackupDeviceIdentification backupDeviceIdentification = (new BackupDeviceIdentification());
                    // A folder whose identification file cannot be read, or whose Success is
                    // false, is refused before the device is touched. ReadFromFolder gets no log
                    // here, so only the refusal message below is recorded.
                    if (backupDeviceIdentification.ReadFromFolder(_folder) && backupDeviceIdentification.Success)
                    {
                        // The keep flags are passed straight to the device's restore; the task
                        // error is UNKNOWN if it returns false.
                        if (_device.RestoreFromFolder(_folder, _keepNetworkSettings, _keepSslCertificates, deviceLog))
                        {
                            Log.Info(deviceLog, String.Format("{0} restored from folder {1}", _device.GetNameAndIPAddress(), _folder));

                            // Verify that device got restored to same IP address
                            if (0!= IPUtils.CompareIPAddresses(backupDeviceIdentification.IPAddress, _device.IPAddress))
                            {
                                if (_keepNetworkSettings)
                                {
                                    Log.Info(deviceLog, String.Format("{0} IP address was kept unchanged", _device.GetNameAndIPAddress()));
                                }
                                else
                                {
                                    Log.Info(deviceLog, String.Format("{0} changed IP address to {1}", _device.GetNameAndIPAddress(), backupDeviceIdentification.IPAddress));
                                    _device.IPAddress = backupDeviceIdentification.IPAddress;
                                }
                            }

                            Log.WriteLine(deviceLog, String.Format("{0} restore completed successfully.", _device.GetNameAndIPAddress()));
                        }
                        else
                        {
                            Log.Error(deviceLog, String.Format("{0} restore operation failed.", _device.GetNameAndIPAddress(), _folder));
                            Error = new Error(Error.Codes.UNKNOWN);
                        }
                    }
                    else
                    {
                        Log.Error(deviceLog, String.Format("{0} restore operation failed: Folder {1} does not contain a valid device backup.", _device.GetNameAndIPAddress(), _folder));
                        Error = new Error(Error.Codes.UNKNOWN);
                    }

                    Log.WriteLine(deviceLog, "");
                    Log.Append(Log, deviceLog);
                }

                base.Run();
            }

            public override String Name
            {
                get
                {
                    // Name and Info are built from the device each time they are read, so they
                    // show the address after any change made by Run.
                    return String.Format("Restore {0}", _device.GetNameAndIPAddress());
                }
                set { Info = value; } // Make readonly
            }

            public override String Info
            {
                get
                {
                    return _device.GetNameAndIPAddress();
                }
                set { base.Info = value; } // Make readonly
            }
        }
    }
}
