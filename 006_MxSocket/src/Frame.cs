using System;
using System.Collections.Generic;
using System.Text;

namespace MxSocket
{
    //--------------------------------------------------------------------------
    //					Frame
    //
    //!		@date		9/6/2009
    //!		@brief		This class encapsulates a single Mixalyzer frame.
    //--------------------------------------------------------------------------
    public class Frame : ICloneable
    {
        // These constant values are associated with reserved variables.
        public const int AnyGrp = 255;
        /// <summary>
        /// Both wildcards are 255, the largest value an id byte can carry. HasGrp() and HasVar()
        /// treat 255, and also 0 or less, as naming no specific id.
        /// </summary>
        public const int AnyVar = 255;

        // The following represent known mixmux 'meta' variables.
        public const int Grp_Dalvofen = 1;
        public const int Var_ArticleCode = 1;
        public const int Var_ModuleId = 2;
        public const int Var_ProductName = 3;
        public const int Var_ProductDescription = 4;
        public const int Var_SerialNumber = 5;
        public const int Var_ProductVersion = 6;
        public const int Var_UserLabel1 = 7;
        public const int Var_UserLabel2 = 8;
        public const int Var_SoftwareArticleCode = 9;
        public const int Var_ModuleAddress = 10;
        public const int Var_ParentModuleAddress = 11;

        // Every frame consists of a fixed-length header block plus an optional 
        // variable-length data block.
        private const int HeaderLength = 4;

        //------------------------------------------------------------------
        //	Here are the member variables that make up a frame.
        //------------------------------------------------------------------
        private int _grp;						//!< h0: group id (1..255)
        private int _var;						//!< h1: var id (1..255)
        private Actions _action;				//!< h2: action (1..255)
        /// <summary>
        /// Null and an empty array both encode with a length byte of 0. DecodeFromBuffer always
        /// builds a non-null array, so a null data block comes back empty after a binary round
        /// trip.
        /// </summary>
        private byte[] _data;					//!< d0 ... d[len-1]: data (0..255)

        //================================================================
        /*! \name	Frame Encoding

		A block of Mixalyzer frames may be encoded as either an array of
		bytes or as a string buffer.  This is useful when sending 
		frames from one device/process to another over a channel which 
		supports only string data.

		A frame is encoded as a 4-byte header followed by the data block.

		Byte 1:
		Bits 0..7 = group id (8 bit value)

		Byte 2:
		Bits 0..7 = var id (8 bit value)

		Byte 3:
		Bits 0..7 = Action (8 bit value)
	
		Byte 4:
		Bits 0..7 = data length (8 bit value)

		Followed by "Data Length" bytes of action-specific data.

		Followed by between 0 and 3 extra filler bytes of value 0, 
		padding the frame to a double-word-aligned length.  When
		decoding, one must use the GetBufferLength() to determine the 
		total number of bytes consumed decoding a frame, then use the 
		returned value to find the correct starting position for 
		subsequent frames.
  
        @{
        */

        // Non-instance data that describes actions.

        /**
        * This static table lists every valid action, in the order of
        * their action codes.
        */
        public static readonly Actions[] ActionsTable = new Actions[]
        {
      Actions.Set,		//!< [0]
      Actions.Get,		//!< [1]
      Actions.SetGet,	//!< [2]
      Actions.Value,	//!< [3]
      Actions.Trap,		//!< [4]
      Actions.GetType,	//!< [5]
      Actions.Type,		//!< [6]
      Actions.Identify	//!< [7]

        };

        /// <summary>
        /// Member values are the action codes on the wire. Byte 2 of a frame is cast straight to
        /// and from this enum, so reordering or inserting members changes the encoding. A new
        /// action belongs before Count and also in ActionsTable, which
        /// FrameString.DecodeActionFromString searches.
        /// </summary>
        public enum Actions
        {
            None = 0,       //!< No action.
            Set,            //!< [1]
            Get,            //!< [2]
            SetGet,         //!< [3]
            Value,          //!< [4]
            Trap,           //!< [5]
            GetType,        //!< [6]
            Type,           //!< [7]
            Identify,       //!< [8]
            Count           //!< This is intentionally the "one-past-the-end" index and not a valid action.
        };

