/*
 * Base class for work items that are queued and later run one after another by a single shared
 * Handler. The Handler drains its queue until Dequeue returns null and logs any exception a task
 * lets escape, so the remaining tasks still run. Subclasses call Failed or InvalidDeviceHandle to
 * set the inherited Error and log it, with their own ToString text in the message.
 */
using System;

namespace GARTETRO
{
    public class AppTask : Obnenex.Task
    {
        public const int Default_WaitForReadyTimeoutMilliseconds = 5000;
        /// <summary>
        /// Static and writable, so it can be changed at runtime; it starts at the 5000 ms default
        /// above.
        /// </summary>
        public static int WaitForReadyTimeoutMilliseconds =
            Default_WaitForReadyTimeoutMilliseconds;

        public class Handler
        {
            private Obnenex.ThreadSafeQueue<AppTask> _requestQueue =
                new Obnenex.ThreadSafeQueue<AppTask>();

            private Handler()
            {
            }

            /// <summary>
            /// The single instance behind the static AddRequest and HandleRequests entry points;
            /// the private constructor allows no other.
            /// </summary>
            private static Handler TheOne = new Handler();

            public static void AddRequest(AppTask appTask)
            {
                TheOne._AddRequest(appTask);
            }

            private void _AddRequest(AppTask appTask)
            {
                _requestQueue.Enqueue(appTask);
            }

            public static void HandleRequests()
            {
                TheOne._HandleRequests();
            }

            private void _HandleRequests()
            {
                AppTask appTask;

                // Runs tasks in dequeue order, stopping when Dequeue returns null.
                while ((appTask = _requestQueue.Dequeue()) != null)
                {
                    try
                    {
                        appTask.Run();
                    }
                    catch (Exception e)
                    {
                        // Catching here keeps one faulty task from stopping the loop. The
                        // exception is only logged and is not stored in that task's Error.
                        Obnenex.SystemLog.Error(String.Format(
                            "AppTask.Handler.HandleRequests: App {0}: Exception: {1}",
                            appTask, e.Message), false);
                    }
                }
            }
        }

        protected void Failed(Exception innerException = null)
        {
            // The message uses the subclass ToString, so an open that fails yields text such as
            // "OpenDocumentTask( a.txt ) failed".
            Error = new Obnenex.Error(Obnenex.Error.Codes.Failed,
                String.Format("{0} failed", this), innerException);
            Obnenex.SystemLog.Error(Error.ToString(), false);
        }

        protected void InvalidDeviceHandle()
        {
            Error = new Obnenex.Error(Obnenex.Error.Codes.InvalidDeviceHandle,
                String.Format("{0} refused: Invalid device handle", this), null);
            Obnenex.SystemLog.Error(Error.ToString(), false);
        }

        /// <summary>
        /// Falls back to the bare handle, for example "Device 7", when no Device object is
        /// supplied.
        /// </summary>
        public static string DeviceString(int deviceHandle, Device device = null)
        {
            if (device == null) {
                return String.Format("Device {0}", deviceHandle);
            } else {
                return device.GetNameAndIPAddress();
            }
        }

        public override string ToString()
        {
            return String.Format("AppTask");
        }
    }
}
