using System;
using System.Linq;
using System.Text;

namespace MxSocket
{
    /**
   * This class provides the encoding facilities for the PDU
   * used in the Mixalyzer peer-2-peer protocol between the
   * API and the Mxd daemon.
   */
    //--------------------------------------------------------------------------
    //|                                  Pdu
    //
    //! @addtogroup	MxSocket
    //!	@brief		This class supports encoding and decoding PDUs.
    //!	@date		9/6/2009
    //--------------------------------------------------------------------------
    public class Pdu : ICloneable
    {
        //-------------------------------------
        //  Pdu Member Variables
        //------------------------------------

        /** This constant defines the current protocol version.
         */
        private const int ProtocolVersion = 1;

        /** This constant defines the number of header bytes 
         *  that compose a PDU.
         */
        private const int HeaderLength = 12;

        /// <summary>
        /// The value goes into the low nibble of byte 0, and decoding accepts only 1..3. Values
        /// must therefore stay below 16, with Count last.
        /// </summary>
        public enum Types
        {
            None = 0,	//!< not a valid pdu type
            Request,		//!< the type of request
            Reply,		//!< the type of reply
            Unsolicited,//!< can be a reply or a trap
            Count		//!< one-past-the-end; this assumes that None is the first in the enumeration.
        }

        /** This constant defines a PSEUDO message id value for 
         *  messages that are addressed to no specific requestor.  
         *  This supports the query-by-request-id paradigm as per the 
         *  daemon.
         */
        // The value 0xFFFF is reserved for 'AnyMid'.
        public const int AnyMid = 0xFFFF;

        /** This constant defines a PSEUDO request identifier
         *  value for unsolicited messages that are addressed to 
         *  no specific client process.
         */
        // The value 0xFFFF is reserved for 'AnyReqId'.
        public const int AnyReqId = 0xFFFF;

        /**
         This constant indicates the special case of 'any module address'.
         This wildcard should be specified when needing address all non-root modules.
         The value 0xFFFF is reserved for 'AnyModAddr'.
         */
        public const int AnyModAddr = 0xFFFF;

        //-----------------------------------------------------------
        //  Here are the member variables that make up a packet.
        //-----------------------------------------------------------
        private Types _type;				// various packet types
        private int _mid;					// message id - unsigned 16 bits
        private int _reqId;				// request id - unsigned 32 bits
        private int _ns;					// sequence number of frames array, 1st packet is 0 (0..n)
        /// <summary>
        /// The address is written as 16 bits with no masking, and AnyModAddr uses all 16.
        /// </summary>
        private int _modAddr;				// mixnet address - unsigned 12 bits
        private Frames _frames; 			// an array of mixalyazer frames

        //-----------------------------------------------------------
        //  Special table of Mixalyzer PDU Type enum values:
        //
        //  PDUs are encoded with the packet type encoded in the
        //  lower four (LO) nibble of the first byte.

        public static readonly Types[] TypesTable = new Types[]
        {
            Types.Request,			// 1 - Request packet
            Types.Reply,				// 2 - Reply packet
            Types.Unsolicited		// 3 - Unsolicited packet
        };
        //-------------------------------------
        //  END:  Packet Constants and Tables
        //-------------------------------------


        // empty constructor
        public Pdu()
        {
            _type = Types.None;
            // A new Pdu addresses no specific message or requestor. Its type is None, which
            // HasType rejects.
            _mid = AnyMid;
            _reqId = AnyReqId;
            _ns = 0;
            _modAddr = AnyModAddr;
            _frames = null;
        }

        // copy constructor
        public Pdu(Pdu pdu)
        {
            // A null pdu throws NullReferenceException.
            _type = pdu.Type;
            _mid = pdu._mid;
            _reqId = pdu._reqId;
            _ns = pdu._ns;
            _modAddr = pdu._modAddr;
            // Frames are cloned through Frames.Clone rather than shared.
            _frames = (pdu._frames != null) ? pdu._frames.Clone() as Frames : null;
        }