        /**
         @brief Determines if frames with the given action carry a data block.
         */
        public static bool HasActionData(Actions action)
        {
            // Only the text encoding consults this: FrameString writes and expects a third, quoted
            // argument just for these actions. The binary encoding carries whatever data a frame
            // has, whatever its action.
            return action == Actions.Set ||
                   action == Actions.SetGet ||
                   action == Actions.Value ||
                   action == Actions.Trap ||
                   action == Actions.Type;
        }

        /**
         @brief Automatically determine the reply action a given action implies.
         */
        public static Actions GetReplyActionTo(Actions requestAction)
        {
            // Set, Value, Trap, Type and Identify imply no reply and map to None, which is what
            // IsReplyRequired tests.
            switch (requestAction)
            {
                case Actions.Get:
                    return Actions.Value;
                case Actions.SetGet:
                    return Actions.Value;
                case Actions.GetType:
                    return Actions.Type;

                default:
                    return Actions.None;
            }
        }

        /**
        * This static method converts any given string to binary format.
        */
        public static byte[] GetStringAsData(string text)
        {
            // Null text gives null, and an empty string gives an empty array.
            byte[] buffer = null;

            if (text != null)
            {
                int n = text.Length;
                buffer = new byte[n];
                for (int i = 0; i < n; ++i)
                {
                    // The cast keeps only the low 8 bits of each UTF-16 char, so U+0141 becomes
                    // 0x41. Characters up to U+00FF come through unchanged.
                    buffer[i] = (byte)text[i];
                }
            }
            return buffer;
        }

        //----------------------------------------------------------------
        //						Constructors
        //----------------------------------------------------------------

        public Frame(int grp, int var, Actions action, byte[] data = null)
        {
            // NOTE: No range-checking at this stage.
            _grp = grp;
            _var = var;
            _action = action;
            // The array is kept by reference, so later changes by the caller show through Data.
            // The copy constructor is the way to get a private copy.
            _data = data;
        }

        public Frame(Frame frame)
        {
            _grp = frame._grp;
            _var = frame._var;
            _action = frame._action;
            // Copies the data block so the two frames don't share it. A null frame throws
            // NullReferenceException.
            _data = CloneData(frame._data);
        }

        /**
        * This overridden clone() method returns a deep copy of this object.
        */
        public virtual object Clone()
        {
            return new Frame(this);
        }

        //----------------------------------------------------------------
        //					Member Accessors
        //----------------------------------------------------------------

        /**
         * Returns the group ID from the Frame.
         */
        public int Grp
        {
            get
            {
                return _grp;
            }
        }

        /**
         * Returns true if this frame specifies a non-any group id.
         */
        public bool HasGrp()
        {
            // 0 and AnyGrp both count as no specific group, and IsReplyToRequest relies on this to
            // skip the group match.
            return _grp > 0 && _grp < AnyGrp;
        }

        /**
         * This method determines if the frame's grp id matches the given grp id.
         * It is true when the ids are equal.
         */
        public bool HasGrp(int grp)
        {
            // Exact comparison with no wildcard handling: a frame with grp 255 matches only 255.
            return _grp == grp;
        }

        public bool IsAnyGrp()
        {
            return _grp == AnyGrp;
        }

        /**
         * Returns the Var ID from the Frame.
         */
        public int Var
        {
            get
            {
                return _var;
            }
        }

        /**
         * Returns true if this frame specifies a non-any var id.
         */
        public bool HasVar()
        {
            return _var > 0 && _var < AnyVar;
        }

        /**
         * This method determines if the frame's var id matches the given var id.
         * It is true when the ids are equal.
         */
        public bool HasVar(int var)
        {
            return _var == var;
        }

        public bool IsAnyVar()
        {
            return _var == AnyVar;
        }

        /**
         * Returns the encapsulated Action.
         */
        public Actions Action
        {
            get
            {
                return _action;
            }
        }

        public bool HasAction()
        {
            // Bounds come from the enum, so any cast value outside Set..Identify, including None
            // and Count, fails.
            return _action > Actions.None && _action < Actions.Count;
        }
        public bool HasAction(Actions action)
        {
            return _action == action;
        }

