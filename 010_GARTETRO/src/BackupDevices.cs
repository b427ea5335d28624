/*
 * Records which device a backup folder belongs to, and backs up several devices in parallel.
 * BackupDeviceIdentification holds a device's identity and a success flag. It writes them as an
 * XML file into a folder and reads them back. Its nested Folder class scans either one backup
 * folder or a base folder of per-device subfolders, keeps only identifications marked successful,
 * and finds them by MAC address. BackupDevicesTask creates a timestamped run folder and runs one
 * DeviceTask per device on a scheduler with NumberOfThreads threads. Each DeviceTask writes the
 * identification file before the device backup and again after it, so the stored Success flag ends
 * up holding the backup's result.
 */
using System;
using System.Net;
using System.Collections.Generic;
using Obnenex;

namespace GARTETRO {

    /// <summary>
    /// Identity snapshot of one device plus whether its backup succeeded, stored as Filename inside
    /// the device's backup folder. String getters never return null: an unset value reads as the
    /// empty string, so callers can compare and serialize without null checks.
    /// </summary>
    public class BackupDeviceIdentification
    {
        // Constant strings
        private const string Tag                = "BackupDeviceIdentification";
        /// <summary>
        /// Element names of the XML layout: a root named by Tag holds one Device element, and that
        /// element's children use these names. ReadFromFolder looks children up by the same
        /// constants, so renaming one stops files already on disk from being read back.
        /// </summary>
        private const string TagDevice          = "Device";
        private const string TagName            = "Name";
        private const string TagIPAddress       = "IPAddress";
        private const string TagMacAddress      = "MacAddress";
        private const string TagSerialNumber    = "SerialNumber";
        private const string TagModelName       = "ModelName";
        private const string TagFirmwareModel   = "FirmwareModel";
        private const string TagFirmwareVersion = "FirmwareVersion";
        private const string TagSuccess         = "Success";
        //
        public const string Filename     = "BackupDeviceIdentification.xml";
        //
        // Private variables
        private string    _name;            // Device name
        private IPAddress _ipAddress;       // Device IP address
        private string    _macAddress;      // Device MAC address
        private string    _serialNumber;    // Device serial number
        private string    _modelName;       // Device model name
        private string    _firmwareModel;   // Device firmware model
        private string    _firmwareVersion; // Device firmware version
        private bool      _success;         // True if backup succeeded
        /// <summary>
        /// Set only after WriteToFolder or ReadFromFolder reaches its end without failing;
        /// GetFolder reports the empty string until then.
        /// </summary>
        private string    _folder;          // Backup device folder
        //
        #region Constructors

        public BackupDeviceIdentification(Device device = null)
        {
            if (device != null)
            {
                Name            = device.Name;
                IPAddress       = device.IPAddress;
                MacAddress      = device.MacAddress;
                SerialNumber    = device.SerialNumber;
                ModelName       = device.ModelName;
                FirmwareVersion = device.FirmwareVersion;
                FirmwareModel   = device.FirmwareModel;
                // A new identification starts as not successful; DeviceTask sets it to true only
                // after the device backup itself returns true.
                Success         = false;
            }
        }

        #endregion Constructors
        //
        #region Public attributes

        public string Name
        {
            get { return _name == null         ? "" : _name;         }
            set { _name = value; }
        }

        public IPAddress IPAddress
        {
            get { return _ipAddress == null    ? new IPAddress(new byte[] { 0, 0, 0, 0 }) : _ipAddress; }
            set { _ipAddress = value; }
        }

        public string MacAddress
        {
            get { return _macAddress == null   ? "" : _macAddress;   }
            set { _macAddress = value; }
        }

        public bool HasMacAddress()
        {
            return !String.IsNullOrEmpty(MacAddress);
        }

        public bool HasMacAddress(string macAddress)
        {
            // Both sides are lower-cased and trimmed before comparing, so " AA:BB " matches
            // "aa:bb". An empty argument or an empty stored address never matches, so two
            // identifications without MAC addresses are never paired.
            return !String.IsNullOrEmpty(macAddress) && HasMacAddress() && MacAddress.ToLower().Trim() == macAddress.ToLower().Trim();
        }

