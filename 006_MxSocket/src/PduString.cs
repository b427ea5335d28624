/*
 * Converts a Pdu to and from a one-line text form, type name followed by the Mid, ReqId, Ns and
 * ModAddr numbers and the frames text inside parentheses. Encode builds that text, handing the
 * frames part to FramesString. Decode reads the same layout field by field from a start index and
 * reports where it stopped, so a caller can decode several items from one string. Every decode
 * failure gives null rather than an exception.
 */
using System;
using System.Text;

namespace MxSocket
{
    public class PduString : ICloneable
    {
    #region === (constructor) =============================================================

        public PduString()
        {
            this._pdu = null;
        }

        /// <summary>
        /// Copies deeply: the other Pdu is cloned, so changing the copy's Pdu leaves the original
        /// alone. A null argument, or one without a Pdu, gives an empty PduString.
        /// </summary>
        public PduString(PduString pduString)
        {
            this._pdu = (pduString != null && pduString._pdu != null) ? (pduString._pdu.Clone() as Pdu) : null;
        }

        /// <summary>
        /// Keeps the given reference without copying, so later changes to that Pdu show in Encode.
        /// </summary>
        public PduString(Pdu pdu)
        {
            this._pdu = pdu;
        }

    #endregion


    #region === ICloneable ================================================================

        /// <summary>
        /// Goes through the copy constructor, so the clone owns its own cloned Pdu.
        /// </summary>
        public virtual object Clone()
        {
            return new PduString(this);
        }

    #endregion


    #region === (properties) ==============================================================

        public Pdu Pdu { 
            get { return this._pdu; } 
        }

    #endregion


    #region === (data) ====================================================================

        private Pdu _pdu; // may be null

    #endregion


    #region === functions =================================================================

        public bool HasPdu()
        {
            return (this.Pdu != null);
        }

    #endregion


    #region === encode / decode ===========================================================

        /// <summary>
        /// Gives null when there is no Pdu. For a Pdu of some type T with Mid 1, ReqId 2, Ns 3 and
        /// ModAddr 4 the text is "T(1,2,3,4," then the frames text, then ")".
        /// </summary>
        public string Encode()
        {
            if (this.Pdu == null)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(this.EncodeTypeToString());
            sb.Append("(");
            sb.Append(this.Pdu.Mid.ToString());
            sb.Append(",");
            sb.Append(this.Pdu.ReqId.ToString());
            sb.Append(",");
            sb.Append(this.Pdu.Ns.ToString());
            sb.Append(",");
            sb.Append(this.Pdu.ModAddr.ToString());

            sb.Append(",");
            sb.Append((new FramesString(this.Pdu.Frames)).Encode());

            sb.Append(")");

            return sb.ToString();
        }

        /// <returns>null on error</returns>
        public static PduString Decode(string encoded)
        {
            int endIndex;
            return PduString.Decode(encoded, 0, out endIndex);
        }

        /// <param name="endIndex">is end index of decoded string</param>
        /// <returns>null on error</returns>
        public static PduString Decode(string encoded, int startIndex, out int endIndex)
        {
            // Stays 0 on every failure, so only a non-null result has a meaningful endIndex.
            endIndex = 0;

            if (string.IsNullOrEmpty(encoded) || (startIndex < 0))
            {
                return null;
            }

            int endOfWorkingPart = encoded.Length;

            int cursor = startIndex;
            if (cursor >= endOfWorkingPart)
            {
                return null;
            }

            int separator = encoded.IndexOf('(', cursor);
            // Also rejects an empty type name: a '(' right at cursor gives separator == cursor,
            // and a missing '(' gives -1.
            if (separator <= cursor)
            {
                return null;
            }

            Pdu.Types type = PduString.DecodeTypeFromString(encoded.Substring(cursor, separator - cursor));
            if (type == Pdu.Types.None)
            {
                return null;
            }

            cursor = separator + 1;
            if (cursor >= endOfWorkingPart)
            {
                return null;
            }

            separator = encoded.IndexOf(',', cursor);
            if (separator <= cursor)
            {
                return null;
            }

            int mid = 0;
            // The same pattern repeats for each number: an empty field or a missing ',' ends the
            // decode, and text that int.TryParse rejects does too.
            if (!int.TryParse(encoded.Substring(cursor, separator - cursor), out mid))
            {
                return null;
            }

            cursor = separator + 1;
            if (cursor >= endOfWorkingPart)
            {
                return null;
            }

            separator = encoded.IndexOf(',', cursor);
            if (separator <= cursor)
            {
                return null;
            }

            int reqId = 0;
            if (!int.TryParse(encoded.Substring(cursor, separator - cursor), out reqId))
            {
                return null;
            }

            cursor = separator + 1;
            if (cursor >= endOfWorkingPart)
            {
                return null;
            }

            separator = encoded.IndexOf(',', cursor);
            if (separator <= cursor)
            {
                return null;
            }

            int ns = 0;
            if (!int.TryParse(encoded.Substring(cursor, separator - cursor), out ns))
            {
                return null;
            }

            cursor = separator + 1;
            if (cursor >= endOfWorkingPart)
            {
                return null;
            }

            separator = encoded.IndexOf(',', cursor);
            if (separator <= cursor)
            {
                return null;
            }

            int modAddr = 0;
            if (!int.TryParse(encoded.Substring(cursor, separator - cursor), out modAddr))
            {
                return null;
            }

            cursor = separator + 1;
            if (cursor >= endOfWorkingPart)
            {
                return null;
            }

            // FramesString.Decode writes the index just past the frames text into separator, and
            // the ')' search below starts there.
            FramesString decodedFramesString = FramesString.Decode(encoded, cursor, out separator);
            if ((decodedFramesString == null) || (decodedFramesString.Frames == null))
            {
                return null;
            }

            Frames frames = decodedFramesString.Frames;

            cursor = separator;
            if (cursor >= endOfWorkingPart)
            {
                return null;
            }

            // The ')' follows the frames text directly, so it may stand right at cursor.
            separator = encoded.IndexOf(')', cursor);
            if (separator < cursor)
            {
                return null;
            }

            cursor = separator + 1;
            // Points just past the ')', where a caller may go on decoding the next item.
            endIndex = cursor;

            Pdu pdu = new Pdu(type, mid, reqId, ns, modAddr, frames);
            PduString result = new PduString(pdu);
            return result;
        }

        /// <summary>
        /// Needs a Pdu; Encode only calls it after its null check.
        /// </summary>
        public string EncodeTypeToString()
        {
            return this.Pdu.Type.ToString();
        }

        /// <summary>
        /// Finds a type by an exact, case-sensitive match with the enum name in Pdu.TypesTable, so
        /// it mirrors EncodeTypeToString. Empty or unknown text gives Pdu.Types.None, which Decode
        /// treats as failure.
        /// </summary>
        public static Pdu.Types DecodeTypeFromString(string typeString)
        {
            if (string.IsNullOrEmpty(typeString))
            {
                return Pdu.Types.None;
            }

            foreach (Pdu.Types type in Pdu.TypesTable)
            {
                if (type.ToString() == typeString)
                {
                    return type;
                }
            }
            return Pdu.Types.None;
        }

        #endregion


        #region === util ======================================================================

        public override string ToString()
        {
            return this.Encode();
        }

        #endregion
    }
}
