/*
 * Holds the device, parameter name and value string captured by a log task, and exposes a name
 * built from the creating task's text and the value as its data.
 */
using System;

namespace GARTETRO
{
    public class ParameterLogEntry : LogEntry
    {
        private Device _device;
        private string _paramName;
        private string _value;

        public ParameterLogEntry(LogTask creator, Device device, string paramName, string value)
            : base(creator)
        {
            _device = device;
            _paramName = paramName;
            _value = value;
        }

        public Device Device
        {
            get { return _device; }
        }

        public string ParamName
        {
            get { return _paramName; }
        }

        public string Value
        {
            get { return _value; }
        }

        public override string GetName()
        {
            string name = null;
            if ((_device != null) && !String.IsNullOrEmpty(_paramName))
            {
                // For a LogParameterTask creator this text is the device's name-and-address text,
                // " . ", then the parameter name. Without a device or with an empty parameter
                // name, GetName returns null.
                name = TextToName(Creator.ToString());
            }

            return name;
        }

        public override string GetData()
        {
            string data = null;
            // An empty value string is reported as null data, the same as a missing one.
            if (!String.IsNullOrEmpty(_value))
            {
                data = _value;
            }

            return data;
        }
    }
}