        public string SerialNumber
        {
            get { return _serialNumber == null ? "" : _serialNumber; }
            set { _serialNumber = value; }
        }

        public string ModelName
        {
            get { return _modelName == null    ? "" : _modelName;    }
            set { _modelName = value; }
        }

        public string FirmwareModel
        {
            get { return _firmwareModel == null    ? "" : _firmwareModel;    }
            set { _firmwareModel = value; }
        }

        public string FirmwareVersion
        {
            get { return _firmwareVersion == null    ? "" : _firmwareVersion;    }
            set { _firmwareVersion = value; }
        }

        public bool Success
        {
            get { return _success; }
            set { _success = value; }
        }

        public string GetFolder()
        {
            return _folder == null ? "" : _folder;
        }

        #endregion Public attributes
        //
        #region Public methods

        public bool WriteToFolder(string folder, Log log = null)
        {
            // An empty folder is refused before any XML is built; the message goes both to the
            // system log and to the optional caller log.
            if (String.IsNullOrEmpty(folder))
            {
                string msg = string.Format("BackupDeviceIdentification.WriteToFolder: No folder specified");
                SystemLog.Error(msg);
                Log.Error(log, msg);
                return false;
            }

            using (MyXml xml = new MyXml(Tag))
            {
                // Every value is stored as text. The address goes through IPAddress.ToString and
                // the flag through Boolean.ToString ("True" or "False"), which Boolean.Parse in
                // ReadFromFolder accepts back.
                MyXmlNode device        = new MyXmlNode(TagDevice         );
                device.AddChild(new MyXmlNode(TagName           , Name            ));
                device.AddChild(new MyXmlNode(TagIPAddress      , IPAddress.ToString() ));
                device.AddChild(new MyXmlNode(TagMacAddress     , MacAddress      ));
                device.AddChild(new MyXmlNode(TagSerialNumber   , SerialNumber    ));
                device.AddChild(new MyXmlNode(TagModelName      , ModelName       ));
                device.AddChild(new MyXmlNode(TagFirmwareVersion, FirmwareVersion ));
                device.AddChild(new MyXmlNode(TagFirmwareModel  , FirmwareModel   ));
                device.AddChild(new MyXmlNode(TagSuccess        , Success.ToString()  ));
                if (log != null)
                {
                    // The Device element is handed to the caller's log before it is attached to
                    // the root, so anything EncodeXml adds to it is written into the same file as
                    // the identity fields.
                    log.EncodeXml(device);
                }
                xml.Root.AddChild(device);
                // The file name is fixed per folder. DeviceTask writes twice to this same path,
                // the second time with the final Success value.
                string filename = System.IO.Path.Combine(folder, Filename);
                if (!xml.WriteFile(filename))
                {
                    string msg = string.Format("BackupDeviceIdentification.WriteToFolder: Failed to write file {0}", filename);
                    SystemLog.Error(msg);
                    Log.Error(log, msg);
                    return false;
                }
            }
            // The folder is remembered only after the file was written; a failed write leaves
            // GetFolder unchanged.
            _folder = folder;
            return true;
        }

