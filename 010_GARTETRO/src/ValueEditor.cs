/*
 * Lets a user edit, format and write device parameters through modal dialogs. EditDeviceParameter
 * picks an editor form by the parameter's definition type and reports whether the dialog changed
 * the value. FormatString renders a Value as text with a caller-supplied composite format.
 * WriteParameter runs a WriteParameterTask inside a FormWorker dialog. That task sends the new
 * text to the device and copies the device's reported value back into the Variable, after which
 * Device.Manager is told the device was updated.
 */
using Obnenex;
using System;
using System.Collections.Generic;

namespace GARTETRO
{
    public class ValueEditor
    {
        /// <summary>
        /// Returns true only when the chosen dialog leaves the parameter's value different from its
        /// value before the dialog. Returns false on invalid input or an unsupported definition,
        /// and logs either case.
        /// </summary>
        public static bool EditDeviceParameter(Device device, Variable parameter)
        {
            // The device, the parameter and its Value must all be non-null; any null logs an error
            // and returns false without opening a form.
            if (device == null || parameter == null || parameter.Value == null)
            {
                SystemLog.Error(String.Format("ValueEditor.EditDeviceParameter: invalid parameters"), false);
                return false;
            }

            Variable.Definition definition = parameter.GetDefinition();
            // Dispatch by definition type: Byte, Char, Int and Long share the integer editor,
            // Float and Double share the float editor, and String and StringList share the string
            // editor, while Bool, IPAddress and EnumString each have their own form.
            if (definition is Variable.ByteDefinition)
            {
                return EditDeviceIntParameter(device, parameter, definition);
            }
            else if (definition is Variable.CharDefinition)
            {
                return EditDeviceIntParameter(device, parameter, definition);
            }
            else if (definition is Variable.IntDefinition)
            {
                return EditDeviceIntParameter(device, parameter, definition);
            }
            else if (definition is Variable.LongDefinition)
            {
                return EditDeviceIntParameter(device, parameter, definition);
            }
            else if (definition is Variable.FloatDefinition)
            {
                return EditDeviceFloatParameter(device, parameter, definition);
            }
            else if (definition is Variable.DoubleDefinition)
            {
                return EditDeviceFloatParameter(device, parameter, definition);
            }
            else if (definition is Variable.BoolDefinition)
            {
                return EditDeviceBoolParameter(device, parameter, definition);
            }
            else if (definition is Variable.StringDefinition)
            {
                return EditDeviceStringParameter(device, parameter, definition);
            }
            else if (definition is Variable.IPAddressDefinition)
            {
                return EditDeviceIPAddressParameter(device, parameter, definition);
            }
            else if (definition is Variable.StringListDefinition)
            {
                return EditDeviceStringParameter(device, parameter, definition);
            }
            else if (definition is Variable.EnumStringDefinition)
            {
                return EditDeviceEnumParameter(device, parameter, definition);
            }
            else
            {
                // Reached both for a null definition and for any type not matched above; the
                // message states which of the two it was.
                SystemLog.Error(String.Format("ValueEditor.EditDeviceParameter: parameter {0} has {1}", parameter.GetPath('.'), definition == null ? "no definition" : String.Format("unknown definition {0}", definition)), false);
                return false;
            }
        }

        private static bool EditDeviceIntParameter(Device device, Variable parameter, Variable.Definition definition)
        {
            // The using block disposes the form once the modal dialog has closed and the result
            // has been computed.
            using (FormEditIntParameter form = new FormEditIntParameter(device, parameter))
            {
                // Snapshot taken before ShowDialog; the return compares form.Value with it through
                // the != operator of Value.
                Value oldValue = form.Value.Clone() as Value;
                form.ShowDialog();
                return form.Value != oldValue;
            }
        }