        // Convenience methods

        public bool IsSet()
        {
            return _action == Actions.Set;
        }
        public bool IsGet()
        {
            return _action == Actions.Get;
        }
        public bool IsSetGet()
        {
            return _action == Actions.SetGet;
        }
        public bool IsValue()
        {
            return _action == Actions.Value;
        }
        public bool IsTrap()
        {
            return _action == Actions.Trap;
        }
        public bool IsGetType()
        {
            return _action == Actions.GetType;
        }
        public bool IsType()
        {
            return _action == Actions.Type;
        }
        public bool IsIdentify()
        {
            return _action == Actions.Identify;
        }

        /**
         * Determines if the frame is a request for information; setting
         * a value is a pseudo-request.
         */
        public bool IsRequest()
        {
            // Set is counted as a request although GetReplyActionTo gives it no reply, so
            // IsRequest() does not imply IsReplyRequired().
            return IsSet() || IsGet() || IsSetGet() || IsGetType() || IsIdentify();
        }

        /**
         * Determines if the frame is a reply to a request.
         */
        public bool IsReply()
        {
            return IsValue() || IsType();
        }

        /**
         * Determines if this frame is an unsolicited frame.
         */
        public bool IsUnsolicited()
        {
            // Value counts both as a reply and as unsolicited, so the frame alone can't tell which
            // one it is.
            return IsValue() || IsTrap();
        }

        /**
        * Returns the expected reply action for the frame message, if any.
        */
        public Actions GetReplyAction()
        {
            return GetReplyActionTo(_action);
        }

        public bool HasReplyAction(Actions action)
        {
            return GetReplyAction() == action;
        }

        public bool IsReplyRequired()
        {
            return GetReplyAction() != Actions.None;
        }

        /**
        * This method returns the data associated with this frame.
        */
        public byte[] Data
        {
            get
            {
                return _data;
            }
        }

        public bool HasData()
        {
            // Null and zero-length data are treated alike.
            return _data != null && _data.Length > 0;
        }

        /**
        * This method returns the data associated with this frame, treating it 
        * as an ASCII string.
        * 
        * Null bytes in the data block are left out of the result.
        */
        public string GetDataAsString()
        {
            StringBuilder text = new StringBuilder();

            if (_data != null)
            {
                foreach (byte b in _data)
                {
                    // Zero bytes are dropped anywhere in the block, not just at the end, so 0x31
                    // 0x00 0x32 reads as "12". Each remaining byte maps to the char with the same
                    // code, 0..255.
                    if (b != 0)
                    {
                        char ch = (char)b;
                        text.Append(ch);
                    }
                }
            }
            return text.ToString();
        }

        /**
        * This method assumes that the data encapsulated in this frame 
        * is an integer written as text.
        */
        public int GetDataAsInt(int defaultValue = 0)
        {
            string text = GetDataAsString().Trim();
            int integer = defaultValue;
            try
            {
                // Parsing follows the current culture and accepts an optional sign. Empty data,
                // non-digits or a value beyond the Int32 range all throw, which leaves
                // defaultValue in place.
                integer = Int32.Parse(text);
            }
            catch (Exception)
            {
            }
            return integer;
        }

        /**
        * Returns a clone of the given array of bytes, or a null.
        * This utility method is used to centralize the array
        * duplication across various classes.
        */
        public static byte[] CloneData(byte[] data)
        {
            byte[] cloneData = null;
            if (data != null)
            {
                // For a byte array the shallow Array.Clone is a full copy of the contents.
                cloneData = data.Clone() as byte[];
            }
            return cloneData;
        }

