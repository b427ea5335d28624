/*
 * Extends a unit event's log line with each attribute of its XML element, in the order the
 * dictionary enumerates them.
 */
using System.Collections.Generic;

namespace GARTETRO
{
    public partial class FormEvents
    {
        private class UnknownUnitEvent : UnitEvent
        {
            public UnknownUnitEvent(string id, string timestamp, string eventName, Dictionary<string, string> attributes)
                : base(id, timestamp, eventName)
            {
                _attributes = attributes;
            }

            /// <summary>
            /// With base text "Id=7 Timestamp= EventName=Door" and the attribute state=open, this
            /// gives "Id=7 Timestamp= EventName=Door state=open". Values are written without
            /// quotes, and a null dictionary adds nothing.
            /// </summary>
            public override string ToString()
            {
                var sb = new System.Text.StringBuilder();
                sb.Append(base.ToString());
                if (null != _attributes)
                {
                    foreach (var attribute in _attributes)
                    {
                        sb.AppendFormat(" {0}={1}", attribute.Key, attribute.Value);
                    }
                }

                return sb.ToString();
            }

            private Dictionary<string, string> _attributes;
        }
    }
}
