/*
 * Pastes name/value parameter pairs, read from the clipboard when the task is built, onto a list
 * of devices, with one nested DeviceTask per device. Run starts a scheduler of NumberOfThreads
 * workers, runs all device tasks as one group, copies the group's Error, then disposes each task
 * and stops the scheduler. While the group runs, Info, Progress and Aborting forward to it through
 * _tasks, and fall back to fixed values when it is null. Each DeviceTask reads the device's
 * parameter list, writes the pasted values the device has and may write, then checks each returned
 * value against the pasted string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GARTETRO
{
    public class PasteParametersTask : Obnenex.Task
    {
        public const int DefaultNumberOfThreads = 8;
        /// <summary>
        /// Read only when Run creates its scheduler, so changing it affects later runs and not one
        /// already started.
        /// </summary>
        public static int NumberOfThreads = DefaultNumberOfThreads;
        private class DeviceTask : Obnenex.Task
        {
            private Device _device;
            /// <summary>
            /// Every DeviceTask gets the same list reference; it is null when the clipboard held no
            /// parameters data, and each device then fails at the first check.
            /// </summary>
            private List<KeyValuePair<string, string>> _parameters;

            public DeviceTask(Device device, List<KeyValuePair<string, string>> parameters, Obnenex.Log ownerLog)
            {
                _device = device;
                _parameters = parameters;
                Log = ownerLog;
            }
            /// <summary>
            /// Messages go to a private log that is appended to the owner's log in one call, so
            /// each device's lines end up as one block.
            /// </summary>
            public override void Run()
            {
                using (var log = new Obnenex.Log())
                {
                    Obnenex.Log.Info(log, "Paste parameters to " + _device.GetNameAndIPAddress());
                    if (PasteParameters(log))
                    {
                        Obnenex.Log.Info(log, _device.GetNameAndIPAddress() + " paste parameters completed successfully");
                    }
                    else
                    {
                        Obnenex.Log.Error(log, _device.GetNameAndIPAddress() + " paste parameters operation failed.");
                        Error = new Obnenex.Error(Obnenex.Error.Codes.GeneralError);
                    }
                    Obnenex.Log.WriteLine(log);
                    Obnenex.Log.Append(Log, log);
                }
                base.Run();
            }
            private bool PasteParameters(Obnenex.Log log)
            {
                if (_parameters == null)
                {
                    Obnenex.Log.Error(log, $"No parameters in clipboard found.");
                    return false;
                }
                List<Obnenex.Variable> deviceParameters = null;
                try
                {
                    // Any exception here is swallowed and then handled like a null result, failing
                    // the device.
                    deviceParameters = _device.GetParameters(new List<string>() { "*" }, false, true);
                }
                catch
                {
                }
                if (deviceParameters == null)
                {
                    Obnenex.Log.Error(log, $"Unable to get the device parameters list.");
                    return false;
                }
                var variables = new List<Obnenex.Variable>();
                foreach (var parameter in _parameters)
                {
                    // A pasted name the device does not list is dropped here and reported as
                    // ignored in the second pass.
                    var deviceParameter = deviceParameters.Find(x => x.HasNameNC(parameter.Key));
                    if (deviceParameter is not null)
                    {
                        // A parameter is kept when it has no definition or its definition allows
                        // writing, and its value is sent as a string under the pasted name.
                        if (!deviceParameter.HasDefinition() || deviceParameter.CanWrite())
                        {
                            variables.Add(new Obnenex.Variable(parameter.Key, new Obnenex.StringValue(parameter.Value)));
                        }
                    }
                }
                // Having nothing to write counts as success, so a device with no matching names
                // does not set Error.
                if (variables.Count == 0)
                {
                    Obnenex.Log.Info(log, $"No writable parameters found to write to the device.");
                    return true;
                }
                // All values go out in one write call; a null or empty reply fails the whole
                // device without per-parameter lines.
                var resultVariables = _device.WriteParameters(variables);
                if (resultVariables is null || resultVariables.Count == 0)
                {
                    Obnenex.Log.Error(log, $"Write: no results received");
                    return false;
                }
                bool ok = true;
                // This pass walks the pasted list rather than the written one, so every pasted
                // pair gets one log line. The checks run in order: skipped, no result, null value,
                // no string, mismatch, match. Only the three middle failures clear ok; a mismatch
                // just warns, so pasting "10" and reading back "10.0" still lets the device
                // succeed.
                foreach (var parameter in _parameters)
                {
                    var name = parameter.Key;
                    var newValue = parameter.Value;
                    var oldVar = (Obnenex.Variable)null;
                    try
                    {
                        // With duplicate names Find returns the first match.
                        oldVar = variables.Find(x => x.HasNameNC(name));
                    }
                    catch
                    {
                    }
                    if (oldVar == null)
                    {
                        Obnenex.Log.Info(log, $"Write( {name}, {newValue} ): ignored: parameter is not available or writeable");
                        continue;
                    }
                    var resultVar = (Obnenex.Variable)null;
                    try
                    {
                        resultVar = resultVariables.Find(x => x.HasNameNC(name));
                    }
                    catch
                    {
                    }
                    if (resultVar == null)
                    {
                        Obnenex.Log.Error(log, $"Write( {name}, {newValue} ): no result received");
                        ok = false;
                        continue;
                    }
                    var value = resultVar.Value;
                    if (value == null)
                    {
                        Obnenex.Log.Error(log, $"Write( {name}, {newValue} ): no value was returned");
                        ok = false;
                        continue;
                    }
                    var stringValue = (string)null;
                    try
                    {
                        stringValue = value.CastToString().ToString();
                    }
                    catch
                    {
                    }
                    if (stringValue == null)
                    {
                        Obnenex.Log.Error(log, $"Write( {name}, {newValue} ): no string value was returned");
                        ok = false;
                        continue;
                    }
                    // Ordinal, case-sensitive comparison of the returned text with the pasted
                    // text.
                    if (stringValue != newValue)
                    {
                        Obnenex.Log.Warning(log, $"Write( {name}, {newValue} ): result is {stringValue}");
                        continue;
                    }
                    Obnenex.Log.Info(log, $"Write( {name}, {newValue} ): result is {stringValue}");
                }
                return ok;
            }
            public override string Name
            {
                get => $"Paste parameters {_device.GetNameAndIPAddress()}";
                set => base.Info = value;
            }
            public override string Info
            {
                get => $"{_device.GetNameAndIPAddress()}";
                set => base.Info = value;
            }
        }
        private List<Device> _devices;
        private List<KeyValuePair<string, string>> _parameters;
        /// <summary>
        /// Non-null only inside the using block in Run; the members below rely on catching the null
        /// dereference to return their fallback values.
        /// </summary>
        private Obnenex.Tasks _tasks = null;
        public PasteParametersTask(List<Device> devices)
        {
            _devices = devices;
            _parameters = null;
            // The clipboard is read once here, so later clipboard changes do not alter what this
            // task pastes.
            var data = Clipboard.GetData() as Clipboard.ParametersData;
            if (data is not null)
            {
                _parameters = data.Parameters;
            }
            Name = "Paste parameters";
            Description = "Paste clipboard parameters to the devices";
        }
        public override void Run()
        {
            ProgressEnabled = true;
            CancelEnabled = true;
            using (var scheduler = new Obnenex.Task.Scheduler(PasteParametersTask.NumberOfThreads))
            {
                if (scheduler.Start())
                {
                    // Log to task log.
                    Obnenex.Log.Info(Log, $"{Name} started");
                    Obnenex.Log.WriteLine(Log);
                    List<Obnenex.Task> tasks = new List<Obnenex.Task>();
                    foreach (var device in _devices)
                    {
                        tasks.Add(new DeviceTask(device, _parameters, Log));
                    }
                    // Assigning the field here is what lets Info, Progress and Aborting reach the
                    // running group.
                    using (_tasks = new Obnenex.Tasks(tasks, scheduler))
                    {
                        _tasks.Log = Log;
                        _tasks.Run();
                        // The group's error replaces any earlier value; per-device errors reach
                        // the caller only through it.
                        Error = _tasks.Error;
                    }
                    _tasks = null;
                    // Each device task is disposed separately with exceptions ignored, so one
                    // failing disposal does not skip the rest.
                    foreach (var task in tasks)
                    {
                        try
                        {
                            task.Dispose();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    scheduler.Stop();
                    // Log to task log.
                    Obnenex.Log.Info(Log, $"{Name} ended");
                }
                else
                {
                    // When the scheduler does not start, no device task is created and no device
                    // is touched.
                    Obnenex.Log.Error(Log, $"Failed to start local task scheduler");
                    Error = new Obnenex.Error(Obnenex.Error.Codes.UNKNOWN);
                }
            }
            base.Run();
        }
        public override string Info
        {
            get
            {
                try
                {
                    // Before Run and after the group finishes, _tasks is null and this returns
                    // "Complete.".
                    return _tasks.Info;
                }
                catch (Exception)
                {
                    return "Complete.";
                }
            }
            set => base.Info = value;
        }
        public override int Progress
        {
            get
            {
                try
                {
                    // Same fallback as Info: 100 whenever no group is running.
                    return _tasks.Progress;
                }
                catch (Exception)
                {
                    return 100;
                }
            }
            set => base.Progress = value;
        }
        /// <summary>
        /// The abort is forwarded, logged and recorded as Aborted only when the base accepts it; a
        /// forwarding exception, such as when no group is running, is ignored and the abort still
        /// succeeds.
        /// </summary>
        public override bool Aborting()
        {
            if (!base.Aborting())
            {
                return false;
            }
            try
            {
                _tasks.Aborting();
            }
            catch (Exception)
            {
            }
            Obnenex.Log.WriteLine(Log);
            Obnenex.Log.Info(Log, $"{Name} aborted");
            Error = new Obnenex.Error(Obnenex.Error.Codes.Aborted);
            return true;
        }
    }
}