        //--------------------------------------------------------------------------
        //	Note that IsReply and IsUnsolicited cover most encountered situations;
        //	this method (and IsRequestReplied below) are useful in some rare cases
        //	where many different types of requests are sent with perhaps two or 
        //	more types of reply expected.
        //--------------------------------------------------------------------------
        public bool IsReplyToRequest(Frame requestFrame)
        {
            // This frame is the candidate reply. A request whose action needs no reply never
            // matches anything.
            if (requestFrame == null || !requestFrame.IsReplyRequired())
            {
                return false;
            }

            // The action must be exactly the reply action: Value for Get and SetGet, Type for
            // GetType.
            if (!HasAction(requestFrame.GetReplyAction()))
            {
                return false;
            }

            // Only a request naming a specific group (1..254) constrains the reply. With group 0
            // or 255 any reply group matches, so Get(255,3) is answered by Value(7,3).
            if (requestFrame.HasGrp() && !HasGrp(requestFrame.Grp))
            {
                return false;
            }

            // The same rule applies to the var id.
            if (requestFrame.HasVar() && !HasVar(requestFrame.Var))
            {
                return false;
            }

            return true;
        }
        // END:	IsReplyToRequest()

        public bool IsRequestReplied(List<Frame> replyFrames)
        {
            // A request that expects no reply counts as replied, even when replyFrames is null.
            if (!IsReplyRequired())
            {
                return true;
            }

            if (replyFrames == null || replyFrames.Count == 0)
            {
                return false;
            }

            foreach (Frame replyFrame in replyFrames)
            {
                // One matching frame is enough. A null element throws NullReferenceException.
                if (replyFrame.IsReplyToRequest(this))
                {
                    return true;
                }
            }
            return false;
        }
        // END:	IsRequestReplied()

        //========================================================================
        /*! \name	Frame Encoding

		A block of Mixalyzer frames may be encoded as either an array of
		bytes or as a string buffer.  This is useful when sending 
		frames from one device/process to another over a channel which 
		supports only string data.
		*/
        //@{

        /**
        * This method encodes a frame into a buffer for binary transmission.
        * At most 255 data bytes are encoded.
        */
        public byte[] EncodeToBuffer()
        {
            // GetBufferLength gives 4 + data length + fill bytes. For example, 5 data bytes give 4
            // + 5 + 3 = 12.
            byte[] buffer = new byte[GetBufferLength()];

            buffer[0] = (byte)_grp;
            buffer[1] = (byte)_var;
            buffer[2] = (byte)_action;
            int len = 0;
            if (_data != null)
            {
                len = _data.Length;
                // The length field is a single byte, so at most 255 data bytes are written.
                if (len > 255)
                {
                    len = 255;
                }
            }
            buffer[3] = (byte)len;

            for (int i = 0; i < len; ++i)
            {
                buffer[4 + i] = _data[i];
            }

            // Add fill bytes to ensure the modulo 4 length of the frame.
            int grid = ToGrid(len);
            // Fill bytes keep every frame a multiple of 4 bytes long. Because the PDU header is 12
            // bytes, every frame then starts at a multiple of 4 from the start of the PDU.
            for (int i = 0; i < grid; ++i)
            {
                buffer[4 + len + i] = 0x00;
            }

            return buffer;
        }
        // ENDS: EncodeToBuffer()

        /**
        * This method decodes a binary buffer containing one complete Frame 
        * into a Frame object. The length value indicated how many of the 
        * buffer's bytes should be scanned; the buffer itself must have a 
        * length value at least as long as this.
        */
        public static Frame DecodeFromBuffer(byte[] buffer, int startIndex, int length)
        {
            // Bad input returns null rather than throwing. length must cover at least the 4 header
            // bytes.
            if (  buffer == null || 
                  startIndex < 0 || 
                  length < 0 || 
                  buffer.Length < startIndex + length ||
                  length < HeaderLength)
            {
                return null;
            }

            //--------------------------------------------------
            // grp id - 1 byte
            // var id - 1 byte
            // action - 1 byte
            // len - 1 byte, 0..255 not including fill bytes
            //--------------------------------------------------
            int i = startIndex;
            int grp = buffer[i];
            ++i;
            int var = buffer[i];
            ++i;
            int action = buffer[i];
            ++i;
            // Codes 0 and 9..255 are rejected. grp and var are taken as they are, so 0 is accepted
            // for either.
            if (action <= (int)Actions.None || action >= (int)Actions.Count)
            {
                return null;
            }

            int len = buffer[i];
            ++i;
            // The fill bytes must lie within length even though they are never read. For example,
            // len 6 needs 4 + 6 + 2 = 12 bytes.
            int frameLength = HeaderLength + len + ToGrid(len);
            if (length < frameLength)
            {
                return null;
            }

            // Data is never null after decoding; len 0 gives an empty array.
            byte[] data = new byte[len];
            for (int j = 0; j < len; ++j)
            {
                data[j] = buffer[i];
                ++i;
            }

            return new Frame(grp, var, (Actions)action, data);
        }
        // DecodeFromBuffer()

