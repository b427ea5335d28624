/*
 * Holds an address range, a subnet mask and a method string, and when run passes them unchanged to
 * the main form's device scan. A false return or an exception marks the task failed, and the base
 * run step is invoked in either case.
 */
using System;

namespace GARTETRO
{
    public class ManualScanTask : AppTask
    {
        private string _startIpAddress;
        private string _endIpAddress;
        private string _subnetMask;
        private string _method;

        public ManualScanTask(string startIpAddress, string endIpAddress,
            string subnetMask, string method)
        {
            _startIpAddress = startIpAddress;
            _endIpAddress = endIpAddress;
            _subnetMask = subnetMask;
            _method = method;
        }

        public override void Run()
        {
            try
            {
                if (!Program.MainForm.ScanForDevices(
                    _startIpAddress, _endIpAddress, _subnetMask, _method))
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
            // All four parameters appear in the failure message that Failed builds from this text.
            return String.Format("ManualScanTask( {0}, {1}, {2}, {3} )",
                _startIpAddress, _endIpAddress, _subnetMask, _method);
        }
    }
}