        // construct a new Pdu from specific values
        public Pdu(Types type, int mid, int reqId, int ns, int modAddr, Frames frames)
        {
            _type = type;
            _mid = mid;
            _reqId = reqId;
            _ns = ns;
            _modAddr = modAddr;
            // Frames are kept by reference.
            _frames = frames;
        }

        /**
        * This method returns a copy of this pdu with a cloned frames array.
        */
        public virtual object Clone()
        {
            return new Pdu(this);
        }

        /**
       * This accessor returns the packet's type field.
       */
        public Types Type
        {
            get
            {
                return _type;
            }
        }

        public bool HasType()
        {
            return _type > Types.None && _type < Types.Count;
        }

        public bool IsRequest()
        {
            return _type == Types.Request;
        }
        public bool IsReply()
        {
            return _type == Types.Reply;
        }
        public bool IsUnsolicited()
        {
            return _type == Types.Unsolicited;
        }

        /**
       * This accessor returns the PDU's message id value.
       */
        public int Mid
        {
            get
            {
                return _mid;
            }
        }

        public bool HasMid()
        {
            // 0 and AnyMid both count as no specific message id.
            return _mid > 0 && _mid < AnyMid;
        }

        public bool HasMid(int mid)
        {
            return _mid == mid;
        }

        public bool IsAnyMid()
        {
            return _mid == AnyMid;
        }

        /**
         * This accessor returns the requests id value.
         */
        public int ReqId
        {
            get
            {
                return _reqId;
            }
        }

        public bool IsAnyReqId()
        {
            return _reqId == AnyReqId;
        }

        /**
       * This method determines if the Pdu requestId is in a valid
       * range: between zero (not specified) and 0xffff.
       */
        public bool HasReqId()
        {
            // Unlike HasMid, this counts AnyReqId as present. 0 does not count, and neither do the
            // negative values DecodeFromBuffer yields for request ids of 0x80000000 and up.
            return _reqId > 0 && _reqId <= AnyReqId;
        }

        /**
         * This accessor returns the packet's sequence number.
         */
        public int Ns
        {
            get
            {
                return _ns;
            }
        }

        /**
       * This accessor returns the PDU's mixnet module address field.
       */
        public int ModAddr
        {
            get
            {
                return _modAddr;
            }
        }

        /**
       * This method determines if the Pdu's modAddr is in a valid
       * range.
       */
        public bool HasModAddr()
        {
            // Address 0 is a real address here, unlike 0 for mid and reqId. Only AnyModAddr and
            // negative values are excluded.
            return _modAddr >= 0 && _modAddr < AnyModAddr;
        }

        public bool HasModAddr(int modAddr)
        {
            return _modAddr == modAddr;
        }

        public bool IsAnyModAddr()
        {
            return _modAddr == AnyModAddr;
        }

        /**
       * This method returns a reference to the associative frames array.
       */
        public Frames Frames
        {
            get
            {
                return _frames;
            }
        }

        public bool HasFrames()
        {
            return _frames != null && _frames.Count > 0;
        }