        /**
         * Returns the length of the buffer to hold this frame in buffer-encoded form.
         */
        public int GetBufferLength()
        {
            int len = HeaderLength;
            if (_data != null)
            {
                // This must equal the bytes DecodeFromBuffer consumes, because
                // Pdu.DecodeFromBuffer advances by this value to find the next frame.
                len += _data.Length + ToGrid(_data.Length);
            }
            return len;
        }
        //ENDS: GetBufferLength()

        private static int ToGrid(int length)
        {
            // This is the number of zero bytes up to the next multiple of 4: length 0 gives 0, 1
            // gives 3, 2 gives 2, 3 gives 1 and 5 gives 3.
            return (4 - (length & 3)) & 3;
        }

        //@}		// ENDS: Frame Encoding
    }
    // _____________________________________
    //<///		END:	Frame

    #region FramesString

    /**
    * This class encapsulates an ASCII-encoded buffer containing a
    * Mixalyzer frames section.
    */
    public class FramesString : ICloneable
    {

        //================================================================
        /*! \name	Encoding for FramesStrings

		A FramesString has a simple textual encoding. A group of Frames
		is encoded as a comma-separated list of FrameStrings enclosed in 
		curly braces, i.e., "{" and "}".

    @{
		*/

        // In BNF (https://en.wikipedia.org/wiki/Backus%E2%80%93Naur_form), the encoding is:
        //
        //  <frames-string>  ::= "{" <frame> [ "," <frame> ...  ] "}"
        //
        //	EXAMPLE:	{GET(1,2),SET(2,3,"abc")}
        private Frames _frames;

        /**
        * This empty constructor assumes that a Frames object will be
        * attached later.
        */
        public FramesString()
        {
            _frames = null;
        }

        /**
        * This clone constructor makes a safe copy of the 
        * Frames object.
        */
        public FramesString(FramesString framesString)
        {
            // The Frames object is cloned through Frames.Clone instead of sharing the source's
            // reference. A null source, or one without frames, gives null.
            _frames = (framesString != null && framesString._frames != null) ?
                       framesString._frames.Clone() as Frames : null;
        }

        /**
        * This constructor creates a string encoding of the Frames
        * object.
        */
        public FramesString(Frames frames)
        {
            // The frames are kept by reference, so changes to the list show up in later Encode
            // calls.
            _frames = frames;
        }

        public virtual object Clone()
        {
            return new FramesString(this);
        }

        //----------------------------------------------------------------
        //					Member Accessors
        //----------------------------------------------------------------