        public bool ReadFromFolder(string folder, Log log = null)
        {
            // All fields are cleared first, so a failed or partial read never leaves values from
            // an earlier read behind. A missing child element leaves its property at the empty
            // default.
            _name            = null;
            _ipAddress       = null;
            _macAddress      = null;
            _serialNumber    = null;
            _modelName       = null;
            _firmwareVersion = null;
            _firmwareModel   = null;
            _success         = false;
            // Unlike WriteToFolder, read failures are reported only to the caller log, not to
            // SystemLog; with a null log they are not recorded at all.
            if (String.IsNullOrEmpty(folder))
            {
                string msg = string.Format("BackupDeviceIdentification.ReadFromFolder: No folder specified");
                Log.Error(log, msg);
                return false;
            }

            // Open xml file
            using (MyXml xml = new MyXml())
            {
                string filename = System.IO.Path.Combine(folder, Filename);
                if (!xml.ReadFile(filename))
                {
                    string msg = string.Format("BackupDeviceIdentification.ReadFromFolder: Failed to read file {0}", filename);
                    Log.Error(log, msg);
                    return false;
                }

                // Verify that root tag is correct
                if (xml.Root.Name != Tag)
                {
                    string msg = string.Format("BackupDeviceIdentification.ReadFromFolder: File {0} is invalid", filename);
                    Log.Error(log, msg);
                    return false;
                }

                // Verify that device tag is correct
                MyXmlNode device = xml.Root.GetChild(TagDevice);
                // A file with the right root but no Device child is rejected with the same message
                // as a wrong root.
                if (device == null)
                {
                    string msg = string.Format("BackupDeviceIdentification.ReadFromFolder: File {0} is invalid", filename);
                    Log.Error(log, msg);
                    return false;
                }

                {
                    MyXmlNode child = device.GetChild(TagName);
                    if (child != null)
                    {
                        Name = child.Value;
                    }
                }

                {
                    MyXmlNode child = device.GetChild(TagIPAddress);
                    if (child != null)
                    {
                        try
                        {
                            IPAddress = IPAddress.Parse(child.Value);
                        }
                        catch (Exception) { }
                    }
                }

                {
                    MyXmlNode child = device.GetChild(TagMacAddress);
                    if (child != null)
                    {
                        MacAddress = child.Value;
                    }
                }

                {
                    MyXmlNode child = device.GetChild(TagSerialNumber);
                    if (child != null)
                    {
                        SerialNumber = child.Value;
                    }
                }

                {
                    MyXmlNode child = device.GetChild(TagModelName);
                    if (child != null)
                    {
                        ModelName = child.Value;
                    }
                }

                {
                    MyXmlNode child = device.GetChild(TagFirmwareModel);
                    if (child != null)
                    {
                        FirmwareModel = child.Value;
                    }
                }

                {
                    MyXmlNode child = device.GetChild(TagFirmwareVersion);
                    if (child != null)
                    {
                        FirmwareVersion = child.Value;
                    }
                }

                {
                    MyXmlNode child = device.GetChild(TagSuccess);
                    if (child != null)
                    {
                        try
                        {
                            // Boolean.Parse accepts "True" or "False" in any letter case. Any
                            // other text is ignored and leaves Success false, so a damaged flag
                            // makes the backup count as unsuccessful.
                            Success = Boolean.Parse(child.Value);
                        }
                        catch (Exception) { }
                    }
                }
            }
            // Reaching this point only requires the root and Device elements; missing or
            // unparsable child values do not fail the read.
            _folder = folder;
            return true;
        }

        #endregion Public methods

        /// <summary>
        /// Loads the successful identifications found at a path. The path can be one device's
        /// backup folder or a base folder that contains such folders. The scan runs once, from the
        /// constructor, and Items is not refreshed afterwards.
        /// </summary>
        public class Folder
        {
            // Private variables
            private bool _isBaseFolder; // True if base folder given
            private List<BackupDeviceIdentification> _items = new List<BackupDeviceIdentification>();

            /// <summary>
            /// The constructor never throws for a bad path: Read swallows file-system exceptions,
            /// and the result is simply an empty Items list.
            /// </summary>
            public Folder(string folder)
            {
                Read(folder);
            }

            public bool IsBaseFolder()
            {
                return _isBaseFolder;
            }

            public List<BackupDeviceIdentification> Items
            {
                get { return _items; }
            }

            public bool HasItems()
            {
                return _items.Count > 0;
            }