        /** 
       * This method encodes the member variable information into
       * a properly formatted buffer.
         
         
         Note:
         
         1-Word = 4-Bytes = 32-Bits
       * byte 0: 0x10 with type encoded  in lower 4 bits
       * byte 1: messageId div 256
       * byte 2: messageId modulo 256
       * byte 3: nFrames - the number of frames in the PDU - unsigned 8-bits
       * byte 4: reqId bits 24..31, MSBs  - unsigned 32-bits
       * byte 5: reqId bits 16..23
       * byte 6: reqId bits 08..15
       * byte 7: reqId bits 00..07, LSBs
       * byte 8: sequence number
       * byte 9: mixnet requstor address module bits 8..15, MSBs
       * byte 10: mixnet requestor address bits 0..7, LSBs
       * byte 11: checksum - inverted XOR of bytes 0..10
       */
        public byte[] EncodeToBuffer()
        {
            // Figure out the number of frames to include.
            int n = 0;
            // nFrames is one byte, so at most 255 frames are written and the rest are left out.
            // GetBufferLength applies the same cap and must stay in step with this.
            if (_frames != null)
            {
                n = _frames.Count;
                if (n > 255)
                {
                    n = 255;
                }
            }

            // The sizing relies on each frame's EncodeToBuffer returning exactly GetBufferLength
            // bytes.
            int pduLength = HeaderLength;
            for (int i = 0; i < n; ++i)
            {
                pduLength += _frames[i].GetBufferLength();
            }

            // Byte 0 holds 0x10, which is ProtocolVersion 1 in the high nibble, checked by
            // DecodeFromBuffer. The type goes in the low nibble.
            byte[] buffer = new byte[pduLength];

            // Header block, 12-byte payload:

            buffer[0x00] = (byte)(0x10 | ((int)_type & 0x0F));
            // 16-bit fields keep only their low 16 bits, and ns in byte 8 keeps only its low 8.
            // For example, ns 256 is sent as 0.
            EncodeWord16(_mid, buffer, 0x01);
            buffer[0x03] = (byte)n;
            EncodeWord32(_reqId, buffer, 0x04);
            buffer[0x08] = (byte)_ns;
            EncodeWord16(_modAddr, buffer, 0x09);
            // The checksum covers the header only, not the frames. If bytes 0..10 XOR to 0x3C,
            // byte 11 is 0xC3, so all 12 bytes XOR to 0xFF, the value DecodeFromBuffer checks.
            byte checksum = 0x00;
            for (int i = 0; i < 0x0B; ++i)
            {
                checksum ^= buffer[i];
            }
            buffer[0x0B] = (byte)~checksum;

            //-----------------------------------------
            // Add each frame in the Pdu.
            //-----------------------------------------
            int index = HeaderLength;
            // Frames follow the header back to back with no separators. Each frame's own length
            // byte and padding are what let the decoder find the next one.
            for (int i = 0; i < n; ++i)
            {
                byte[] frameBuffer = _frames[i].EncodeToBuffer();
                int m = frameBuffer.Length;
                for (int j = 0; j < m; ++j)
                {
                    buffer[index++] = frameBuffer[j];
                }
            }
            return buffer;
        }
        //ENDS: EncodeToBuffer()

        // External APIs reference.
        public static Pdu DecodeFromBuffer(byte[] buffer)
        {
            // A null buffer becomes length 0, which fails the header-length check and returns
            // null.
            return DecodeFromBuffer(buffer, 0, (buffer != null) ? buffer.Length : 0);
        }