        /**
        * This method returns a reference to the assigned frames
        * object.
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
            return (_frames != null && _frames.Count > 0);
        }

        public static FramesString Decode(string encoded)
        {
            int endIndex;
            // A null input makes Decode return null, so the length check below is short-circuited
            // and never touches encoded.Length.
            FramesString framesString = Decode(encoded, 0, out endIndex);

            // Encoded string should end where we finished decoding the FramesString, otherwise
            // there's junk in the string.
            if (framesString != null && endIndex < encoded.Length)
            {
                framesString = null;
            }

            return framesString;
        }

        //================================================================
        /* encoded:     String containing the encoded FramesString. There may be other characters after the expected encoded FramesString.
         * startIndex:  Starting index in 'encoding' to begin decoding.
         * endIndex:    Upon exit, will contain one past the last character in 'encoded' that was decoded.
         *              If decoding was unsuccessful, or of 'encoded' is null, the value will be zero.
         *
         * This static method decodes the associative frames string and returns a reference to
         * the corresponding object.
         */
        public static FramesString Decode(string encoded, int startIndex, out int endIndex)
        {
            endIndex = 0;

            if (string.IsNullOrEmpty(encoded) || startIndex < 0)
            {
                return null;
            }

            int length = encoded.Length;
            int i = startIndex;
            if (i >= length)
            {
                return null;
            }

            //------------------------------------------------
            // Find the open curly brace.
            //------------------------------------------------
            int k = encoded.IndexOf('{', i);
            // IndexOf gives -1 when there is no '{'. Any text between startIndex and the first '{'
            // is skipped.
            if (k < i)
            {
                return null;
            }
            i = k + 1;

            //------------------------------------------------
            // Decode each frame in the fames section.
            //------------------------------------------------
            Frames frames = new Frames();
            // At least one frame is required, so "{}" returns null here.
            for (; ; )
            {
                // Each frame must begin right at i, with no space allowed after '{' or ','. For
                // example, "{Get(1,2), Get(1,3)}" fails on the second frame.
                FrameString frameString = FrameString.Decode(encoded, i, out k);
                if (frameString == null || !frameString.HasFrame())
                {
                    return null;
                }
                frames.Add(frameString.Frame);

                // k points just past the frame's ')'. Only a ',' there continues the list;
                // anything else ends it.
                i = k;
                // Running out of text after a frame means the closing brace is missing.
                if (i >= length)
                {
                    return null;
                }
                if (encoded[i] != ',')
                {
                    break;
                }
                ++i;
            }

            //------------------------------------------------
            // Find the close curly brace.
            //------------------------------------------------
            k = encoded.IndexOf('}', i);
            // As with '{', any text between the last frame and the first '}' is skipped.
            if (k < i)
            {
                return null;
            }
            i = k + 1;

            // endIndex is set only on success; every failure leaves it at 0.
            endIndex = i;
            return new FramesString(frames);
        }
        // Decode()

        /**
        * This method returns a string encoding of the frames section.
        */
        public string Encode()
        {
            StringBuilder encoded = new StringBuilder();

            // We support a frames section that has length zero (frames == null)
            // however we must still create the braces.
            encoded.Append("{");

            // Null or empty frames give just "{}".
            if (HasFrames())
            {
                int n = _frames.Count;
                for (int i = 0; i < n; ++i)
                {
                    Frame frame = _frames[i];

                    if (i > 0)
                    {
                        encoded.Append(",");
                    }
                    // Each FrameString wraps the frame itself, not a copy.
                    FrameString frameString = new FrameString(frame);
                    encoded.Append(frameString.Encode());
                }
            }
            // Append the close curly brace.
            encoded.Append("}");

            return encoded.ToString();
        }

        /**
        * To-String override.
        */
        public override string ToString()
        {
            return this.Encode();
        }

        //@}		// END: Encoding for FramesStrings
    }

    #endregion

    // _________________________________
    //<///	END:	FramesString

    //--------------------------------------------------------------------------
    //						FrameString
    //
    //!		@brief		This class encapsulates an ASCII-encoded frame.
    //--------------------------------------------------------------------------
    #region FrameString

    public class FrameString : ICloneable
    {// BEGIN:	Class FrameString

        //========================================================================
        /*! \name	Encoding for FrameStrings

		A FrameString has a simple textual encoding.  The action is encoded as
		the name of the action, the grp and the var as a numeric string,
		and the data as characters enclosed in quote characters.

		@{
		*/

        //----------------------------------------------------------------
        //  The FrameString is encoded in the form:  A(grp,var{,d}), were:
        //		A = action | { "Set", "Get", "SetGet", "Value", "Trap", "GetType", "Type", "Identify" }
        //      grp = group id ( 0 .. 255 )
        //      var = var id ( 0 .. 255 )
        //      d = quoted string of data octets.
        //
        //  For example, the string: Set(1,3,"Mxvu") corresponds to the frame
        //  object:
        //      grp = 1,
        //      var = 3,
        //      action = Set,
        //      data = Mxvu
        //
        //----------------------------------------------------------------
        //  In BNF (https://en.wikipedia.org/wiki/Backus%E2%80%93Naur_form), the encoding is:
        //
        //  <frame>         ::= <action> "(" <grp-id> "," <var-id> [ "," <data> ] ")"
        //
        //  <action>        ::= "Set" | "Get" | "SetGet" | "Value" | "Trap" | "GetType" | "Type" | "Identify"
        //
        //  <grp-id>        ::= "0" | "1" | ... | "255"
        //
        //  <var-id>        ::= "0" | "1" | ... | "255"
        //
        //  <data>          ::= "\"" <chars> "\""
        //
        //  Note that numbers within quotes in the examples and connotations above are just for exemplary
        //  purposes.