            private void Read(string folder)
            {
                // State is reset first. An exception from the file system ends the scan silently
                // and keeps whatever items were added before it.
                _isBaseFolder = false;
                _items.Clear();

                try
                {
                    // Check if folder exists
                    if (!System.IO.Directory.Exists(folder))
                    {
                        // A folder that does not exist leaves no items, and IsBaseFolder stays
                        // false.
                        return;
                    }

                    // Check if BackupDeviceIdentification.xml file exists
                    string filename = System.IO.Path.Combine(folder, Filename);
                    // An identification file directly in the folder marks it as a single backup;
                    // its subfolders are then not scanned, and IsBaseFolder stays false.
                    if (System.IO.File.Exists(filename))
                    {
                        ReadBdi(folder);
                        return;
                    }

                    // Give the option to specify base folder instead of subfolder
                    _isBaseFolder = true;
                    // Only the immediate subfolders are checked, one identification file each. For
                    // example, a base folder with subfolders A (Success True), B (Success False)
                    // and C (no file) yields one item, from A.
                    foreach (string subfolder in System.IO.Directory.GetDirectories(folder))
                    {
                        ReadBdi(subfolder);
                    }
                }
                catch (Exception) { }
            }

            private void ReadBdi(string folder)
            {
                // Identifications whose file cannot be read, and those with Success false, are
                // dropped, so Items holds only readable identifications whose Success is true.
                BackupDeviceIdentification item = (new BackupDeviceIdentification());
                if (!item.ReadFromFolder(folder))
                {
                    return;
                }

                if (!item.Success)
                {
                    return;
                }

                _items.Add(item);
            }

            public BackupDeviceIdentification FindByMacAddress(string macAddress)
            {
                if (String.IsNullOrEmpty(macAddress))
                {
                    return null;
                }

                // Returns the first match in scan order; a later item with the same MAC address is
                // never returned.
                foreach (BackupDeviceIdentification item in _items)
                {
                    if (item.HasMacAddress(macAddress))
                    {
                        return item;
                    }
                }
                return null;
            }
        }
    }

    /// <summary>
    /// Top-level backup task. It runs one DeviceTask per device on its own scheduler, and while
    /// they run it reports the child tasks' progress and info as its own. Afterwards it takes their
    /// combined error.
    /// </summary>
    public class BackupDevicesTask : Task {
        
        // Constants
        public const int DefaultNumberOfThreads = 8;
        /// <summary>
        /// Static and shared by every BackupDevicesTask. It is read when Run creates the scheduler,
        /// so a change affects only runs started afterwards.
        /// </summary>
        public static int NumberOfThreads = DefaultNumberOfThreads;
        
        // Variables
        private List<Device> _devices;
        private string       _folder;
        private Tasks        _tasks;

        public BackupDevicesTask(List<Device> devices, string folder)
        {
            // Setup the parameters
            _devices       = devices;
            // This is the parent folder; Run creates a new timestamped subfolder under it for each
            // run.
            _folder        = folder;

            // Setup the base task
            Name           = "Backup";
            Description    = "Backing up the configuration of the given devices";
        }