        /** 
       * This method decodes a properly encoded buffer into a
       * package object.  A null is returned if there was
       * a decoding error or insufficient buffer length.
       */
        public static Pdu DecodeFromBuffer(byte[] buffer, int startIndex, int length)
        {
            // length must cover at least the 12 header bytes. Frame bytes are checked one frame at
            // a time below.
            if (buffer == null ||
                startIndex < 0 ||
                length < 0 ||
                buffer.Length < startIndex + length ||
                length < HeaderLength)
            {
                return null;
            }

            //---------------------------------------------------
            //	container overhead	= 12 bytes
            //	1 x byte-0			has protocol version in HI nibble, packet type in LO nibble
            //	2 x messageId		MSB first
            //	1 x nFrames
            //	4 x reqId			MSB first
            //	1 x sn
            //	2 x modAddr			MSB first
            //	1 x checksum
            //  --------
            //  12 bytes
            //---------------------------------------------------
            byte checksum = 0x00;
            // The XOR over all 12 bytes, checksum included, must be 0xFF.
            for (int i = 0; i < HeaderLength; ++i)
            {
                checksum ^= buffer[startIndex + i];
            }
            if (checksum != 0xFF)
            {
                return null;
            }

            int i0 = startIndex;
            int hex = (buffer[i0] >> 4) & 0x0F;
            // The high nibble of byte 0 must equal ProtocolVersion.
            if (hex != ProtocolVersion)
            {
                return null;		// bad protocol wrapper
            }

            int type = buffer[i0] & 0x0F;
            if (type <= (int)Types.None || type >= (int)Types.Count)
            {
                return null;		// invalid packet type
            }

            ++i0;
            int messageId = DecodeWord16(buffer, i0);
            i0 += 2;
            int nFrames = buffer[i0];
            ++i0;
            // A first byte of 0x80 or more gives a negative reqId, so FF FF FF FF decodes as -1.
            int reqId = DecodeWord32(buffer, i0);
            i0 += 4;
            int ns = buffer[i0];
            ++i0;
            int modAddr = DecodeWord16(buffer, i0);
            i0 += 2;
            ++i0;						// Increment past the checksum field (already verified).

            // These are the bytes left for frames. Each Frame.DecodeFromBuffer sees only what
            // remains, so a frame that overruns the given length fails the whole PDU.
            int remainder = length - (i0 - startIndex);
            // isIdOnly stays true while every frame read so far is Identify.
            bool isIdOnly = true;

            Frames frames = new Frames();
            // nFrames of 0 gives an empty, non-null Frames list. Bytes after the last declared
            // frame are ignored.
            while (nFrames-- > 0)
            {
                Frame frame = Frame.DecodeFromBuffer(buffer, i0, remainder);
                if (frame == null)
                {
                    return null;
                }

                if (frame.Action != Frame.Actions.Identify)
                {
                    isIdOnly = false;
                }
                else if (!isIdOnly)
                {
                    // Identify action MUST only be standing alone in the packet.  If we find a mixed
                    // packet, don't include that packet.
                    return null;
                }

                frames.Add(frame);
                // The advance includes the frame's fill bytes, matching what
                // Frame.DecodeFromBuffer required to be present.
                int frameLength = frame.GetBufferLength();
                i0 += frameLength;
                remainder -= frameLength;
            }

            return new Pdu((Types)type, messageId, reqId, ns, modAddr, frames);
        }
        // DecodeFromBuffer();

        /** 
         * This method returns the correct length for a PDU buffer containing
         * the current data.
         */
        public int GetBufferLength()
        {
            // This uses the same 255-frame cap as EncodeToBuffer, so it equals the length of the
            // buffer that method builds.
            int numFrames = 0;
            if (_frames != null)
            {
                numFrames = _frames.Count;
                if (numFrames > 255)
                {
                    numFrames = 255;
                }
            }

            int pduLength = HeaderLength;
            for (int i = 0; i < numFrames; ++i)
            {
                pduLength += _frames[i].GetBufferLength();
            }
            return pduLength;
        }

        /** 
       * This method converts a Pdu object into a hex encoded text string.
       */
        public string EncodeToString()
        {
            // Each byte becomes two uppercase hex digits, so 0x1F becomes "1F". A PDU without
            // frames gives 24 characters.
            return BytesToString(EncodeToBuffer());
        }

        /**
       * This static decoding method decodes the hex encoded string into a
       * package object.  A null is returned if there was a decoding error.
       */
        public static Pdu DecodeFromString(string encoded)
        {
            // Hex digits of either case are accepted. Odd length or a non-hex character gives null
            // from StringToBytes, and DecodeFromBuffer passes that through as null. An empty
            // string fails the header-length check.
            return DecodeFromBuffer(StringToBytes(encoded));
        }

        /**
         * To-String override.
         */
        public override string ToString()
        {
            return this.EncodeToString();
        }

        // Utility methods

        /**
       * This static big-endian routine encodes a 16-bit unsigned 
       * short into a two-byte buffer.
       */
        private static void EncodeWord16(int word16, byte[] buffer, int startIndex)
        {
            // The high byte comes first, so 0x1234 gives 0x12, 0x34. Bits above 16 are dropped, so
            // 0x12345 gives 0x23, 0x45.
            buffer[startIndex] = (byte)(word16 >> 8);
            buffer[startIndex + 1] = (byte)word16;
        }

        /**
       * This static big-endian routine decodes a buffer of 
       * length two into a 16-bit word.
       */
        private static int DecodeWord16(byte[] buffer, int startIndex)
        {
            // The result is always 0..65535 and never negative.
            int word16 = (buffer[startIndex] << 8) |
                         (buffer[startIndex + 1]);
            return word16;
        }

