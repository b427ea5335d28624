/*
 * Holds planned network changes for devices and applies them in parallel.
 * ChangeNetworkSettingsDetails pairs a device with its current and new settings and an optional
 * list-view row. ChangeNetworkSettingsTask runs one DeviceTask per details object on its own
 * scheduler. Each DeviceTask saves the device's identity and login details before the change. On
 * success it removes the device from the main form's document and adds a replacement Device, built
 * from the saved values and the new addressing.
 */
using System;
using System.Net;
using System.Collections.Generic;
using Obnenex;

namespace GARTETRO
{
    // Class to hold details on a device in order to change network settings for this device
    public class ChangeNetworkSettingsDetails
    {
        // Auto properties
        public Device                Device                { get; }
        /// <summary>
        /// Computed once in the constructor; later changes to the device do not update it.
        /// </summary>
        public string                Label                 { get; }
        public Device.NetworkSettings CurrentNetworkSettings { get; }
        /// <summary>
        /// Null means no change is planned; IsModified and GetNewNetworkSettingsString treat it
        /// that way, but DeviceTask.Run requires it to be set.
        /// </summary>
        public Device.NetworkSettings NewNetworkSettings     { get; set; }
        /// <summary>
        /// Optional link to the UI row for this device; it starts null and is set by whoever builds
        /// the list.
        /// </summary>
        public System.Windows.Forms.ListViewItem ListViewItem { get; set; }

        // Constructor
        public ChangeNetworkSettingsDetails(Device device, Device.NetworkSettings currentNetworkSettings, Device.NetworkSettings newNetworkSettings = null)
        {
            this.Device          = device;
            Label                = GetDeviceLabel(device);
            CurrentNetworkSettings = currentNetworkSettings;
            NewNetworkSettings   = newNetworkSettings;
            ListViewItem         = null;
        }

        // Get device label from given device
        // Label = macaddress / model name / device name
        static private string GetDeviceLabel(Device device)
        {
            // Example: MAC 00:11:22:33:44:55, model M, name N gives "00:11:22:33:44:55 / M / N";
            // without a MAC address only the name is shown. Any exception, including one from a
            // null device, yields an empty label.
            try
            {
                if (device.HasMacAddress())
                {
                    return string.Format("{0} / {1} / {2}", device.MacAddress, device.ModelName, device.Name);
                }
                else
                {
                    return string.Format("{0}", device.Name);
                }
            }
            catch
            {
                return "";
            }
        }

        // Get current network setting
        public string GetCurrentNetworkSettingsString()
        {
            // Requires CurrentNetworkSettings to be set; a null value throws
            // NullReferenceException here.
            return CurrentNetworkSettings.ToString();
        }

        // Get new network setting
        public string GetNewNetworkSettingsString()
        {
            if (NewNetworkSettings != null)
            {
                return NewNetworkSettings.ToString();
            }
            return "";
        }