        private Frame _frame;

        public FrameString()
        {
            _frame = null;
        }

        /**
        * This clone constructor makes a safe copy of the 
        * Frame object.
        */
        public FrameString(FrameString frameString)
        {
            // The frame is deep-copied through Frame.Clone, so the two FrameStrings don't share
            // it.
            _frame = (frameString != null && frameString._frame != null) ?
                      frameString._frame.Clone() as Frame : null;
        }

        public FrameString(Frame frame)
        {
            _frame = frame;
        }

        public virtual object Clone()
        {
            return new FrameString(this);
        }

        /**
        * This method returns a reference to the assigned frame object.
        */
        public Frame Frame
        {
            get
            {
                return _frame;
            }
        }

        public bool HasFrame()
        {
            return _frame != null;
        }

        /**
        * This method returns a string encoding of the frame, or null
        * when no frame is assigned.
        */
        public string Encode()
        {
            // With no frame, both Encode and ToString give null.
            if (!HasFrame())
            {
                return null;
            }

            StringBuilder encoded = new StringBuilder();
            encoded.Append(EncodeActionToString());
            encoded.Append("(");
            encoded.Append(_frame.Grp.ToString());
            encoded.Append(",");
            encoded.Append(_frame.Var.ToString());
            // For actions without data the text carries no data, even if the frame has some, so
            // decoding gives a frame with null data. For actions with data, null Data is written
            // as empty quotes.
            if (Frame.HasActionData(_frame.Action))
            {
                encoded.Append(",");
                encoded.Append(BytesToString(_frame.Data));
            }
            encoded.Append(")");

            return encoded.ToString();
        }

        /**
       * This instance method returns the corresponding action string that
       * encodes the frame's action.
       */
        public string EncodeActionToString()
        {
            // The enum member name is the text token, so renaming a member changes the text
            // format.
            return _frame.Action.ToString();
        }

        /**
       * This static method returns the action whose name matches the given
       * string exactly, or None.
       */
        public static Frame.Actions DecodeActionFromString(string actionString)
        {
            if (string.IsNullOrEmpty(actionString))
            {
                return Frame.Actions.None;
            }

            // The comparison is ordinal and case-sensitive, and only ActionsTable entries qualify,
            // so "get", "None" and "Count" all give None.
            foreach (Frame.Actions action in Frame.ActionsTable)
            {
                if (action.ToString() == actionString)
                {
                    return action;
                }
            }

            return Frame.Actions.None;
        }
        // ENDS: DecodeActionFromString()

        /**
       * This static method decodes a properly encoded FrameString into
       * a FrameString object.
       */
        public static FrameString Decode(string encoded)
        {
            int index;
            FrameString frameString = Decode(encoded, 0, out index);

            // Encoded string should end where we finished decoding the FrameString, otherwise
            // there's junk in the string.
            if (frameString != null && index < encoded.Length)
            {
                frameString = null;
            }
            return frameString;
        }

