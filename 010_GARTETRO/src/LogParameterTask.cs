/*
 * Reads one named parameter from a device each time Run is called, keeps the latest value, and
 * wraps it in a ParameterLogEntry once a value exists. Tasks are ordered by the base LogTask
 * comparison, then by the text of the device's info, then by parameter name ignoring case. The
 * static Equals looks at parameter names alone.
 */
using System;
using Obnenex;

namespace GARTETRO
{
    public class LogParameterTask : LogTask
    {
        private Device _device;
        private string _paramName;
        /// <summary>
        /// Stays null before the first Run; each Run overwrites it with what the device returns.
        /// </summary>
        private Value _value;

        public LogParameterTask(Device device, string paramName)
        {
            _device = device;
            _paramName = paramName;
            _value = null;
        }

        public Device Device
        {
            get { return _device; }
        }

        private string ParamName
        {
            get { return _paramName; }
        }

        public Value Value
        {
            get { return _value; }
        }

        public bool HasValue()
        {
            return _value != null;
        }

        public override void Run()
        {
            // The read happens before base.Run, so the stored value is already updated when the
            // base run executes.
            _value = _device.GetParameter(_paramName, true);

            base.Run();
        }

        /// <summary>
        /// Null until a Run has read a value.
        /// </summary>
        public override LogEntry GetLogEntry()
        {
            if (!HasValue())
            {
                return null;
            }
            return new ParameterLogEntry(this, _device, _paramName, _value.CastToString().Value);
        }
        
        /// <summary>
        /// Two tasks match only when both are LogParameterTasks with non-null names equal ignoring
        /// case, such as "Temp" and "TEMP"; their devices are not compared.
        /// </summary>
        public static bool Equals(LogTask logTask1, LogTask logTask2)
        {
            LogParameterTask task1 = logTask1 as LogParameterTask;
            LogParameterTask task2 = logTask2 as LogParameterTask;
            if (task1 == null || task2 == null)
            {
                return false;
            }

            string paramName1 = task1.ParamName;
            string paramName2 = task2.ParamName;
            if (paramName1 == null || paramName2 == null)
            {
                return false;
            }
            else
            {
                return paramName1.ToLower() == paramName2.ToLower();
            }
        }

        public override string ToString()
        {
            return String.Format("{0} . {1}", _device.GetNameAndIPAddress(), _paramName);
        }

        public override int CompareTo(object obj)
        {
            int res = base.CompareTo(obj);
            if (res != 0)
            {
                return res;
            }

            // Reached only when obj is a LogTask, because the base comparison returns 1 otherwise;
            // a LogTask that is not a LogParameterTask sorts before this task.
            LogParameterTask task = obj as LogParameterTask;
            if (task == null)
            {
                return 1;
            }
            string text1 = _device.GetInfo().ToString();
            string text2 = task.Device.GetInfo().ToString();
            res = text1.CompareTo(text2);
            if (res != 0)
            {
                return res;
            }

            // With the same device info, names differing only in case, such as "Temp" and "temp",
            // compare as 0.
            string paramName1 = ParamName.ToLower();
            string paramName2 = task.ParamName.ToLower();
            res = paramName1.CompareTo(paramName2);
            if (res != 0)
            {
                return res;
            }

            return 0;
        }

    }

}