        public bool IsModified()
        {
            try
            {
                if (NewNetworkSettings != null)
                {
                    // Counts as modified only when new settings exist and differ from the current
                    // ones by NetworkSettings.Equals. Any exception, such as from a null current
                    // value, counts as not modified.
                    return !CurrentNetworkSettings.Equals(NewNetworkSettings);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Applies each details object's new settings through its own DeviceTask on a scheduler of
    /// NumberOfThreads threads. It uses the same start, run, collect-error and dispose sequence as
    /// BackupDevicesTask.
    /// </summary>
    public class ChangeNetworkSettingsTask: Task
    {
        // Constants
        public const int DefaultNumberOfThreads = 8;
        /// <summary>
        /// Static and shared by every ChangeNetworkSettingsTask; it is read only when Run creates
        /// the scheduler.
        /// </summary>
        public static int NumberOfThreads = DefaultNumberOfThreads;

        // Private members
        private List<ChangeNetworkSettingsDetails> _detailsList; // A list of device detail objects
        private Tasks _tasks; // A tasks object that runs other small tasks

        /// <summary>
        /// Each details object needs NewNetworkSettings set, because DeviceTask.Run reads its Dhcp
        /// flag without a null check.
        /// </summary>
        public ChangeNetworkSettingsTask(List<ChangeNetworkSettingsDetails> detailsList)
        {
            // Setup the parameters
            _detailsList = detailsList;

            // Setup the base task
            Name = "Change network settings";
            Description = "This will change the network settings for the selected devices to the given new network settings.";
        }

        public override void Run()
        {
            // Initialize
            ProgressEnabled = true;
            CancelEnabled = true;

            using (var scheduler = new Task.Scheduler(NumberOfThreads))
            {
                if (scheduler.Start())
                {
                    Log.Info(Log, String.Format("{0} started", Name));
                    Log.WriteLine(Log, "");

                    // Create child tasks
                    // This list gets ownership of the childTasks inside
                    var childTasks = new List<Task>();
                    foreach (var details in _detailsList)
                    {
                        // Children share this task's Log as their owner log and append their
                        // per-device output to it.
                        childTasks.Add(new DeviceTask(details, Log));
                    }

                    // Run the child tasks
                    using (_tasks = new Tasks(childTasks, scheduler))
                    {
                        _tasks.Log = Log;
                        _tasks.Run();
                        // _tasks is non-null only inside this block; the Info, Progress and
                        // Aborting overrides depend on that.
                        Error = _tasks.Error;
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
                    // Without a scheduler no device is changed, and the run ends with an UNKNOWN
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
                    // Outside the running window _tasks is null, so the catch reports "Complete.";
                    // Progress below reports 100 the same way.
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
                // Children are asked to abort only after the base confirms an abort request; a
                // null _tasks is swallowed and the error is still set to ABORTED.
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
        private class DeviceTask : Task
        {
            // Variables
            private ChangeNetworkSettingsDetails _details;

            /// <summary>
            /// Changes one device's network settings and then swaps that device in the main form's
            /// document for a replacement; output goes to the owner's shared Log in one block.
            /// </summary>
            public DeviceTask(ChangeNetworkSettingsDetails details, Log ownerLog)
            {
                // Setup the parameters
                _details = details;

                // Setup the base task
                Log = ownerLog;
            }

            public override void Run()
            {
                // Log activity
                using (var deviceLog = new Log())
                {

                    // Save receiver information
                    Device device = _details.Device;
                    // Identity and login details are saved before the change, because the device
                    // is removed from the document afterwards and its replacement is built from
                    // these values. With no Info, the strings stay null and the port is -1.
                    IPAddress oldIpAddress = device.IPAddress;
                    Device.Info oldInfo = device.GetInfo();
                    string oldDeviceName                       = oldInfo != null ? oldInfo.Name : null;
                    int oldPort                                = oldInfo != null ? oldInfo.Port : -1;
                    string oldUsername                         = oldInfo != null ? oldInfo.Username : null;
                    string oldPassword                         = oldInfo != null ? oldInfo.Password : null;
                    string oldModelName                        = oldInfo != null ? oldInfo.ModelName : null;
                    string oldProductType                      = oldInfo != null ? oldInfo.ProductType : null;
                    string oldSerialNumber                     = oldInfo != null ? oldInfo.SerialNumber : null;
                    string oldMacAddress                       = oldInfo != null ? oldInfo.MacAddress : null;
                    string oldFirmwareVersion                  = oldInfo != null ? oldInfo.FirmwareVersion : null;

                    bool newDhcp                = _details.NewNetworkSettings.Dhcp;
                    IPAddress newIpAddress      = newDhcp ? oldIpAddress : _details.NewNetworkSettings.IPAddress;
                    IPAddress newSubnetMask     = newDhcp ? null : _details.NewNetworkSettings.SubnetMask;
                    IPAddress newDefaultGateway = newDhcp ? null : _details.NewNetworkSettings.DefaultGateway;

                    DeviceDetector.DetectedDevice detectedDevice = null;
                    if (device.HasDetectedDevice())
                    {
                        // The detected record is cloned, and the clone gets the new addressing
                        // together with the identity and credentials saved above.
                        detectedDevice                 = device.DetectedDevice.Clone() as DeviceDetector.DetectedDevice;
                        detectedDevice.Dhcp            = newDhcp;
                        detectedDevice.IPAddress       = newIpAddress;
                        detectedDevice.SubnetMask      = newSubnetMask;
                        detectedDevice.DefaultGateway  = newDefaultGateway;
                        detectedDevice.Name            = oldDeviceName;
                        detectedDevice.Port            = oldPort;
                        detectedDevice.Username        = oldUsername;
                        detectedDevice.Password        = oldPassword;
                        detectedDevice.ModelName       = oldModelName;
                        detectedDevice.ProductType     = oldProductType;
                        detectedDevice.SerialNumber    = oldSerialNumber;
                        detectedDevice.MacAddress      = oldMacAddress;
                        detectedDevice.FirmwareVersion = oldFirmwareVersion;
                    }

                    // The DHCP choice is passed into the replacement Device constructor on both
                    // paths below.
                    var doDhcpReset = newDhcp;
                    // Only a successful change replaces the device. On failure the original stays
                    // in the document and the task error is UNKNOWN.
                    if (device.ChangeNetworkSettings(_details.NewNetworkSettings))
                    {
                        Log.WriteLine(deviceLog, String.Format("{0} network settings successfully changed to {1}.", device.GetNameAndIPAddress(), _details.GetNewNetworkSettingsString()));

                        // Remove device from document
                        Program.MainForm.Document.RemoveDevice(device, true);

                        // The replacement is built from the edited detected record when one
                        // exists; otherwise the saved fields are passed one by one, with the new
                        // address as text.
                        Device newDevice = null;
                        if (detectedDevice != null)
                        {
                            newDevice = new Device(detectedDevice, doDhcpReset);
                        }
                        else
                        {
                            newDevice = new Device(
                            oldDeviceName,
                            newIpAddress.ToString(),
                            oldPort,
                            oldUsername,
                            oldPassword,
                            doDhcpReset,
                            oldModelName,
                            oldProductType,
                            oldSerialNumber,
                            oldMacAddress,
                            newSubnetMask,
                            newDefaultGateway,
                            oldFirmwareVersion,
                            null,
                            null, // Driver
                            null);
                        }
                        // The replacement is added only after the old device was removed.
                        Program.MainForm.Document.AddDevice(newDevice, true);
                    }
                    else
                    {
                        Log.Error(deviceLog, String.Format("{0} failed to change network settings.", device.GetNameAndIPAddress()));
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
                    // Name and Info are built from the device of the details object each time they
                    // are read; the device object itself is the one captured at construction.
                    return String.Format("Change network settings {0}", _details.Device.GetNameAndIPAddress());
                }
                set { Info = value; } // Make readonly
            }

            public override String Info
            {
                get
                {
                    return _details.Device.GetNameAndIPAddress();
                }
                set { base.Info = value; } // Make readonly
            }
        }
    }
}
