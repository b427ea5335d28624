/*
 * Holds a System.DateTime in a mutable, cloneable object and converts it to and from text through
 * Obnenex.DateTimeString. Parse lets any failure from DateTimeString propagate, while TryParse
 * catches it and reports false.
 */
using System;
using Obnenex;

namespace Isapi.Types {
    /// <summary>
    /// Mutable wrapper over System.DateTime whose text form comes from Obnenex.DateTimeString.
    /// </summary>
    public class DateTime : ICloneable {
        private System.DateTime _value;

        //--- Public -----------------------------------------------------------

        public DateTime(System.DateTime value) {
            _value = value;
            }

        public DateTime(DateTime dateTime) {
            // System.DateTime is a value type, so the copy is independent of the source.
            _value = dateTime._value;
            }

        public  object Clone() { return new DateTime(this); }

        public System.DateTime Value {
            get { return _value; }
            set { _value = value; }
            }

        public override string ToString() {
            return new Obnenex.DateTimeString(_value).ToString();
            }
       
        public static DateTime Parse(string dateTimeString) {
            return new DateTime(new Obnenex.DateTimeString(dateTimeString).Value);
            }

        public static bool TryParse(string dateTimeString, out DateTime dateTime) {
            try {
                dateTime = Parse(dateTimeString);
                return true;
                }
            catch {
                // On failure the out value is a non-null object holding MinValue, not null.
                dateTime = new DateTime(System.DateTime.MinValue);
                return false;
                }
            }
        }
    }