        /**
       * This static big-endian routine encodes a 32-bit 
       * integer value into a four-byte buffer.
       */
        private static void EncodeWord32(int word32, byte[] buffer, int startIndex)
        {
            // Shifts keep the sign bits, so -1 is written as FF FF FF FF and 0x01020304 as 01 02
            // 03 04.
            buffer[startIndex] = (byte)(word32 >> 24);
            buffer[startIndex + 1] = (byte)(word32 >> 16);
            buffer[startIndex + 2] = (byte)(word32 >> 8);
            buffer[startIndex + 3] = (byte)(word32 >> 0);
        }

        /**
       * This static big-endian routine decodes a buffer of 
       * length four into a 32-bit word.
       */
        private static int DecodeWord32(byte[] buffer, int startIndex)
        {
            // A first byte of 0x80 or more sets the sign bit, so the result is negative.
            int word32 = (buffer[startIndex] << 24) |
                         (buffer[startIndex + 1] << 16) |
                         (buffer[startIndex + 2] << 8) |
                         (buffer[startIndex + 3]);
            return word32;
        }

        private static string BytesToString(byte[] bytes)
        {
            if (bytes == null)
            {
                return string.Empty;
            }

            StringBuilder text = new StringBuilder();

            foreach (byte b in bytes)
            {
                text.Append(ByteToString(b));
            }

            return text.ToString();
        }

        /**
         * This static method converts a text string into buffer of bytes
         * according to hex encoding.
         */
        //-------------------------------------
        // Hex encode/de-code utilities
        //-------------------------------------
        #region Hex Encoding Utilities

        private static byte[] StringToBytes(string text)
        {
            if (text == null)
            {
                return null;
            }
            int n = text.Length;
            // An odd length cannot form whole bytes.
            if ((n % 2) == 1)
            {
                return null;
            }
            int m = n / 2;
            byte[] bytes = new byte[m];
            for (int i = 0; i < m; ++i)
            {
                // i << 1 is 2 * i, the offset of the byte's two hex digits.
                int b = StringToByte(text, (i << 1));
                if (b < 0)
                {
                    return null;
                }
                bytes[i] = (byte)b;
            }
            return bytes;
        }

        /**
         * This static method converts a byte into a hex encoded string.
         */
        private static string ByteToString(byte b)
        {
            char hi = NibbleToChar((b >> 4) & 0xF);
            char lo = NibbleToChar(b & 0xF);
            if (hi == '?' || lo == '?')
            {
                return null;
            }
            return string.Format("{0}{1}", hi, lo);
        }

        /**
         * This static method converts the two characters at the given position in the
         * string into a byte by decoding from hex.
         */
        private static int StringToByte(string text, int startIndex)
        {
            if (startIndex + 1 >= text.Length)
            {
                return -1;
            }

            int hi = CharToNibble(text[startIndex]);
            int lo = CharToNibble(text[startIndex + 1]);
            if (hi < 0 || lo < 0)
            {
                return -1;
            }

            // For example, "7f" gives 7 * 16 + 15 = 127.
            return (hi << 4) | lo;
        }

        /**
         * This static method converts a selected nibble into a hex digit
         * character.
         */
        private static char NibbleToChar(int nibble)
        {
            if (nibble >= 0 && nibble <= 9)
            {
                return (char)('0' + nibble);
            }
            if (nibble >= 10 && nibble <= 15)
            {
                // Output uses uppercase letters only.
                return (char)('A' + (nibble - 10));
            }
            return '?';
        }

        /**
         * This static method converts a hex digit character into an integer value.
         */
        private static int CharToNibble(char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                return ch - '0';
            }
            // Input accepts both uppercase and lowercase letters.
            if (ch >= 'A' && ch <= 'F')
            {
                return 10 + (ch - 'A');
            }
            if (ch >= 'a' && ch <= 'f')
            {
                return 10 + (ch - 'a');
            }
            return -1;
        }

        #endregion

    }
    // endclass Pdu
}