        private static bool EditDeviceFloatParameter(Device device, Variable parameter, Variable.Definition definition)
        {
            // Float and Double parameters both arrive here, following the same
            // snapshot-and-compare pattern as the integer editor.
            using (FormEditFloatParameter form = new FormEditFloatParameter(device, parameter))
            {
                Value oldValue = form.Value.Clone() as Value;
                form.ShowDialog();
                return form.Value != oldValue;
            }
        }

        private static bool EditDeviceBoolParameter(Device device, Variable parameter, Variable.Definition definition)
        {
            using (FormEditBoolParameter form = new FormEditBoolParameter(device, parameter))
            {
                Value oldValue = form.Value.Clone() as Value;
                form.ShowDialog();
                return form.Value != oldValue;
            }
        }

        private static bool EditDeviceStringParameter(Device device, Variable parameter, Variable.Definition definition)
        {
            using (FormEditStringParameter form = new FormEditStringParameter(device, parameter))
            {
                Value oldValue = form.Value.Clone() as Value;
                form.ShowDialog();
                return form.Value != oldValue;
            }
        }

        private static bool EditDeviceIPAddressParameter(Device device, Variable parameter, Variable.Definition definition)
        {
            using (FormEditIPAddressParameter form = new FormEditIPAddressParameter(device, parameter))
            {
                Value oldValue = form.Value.Clone() as Value;
                form.ShowDialog();
                return form.Value != oldValue;
            }
        }

        private static bool EditDeviceEnumParameter(Device device, Variable parameter, Variable.Definition definition)
        {
            // EnumString parameters arrive here; the same snapshot-and-compare pattern decides the
            // result.
            using (FormEditEnumParameter form = new FormEditEnumParameter(device, parameter))
            {
                Value oldValue = form.Value.Clone() as Value;
                form.ShowDialog();
                return form.Value != oldValue;
            }
        }

        /// <summary>
        /// Returns "" for a null value or for any type not listed in the switch, since the default
        /// case falls through to the end.
        /// </summary>
        public static string FormatString(string format, Value value)
        {
            if (value!=null)
            {
                // A format not beginning with "{0" is replaced, so "{0:F2}" is kept, but "Value:
                // {0}" or an empty format becomes "{0}".
                if (String.IsNullOrEmpty(format) || !format.StartsWith("{0"))
                {
                    format = "{0}";
                }
                try
                {
                    switch ((Value.Types)value.Type)
                    {
                        case Obnenex.Value.Types.ByteValueType:
                            return String.Format(format, value.CastToByte().Value);
                        case Obnenex.Value.Types.CharValueType:
                            return String.Format(format, value.CastToChar().Value);
                        case Obnenex.Value.Types.IntValueType:
                            return String.Format(format, value.CastToInt().Value);
                        case Obnenex.Value.Types.LongValueType:
                            return String.Format(format, value.CastToLong().Value);
                        case Obnenex.Value.Types.FloatValueType:
                            // Float values are widened through CastToDouble and go through
                            // ValueString.DoubleToString, the same path as doubles, instead of
                            // String.Format.
                            return ValueString.DoubleToString(value.CastToDouble().Value, format);
                        case Obnenex.Value.Types.DoubleValueType:
                            return ValueString.DoubleToString(value.CastToDouble().Value, format);
                        case Obnenex.Value.Types.BoolValueType:
                            return String.Format(format, value.CastToBool().Value);
                        case Obnenex.Value.Types.StringValueType:
                            return String.Format(format, value.CastToString().Value);
                        case Obnenex.Value.Types.IPValueType:
                            return String.Format(format, value.CastToIPAddress().Value);
                        case Obnenex.Value.Types.DateValueType:
                            return String.Format(format, value.CastToDateTime().Value);
                        case Obnenex.Value.Types.TimeValueType:
                            return String.Format(format, value.CastToTimeSpan().Value);
                        // String lists are formatted through their string cast, the same as plain
                        // strings.
                        case Obnenex.Value.Types.StringListValueType:
                            return String.Format(format, value.CastToString().Value);
                        default:
                            break;
                    }
                }
                catch (Exception)
                {
                    // Any exception from a cast or from formatting triggers one retry with the
                    // value's string form and the same format; an exception thrown by this retry
                    // reaches the caller.
                    return String.Format(format, value.CastToString().Value);
                }
            }
            return "";
        }

