/*
 * Uploads one overlay picture file to several devices in parallel. Run creates one DeviceTask per
 * device, runs them as a Tasks collection on a private scheduler with NumberOfThreads threads, and
 * copies the collection's Error. It then disposes every child task and stops the scheduler. The
 * collection is kept in _tasks only while it runs, so Info, Progress and Aborting pass through to
 * it during that time and fall back to fixed values otherwise. Each DeviceTask writes into its own
 * log and appends that log to the shared one when it finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnenex;
//--------------------------------------------------------------------------
namespace GARTETRO
{
    //##########################################################################
    public class UploadPictureTask : Task
    {
        // class constants
        public static int NumberOfThreads = 8;
        /// <summary>
        /// NumberOfThreads is static and writable, so a change affects every later Run in the
        /// process. DefaultNumberOfThreads keeps the starting value of 8.
        /// </summary>
        public const int DefaultNumberOfThreads = 8;

        // members
        private List<Device> _devices;
        private int _videoInput;
        private int _channel;
        private string _filename;
        /// <summary>
        /// This field is non-null only inside Run's inner using block. Info, Progress and Aborting
        /// read it and catch the exception thrown while it is null.
        /// </summary>
        private Tasks _tasks;
        //--------------------------------------------------------------------------
        public UploadPictureTask(List<Device> devices, int videoInput, int channel, string filename) : base()
        {
            // The device list is kept by reference and read only when Run starts.
            _devices = devices; _videoInput = videoInput; _channel = channel; _filename = filename;
            Name = "Upload picture";
            Description = "Uploading overlay picture to the given devices";
        }
        //--------------------------------------------------------------------------
        public override void Run()
        {
            ProgressEnabled = true;
            CancelEnabled = true;

            using (Task.Scheduler localTaskScheduler = new Task.Scheduler(NumberOfThreads))
            {
                if (localTaskScheduler.Start() == true)
                {
                    Log.Info(Log, String.Format("{0} started", Name));
                    Log.WriteLine(Log, "");

                    List<Task> tasks = new List<Task>();
                    // Every device task gets the same video input, channel and file name, and the
                    // task's own Log as the log its output is appended to.
                    foreach (var device in _devices) tasks.Add(new DeviceTask(device, _videoInput, _channel, _filename, Log));

                    using (_tasks = new Tasks(tasks, localTaskScheduler))
                    {
                        // The overall Error is whatever the Tasks collection reports once Run
                        // returns.
                        _tasks.Log = Log; _tasks.Run(); Error = _tasks.Error;
                    }
                    // Clearing the field makes Info return "Complete." and Progress return 100
                    // from now on.
                    _tasks = null;

                    foreach (Task task in tasks)
                    {
                        try
                        {
                            // An exception from disposing one task is ignored so the remaining
                            // tasks are still disposed.
                            task.Dispose();
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // Stopped only after every device task has finished and been disposed.
                    localTaskScheduler.Stop();

                    Log.Info(Log, String.Format("{0} ended", Name));
                }
                else
                {
                    Log.Error(Log, String.Format("Failed to start local task scheduler"));
                    // On this branch no device is processed, and the task ends with an UNKNOWN
                    // error.
                    Error = new Error(Error.Codes.UNKNOWN);
                }
            }
            // base.Run is reached on both branches, whether or not the scheduler started.
            base.Run();
        }
        //--------------------------------------------------------------------------
        public override String Info
        {
            // Before or after Run, _tasks is null and the caught exception makes this report
            // "Complete.".
            get { try { return _tasks.Info; } catch (Exception) { return "Complete."; } }
            set { base.Info = value; }
        }
        //--------------------------------------------------------------------------
        public override int Progress
        {
            // While no collection exists, the exception path reports 100, the same value as a
            // finished run.
            get { try { return _tasks.Progress; } catch (Exception) { return 100; } }
            set { base.Progress = value; }
        }
        //--------------------------------------------------------------------------
        public override bool Aborting()
        {
            // The base class decides whether an abort applies; if it returns false, nothing is
            // forwarded or logged.
            if (base.Aborting() == false) return false;
            // Forwards the abort to the running children when a collection exists. Any exception
            // is ignored, so the abort is still logged and the Aborted error is still set.
            try { _tasks.Aborting(); }
            catch (Exception) { }

            Log.WriteLine(Log, "");
            Log.Info(Log, String.Format("{0} aborted", Name));
            Error = new Error(Error.Codes.Aborted);
            return true;
        }
        //##########################################################################
        private class DeviceTask : Task
        {
            // members
            private Device _device;
            private int _videoInput;
            private int _channel;
            private string _filename;
            //--------------------------------------------------------------------------
            public DeviceTask(Device device, int videoInput, int channel, string filename, Log ownerLog) : base()
            {
                _device = device; _videoInput = videoInput; _channel = channel; _filename = filename;
                // Log is set to the owner's log, which is the destination for the per-device log
                // in Run.
                Log = ownerLog;
            }
            //--------------------------------------------------------------------------
            public override void Run()
            {
                // Messages go into a private log first, and Log.Append at the end passes them to
                // the shared log in a single call.
                using (Log localLog = new Log())
                {
                    Log.Info(localLog, String.Format("{0} upload picture {1}", _device.GetNameAndIPAddress(), _filename), false);
                    new BackupDeviceIdentification(_device);
                    // A false result is reported as UnsupportedCommand, whatever caused the upload
                    // to fail.
                    if (_device.UploadPicture(_videoInput, _channel, _filename, localLog))
                    {
                        Log.Info(localLog, String.Format("{0} picture {1} uploaded", _device.GetNameAndIPAddress(), _filename), false);
                        Log.WriteLine(localLog, String.Format("{0} upload picture operation completed successfully.",
                            _device.GetNameAndIPAddress()), false);
                    }
                    else
                    {
                        Log.Error(localLog, String.Format("{0} upload picture operation failed.",
                            _device.GetNameAndIPAddress()), false);
                        Error = new Error(Error.Codes.UnsupportedCommand);
                    }
                    Log.WriteLine(localLog, "");
                    // Appends this device's whole output to the owner's log in one call, after the
                    // success or failure lines.
                    Log.Append(Log, localLog);
                }
                base.Run();
            }
            //--------------------------------------------------------------------------
            public override String Name
            {
                // The name is built from the device each time it is read, so it follows the
                // device's current name and address.
                get { return String.Format("Upload overlay picture to {0}", _device.GetNameAndIPAddress()); }
                set { base.Info = value; }
            }
            //--------------------------------------------------------------------------
            public override String Info
            {
                // Shows only the device's name and address as the task's detail text.
                get { return _device.GetNameAndIPAddress(); }
                set { base.Info = value; }
            }
            //--------------------------------------------------------------------------
        }
        //##########################################################################
    }
    //##########################################################################
}
//--------------------------------------------------------------------------
