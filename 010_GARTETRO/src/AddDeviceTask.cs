/*
 * Holds one device's connection settings and, when run from the task queue, asks the main form to
 * add that device. It keeps the returned handle so callers can read it afterwards. A non-positive
 * handle or any exception is recorded as a failure through the base class, and the base run step
 * is invoked in every case.
 */
using System;

namespace GARTETRO
{
    public class AddDeviceTask : AppTask
    {
        private string _ipAddressString;
        private int _httpPort;
        private string _name;
        private string _username;
        private string _password;
        private bool _forcedOffline;
        private string _driverName;

        public AddDeviceTask(string ipAddressString, int httpPort, string name,
            string username, string password, bool forcedOffline,
            string driverName)
        {
            _ipAddressString = ipAddressString;
            _httpPort = httpPort;
            _name = name;
            _username = username;
            _password = password;
            _forcedOffline = forcedOffline;
            _driverName = driverName;
        }

        /// <summary>
        /// Stays zero until Run assigns it. If AddDevice throws, the assignment never happens, so
        /// it keeps its previous value, which is zero on a first run.
        /// </summary>
        private int _deviceHandle;

        public int DeviceHandle
        {
            get
            {
                return _deviceHandle;
            }
        }

        public override void Run()
        {
            try
            {
                _deviceHandle = Program.MainForm.AddDevice(_ipAddressString,
                    _httpPort, _name, _username, _password, _forcedOffline,
                    _driverName);
                // Only positive handles count as success. For example, a returned 0 or -1 calls
                // Failed with no inner exception, while the handle still stores that value.
                if (_deviceHandle <= 0)
                {
                    Failed();
                }
            }
            catch (Exception e)
            {
                Failed(e);
            }

            base.Run();
        }

        public override string ToString()
        {
            return String.Format("AddDeviceTask( {0} )", _ipAddressString);
        }
    }
}