        public override void Run()
        {
            // Initialize
            ProgressEnabled = true;
            CancelEnabled   = true;

            // The timestamp goes down to the second, for example "2020-01-31 142530 GARTETRO Backup".
            // Two runs within the same second share a folder.
            string folder = System.IO.Path.Combine(_folder, String.Format("{0} GARTETRO Backup", DateTime.Now.ToString("yyyy-MM-dd HHmmss")));
            try
            {
                // A failure here is ignored. Each DeviceTask creates its own subfolder with
                // CreateDirectory, which also creates missing parent folders.
                System.IO.Directory.CreateDirectory(folder);
            }
            catch (Exception) { }

            // The using block disposes the scheduler whether or not Start succeeds.
            using (var scheduler = new Task.Scheduler(NumberOfThreads))
            {
                if (scheduler.Start())
                {
                    Log.Info(Log, String.Format("{0} started", Name));
                    Log.WriteLine(Log, "");

                    // Create child tasks
                    var childTasks = new List<Task>();
                    foreach (var device in _devices)
                    {
                        // Every child gets this task's Log as its owner log and the same run
                        // folder; each device's own subfolder name comes from Device.GetFilename.
                        childTasks.Add(new DeviceTask(device, folder, Log));
                    }

                    // Run the child tasks
                    using (_tasks = new Tasks(childTasks, scheduler))
                    {
                        // _tasks is non-null only while the children run; Info, Progress and
                        // Aborting reach the children through it. Error takes the combined result
                        // from Tasks.
                        _tasks.Log   = Log;
                        _tasks.Run();
                        Error        = _tasks.Error;
                    }
                    // Resetting to null makes the Info and Progress getters fall into their catch
                    // branches and report completion.
                    _tasks = null;

                    // Dispose child tasks
                    foreach (var childTask in childTasks)
                    {
                        // Each child is disposed in its own try, so one throwing Dispose does not
                        // keep the rest from being disposed.
                        try
                        {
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
                    // Without a scheduler no child task is created, and the run ends with an
                    // UNKNOWN error.
                    Error = new Error(Error.Codes.UNKNOWN);
                }
            }

            // The base Run is called on both the success and the failure path.
            base.Run();
        }

        public override String Info
        {
            get
            {
                try
                {
                    // Reading through a null _tasks throws, and the catch turns that into
                    // "Complete."; this covers both before and after the children run.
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
                    // Same pattern as Info: a null _tasks gives 100 both before the children start
                    // and after they finish.
                    return _tasks.Progress;
                }
                catch (Exception)
                {
                    return 100;
                }
            }
            set { base.Progress = value; } // Make readonly
        }

        /// <summary>
        /// Children are asked to abort only when the base reports an abort request. A null _tasks
        /// at that moment is swallowed, and the error is still set to ABORTED.
        /// </summary>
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

            /// <summary>
            /// Backs up one device into its own subfolder of the run folder. Log is the owner's
            /// shared log, which receives this task's output in one block at the end.
            /// </summary>
            public DeviceTask(Device device, string folder, Log ownerLog)
            {
                // Setup the parameters
                _device          = device;
                _folder          = folder;

                // Setup the base task
                Log              = ownerLog;
            }

            public override void Run()
            {
                // Need an absolute directory name
                string folder = System.IO.Path.Combine(_folder, _device.GetFilename());
                // A failure to create the subfolder is ignored here; the identification write
                // below is the first step whose failure is reported.
                try
                {
                    System.IO.Directory.CreateDirectory(folder);
                }
                catch (Exception) { }

                // Log activity
                using (var deviceLog = new Log())
                {
                    // Messages collect in a private deviceLog and are appended to the shared Log
                    // in one Append call, rather than line by line from each parallel device.
                    Log.Info(deviceLog, String.Format("Backup {0} to folder {1}", _device.GetNameAndIPAddress(), _folder));

                    // The identification is written first with Success false and rewritten after
                    // the backup with the real result. If BackupToFolder throws in between, the
                    // file keeps saying unsuccessful, and Folder skips it.
                    BackupDeviceIdentification bdi = new BackupDeviceIdentification(_device);
                    if (bdi.WriteToFolder(folder, deviceLog))
                    {
                        // The device backup runs only if the first identification write succeeded;
                        // if it did not, the device is not backed up and the task error is
                        // UNKNOWN.
                        bdi.Success = _device.BackupToFolder(folder, deviceLog);
                        if (bdi.Success)
                        {
                            Log.Info(deviceLog, String.Format("Backup {0} written to folder {1}", _device.GetNameAndIPAddress(), _folder));
                            Log.WriteLine(deviceLog, String.Format("{0} backup completed successfully.", _device.GetNameAndIPAddress()));
                        }
                        else
                        {
                            Log.Error(deviceLog, String.Format("{0} backup operation failed.", _device.GetNameAndIPAddress()));
                            Error = new Error(Error.Codes.UNKNOWN);
                        }
                        // The result of the second write is not checked; the task error depends
                        // only on the backup result.
                        bdi.WriteToFolder(folder, deviceLog);
                    }
                    else
                    {
                        Log.Error(deviceLog, String.Format("{0} backup operation failed.", _device.GetNameAndIPAddress()));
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
                    // follow any change to its name or address.
                    return String.Format("Backup {0}", _device.GetNameAndIPAddress());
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