        /// <summary>
        /// Task that writes one parameter as text and records failure in the inherited Error;
        /// WriteParameter reads the outcome through IsOK.
        /// </summary>
        private class WriteParameterTask : Obnenex.Task
        {
            public WriteParameterTask(Device device, Variable parameter, string newValue)
            {
                _device = device;
                _parameter = parameter;
                _newValue = newValue;
            }

            /// <summary>
            /// Write the parameter
            /// </summary>
            public override void Run()
            {
                // Check parameter state
                if (_parameter.CanWrite())
                {
                    // Write parameter
                    try
                    {
                        // The dotted path names the parameter in the write request and is later
                        // matched, ignoring case, against the device's reply.
                        string name = _parameter.GetPath('.');
                        List<Variable> parametersToSet = new List<Variable>();
                        // The new value travels as a StringValue holding the raw text, whatever
                        // the parameter's own type is.
                        parametersToSet.Add(new Variable(name, new StringValue(_newValue), null));
                        // For a readable parameter, the reply is searched and the first entry
                        // whose path matches is assigned into the local Variable. The task then
                        // returns without setting Error.
                        if (_parameter.CanRead())
                        {
                            List<Variable> actualParameters = _device.WriteParameters(parametersToSet);
                            // A null reply, or a reply with no matching entry, falls through to
                            // the Failed branch below.
                            if (actualParameters != null)
                            {
                                foreach (Variable v in actualParameters)
                                {
                                    if (v.GetPath('.').ToLower() == name.ToLower())
                                    {
                                        _parameter.Value.Assign(v.Value);
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // No read permission
                            _device.WriteParameters(parametersToSet);
                            // Without read permission, the write is sent and any reply is ignored,
                            // so the local Variable keeps its old value.
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        SystemLog.Error(String.Format("WriteParametersTask( {0} ).Run: Exception: {1}", _device, ex.Message), false);
                        // The exception is stored in the Error, and base.Run is called before
                        // returning, as on the other failure paths.
                        Error = new Error(Error.Codes.Error, null, ex);
                        base.Run();
                        return;
                    }
                    SystemLog.Error(String.Format("WriteParametersTask( {0} ).Run: Failed", _device), false);
                    // Reached only for a readable parameter whose write reply contained no
                    // matching entry.
                    Error = new Error(Error.Codes.Error, null, null);
                }
                else
                {
                    SystemLog.Error(String.Format("WriteParametersTask( {0} ).Run: Refused: can't write", _device), false);
                    // A parameter that cannot be written is reported as LostAccess, and nothing is
                    // sent to the device.
                    Error = new Error(Error.Codes.LostAccess, null, null);
                }
                base.Run();
            }

            Device _device;
            Variable _parameter;
            string _newValue;
        }  // end of class WriteParameterTask

        /// <summary>
        /// Blocks in a modal FormWorker until the task has run, then returns task.IsOK().
        /// </summary>
        public static bool WriteParameter(Device device, Variable parameter, string newValue)
        {
            bool r = false;
            WriteParameterTask task = new WriteParameterTask(device, parameter, newValue);
            FormWorker form = new FormWorker(new TaskWorker(task) { Name = "Write parameter" });
            form.ShowDialog();
            r = task.IsOK();
            // Failures while disposing the form or the task are swallowed, so they cannot change
            // the returned result.
            try
            {
                form.Dispose();
            }
            catch (Exception)
            {
                // do nothing
            }
            form = null;
            try
            {
                task.Dispose();
            }
            catch (Exception)
            {
                // do nothing
            }
            task = null;
            // Device.Manager is notified on success and failure alike, after the worker form and
            // the task have been disposed.
            Device.Manager.DeviceUpdated(device);
            return r;
        }
    }
}
