/*
 * Holds one event decoded from a child of a UnitEvents root: the root's Id and Timestamp plus the
 * child element's name, formatted as one log line. DecodeXmlNode always builds an
 * UnknownUnitEvent, which adds the child's attributes to that line.
 */
namespace GARTETRO
{
    public partial class FormEvents
    {
        private class UnitEvent
        {
            public UnitEvent(string id, string timestamp, string eventName)
            {
                _id = id;
                _timestamp = timestamp;
                _eventName = eventName;
            }

            public string Id
            {
                get
                {
                    // Null becomes "", so callers get a string; EventName, by contrast, is
                    // returned as stored.
                    return (string.IsNullOrEmpty(_id) ? "" : _id);
                }
            }

            public string Timestamp
            {
                get 
                {
                    return (string.IsNullOrEmpty(_timestamp) ? "" : _timestamp);
                }
            }

            private string EventName
            {
                get
                {
                    return _eventName;
                }
            }

            public static UnitEvent DecodeXmlNode(string id, string timestamp, Obnenex.MyXmlNode node)
            {
                return new UnknownUnitEvent(id, timestamp, node.Name, node.Attributes);
            }

            public override string ToString()
            {
                // With Id "7", a null timestamp and the name "Door", this gives "Id=7 Timestamp=
                // EventName=Door".
                return string.Format("Id={0} Timestamp={1} EventName={2}", Id, Timestamp, EventName);
            }

            private string _id;
            private string _timestamp;
            private string _eventName;
        }
    }
}