        //================================================================
        /* encoded:     String containing the encoded FrameString. There may be other characters after the expected encoded FrameString.
         * startIndex:  Starting index in 'encoded' to begin decoding.
         * endIndex:    Upon exit, will contain one past the last character in 'encoded' that was decoded.
         *              If decoding was unsuccessful, or of 'encoded' is null, the value will be zero.
         *
         * This static method decodes a frame string and returns a reference to a new FrameString object.
         */
        public static FrameString Decode(string encoded, int startIndex, out int endIndex)
        {
            endIndex = 0;

            if (string.IsNullOrEmpty(encoded) || startIndex < 0)
            {
                return null;
            }

            int length = encoded.Length;
            int i = startIndex;
            if (i >= length)
            {
                return null;
            }

            //------------------------------------------------
            // Find the open parenthesis; this will locate
            // the action string.
            //------------------------------------------------
            int k = encoded.IndexOf('(', i);
            // k <= i rejects both a missing '(' (-1) and an empty action name. No whitespace is
            // trimmed, so " Get(1,2)" fails.
            if (k <= i)
            {
                return null;
            }

            // Decode the action string.
            Frame.Actions action = DecodeActionFromString(encoded.Substring(i, k - i));
            if (action == Frame.Actions.None)
            {
                return null;
            }

            i = k + 1;
            if (i >= length)
            {
                return null;
            }

            //------------------------------------------------
            // Find the comma; this will locate
            // the grp id string.
            //------------------------------------------------
            k = encoded.IndexOf(',', i);
            if (k <= i)
            {
                return null;
            }

            // Decode the grp id string.
            string grpIdString = encoded.Substring(i, k - i);
            int grp;
            // TryParse allows surrounding spaces and a sign, and it doesn't check range, so "-1"
            // or "300" pass. Binary encoding keeps only the low byte, so 300 goes out as 44.
            if (!int.TryParse(grpIdString, out grp))
            {
                return null;
            }

            i = k + 1;
            if (i >= length)
            {
                return null;
            }

            //------------------------------------------------
            // There may be a comma (for actions with data),
            // or a close parenthesis		(all other actions).
            // Parse through either one to locate the var
            // id string.
            //------------------------------------------------
            bool hasActionData = Frame.HasActionData(action);

            // The var id ends at ',' for actions with data and at ')' for the rest. So
            // Get(1,2,"x") fails, because "2,\"x\"" is not a number.
            char ch = hasActionData ? ',' : ')';
            k = encoded.IndexOf(ch, i);
            if (k <= i)
            {
                return null;
            }

            string varIdString = encoded.Substring(i, k - i);
            int var;
            if (!int.TryParse(varIdString, out var))
            {
                return null;
            }

            // Follow parsing along...
            i = k;
            byte[] data = null;
            if (hasActionData)
            {
                ++i;
                if (i >= length)
                {
                    return null;
                }

                // Find the close parenthesis
                k = encoded.IndexOf(')', i);
                // The first ')' after the comma ends the data, so a ')' inside the quotes cuts the
                // data short.
                if (k <= i)
                {
                    return null;
                }

                // Decode the data block
                string dataString = encoded.Substring(i, k - i);
                // StringToBytes drops the first and last characters as the quotes without checking
                // them. "\"\"" gives an empty block, and anything shorter gives null.
                data = StringToBytes(dataString);
                if (data == null)
                {
                    return null;
                }

                i = k;
            }
            // endIndex points one past the closing ')'.
            endIndex = i + 1;

            Frame frame = new Frame(grp, var, action, data);
            FrameString frameString = new FrameString(frame);
            return frameString;
        }
        // Decode()

        /**
       * This static method encodes a data block as characters enclosed
       * in quote characters.
       */
        private static string BytesToString(byte[] bytes)
        {
            StringBuilder text = new StringBuilder();

            text.Append("\"");
            foreach (byte b in bytes ?? new byte[0])
            {
                // Each byte is written as one char with no escaping: 0x41 is written as 'A', and a
                // '"' or ')' byte is written as is.
                text.Append(Convert.ToChar(b));
            }
            text.Append("\"");

            return text.ToString();
        }

        private static byte[] StringToBytes(string text)
        {
            // Fewer than 2 characters cannot hold both quotes.
            if (text == null || text.Length < 2)
            {
                return null;
            }

            // Don't count the added quotes
            int length = text.Length - 2;

            byte[] bytes = new byte[length];
            for (int i = 0; i < length; ++i)
            {
                // Offset past the leading quote
                if (text[1 + i] > 255)
                {
                    return null;
                }
                bytes[i] = Convert.ToByte(text[1 + i]);
            }
            return bytes;
        }

        public override string ToString()
        {
            return this.Encode();
        }

        //@}		// ENDS: Encoding for FrameStrings
    }
    #endregion
}
