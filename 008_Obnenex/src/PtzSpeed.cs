using System;
using System.Collections.Generic;
using Logger = Obnenex.SystemLog;


namespace Obnenex
{
    /// <summary>
    /// Pan/tilt and zoom speeds, each optional. An unset part is a null vector, and HasPanTilt and
    /// HasZoom only test for null.
    /// </summary>
    public class PtzSpeed : ICloneable
    {
        public const string DefaultTag = "PtzSpeed";
        public const string Tag = DefaultTag;
        /// <summary>XML node tag for pan and or tilt speeds.</summary>
        public const string TagPanTilt = "PanTilt";
        /// <summary>XML node tag for zoom speed.</summary>
        public const string TagZoom = "Zoom";

        /// <summary>Argument key for pan speed.</summary>
        public const string KeyPan = "PanSpeed";
        /// <summary>Argument key for tilt speed.</summary>
        public const string KeyTilt = "TiltSpeed";
        /// <summary>Argument key for zoom speed.</summary>
        public const string KeyZoom = "ZoomSpeed";

        private Vector2D _panTilt = null;
        private Vector1D _zoom = null;

        /// <summary>
        /// Format specifier for converting pan value to a string.
        /// </summary>
        /// <remarks>
        /// See <see href="https://msdn.microsoft.com/en-us/library/dwhawy9k.aspx"/>
        /// </remarks>
        public string PanStringFormat = "F3";

        /// <summary>
        /// Format specifier for converting tilt value to a string.
        /// </summary>
        /// <remarks>
        /// See <see href="https://msdn.microsoft.com/en-us/library/dwhawy9k.aspx"/>
        /// </remarks>
        public string TiltStringFormat = "F3";

        /// <summary>
        /// Format specifier for converting zoom value to a string.
        /// </summary>
        /// <remarks>
        /// See <see href="https://msdn.microsoft.com/en-us/library/dwhawy9k.aspx"/>
        /// </remarks>
        public string ZoomStringFormat = "F3";

        #region Constructors

        public PtzSpeed()
        {
        }

        public PtzSpeed(PtzSpeed ptzSpeed)
        {
            // The vectors are rebuilt as new instances. The format strings are not carried over,
            // so the copy gets the "F3" defaults.
            _panTilt = ptzSpeed.HasPanTilt ? new Vector2D(ptzSpeed.PanTilt) : null;
            _zoom = ptzSpeed.HasZoom ? new Vector1D(ptzSpeed.Zoom) : null;
        }

        public PtzSpeed(Vector2D panTilt, Vector1D zoom)
        {
            // The given vector instances are stored as they are, so later changes to them show
            // through this speed.
            _panTilt = panTilt;
            _zoom = zoom;
        }

        public PtzSpeed(bool hasPanTilt, double pan, double tilt, bool hasZoom, double zoom)
        {
            _panTilt = hasPanTilt ? new Vector2D(pan, tilt) : null;
            _zoom = hasZoom ? new Vector1D(zoom) : null;
        }

        #endregion

        #region ICloneable Members

        /// <summary>Returns a clone of the current object.</summary>
        public virtual object Clone()
        {
            return new PtzSpeed(this);
        }

        #endregion

        /// <summary>Returns a string that represents the current object.</summary>
        public override string ToString()
        {
            if (Logger.LogLevel >= Logger.LogLevels.Verbose)
                return string.Format("{0}( {1} )", DefaultTag, EncodeArguments());

            return EncodeArguments();
        }

        #region Data Members

        /// <summary>Has the pan/tilt value been set?</summary>
        public bool HasPanTilt { get { return _panTilt != null; } }

        /// <summary>
        /// Pan and tilt speeds in <i>units per second</i>.
        /// Either of the speeds might be <c>NaN</c>. For example: <c>(NaN, 3.14)</c>.
        /// </summary>
        public Vector2D PanTilt
        {
            get { return _panTilt; }
            // The setter stores a new Vector2D built from the value, not the value itself.
            // Assigning null unsets pan/tilt.
            set { _panTilt = value == null ? null : new Vector2D(value); }
        }

        /// <summary>Has the zoom value been set?</summary>
        public bool HasZoom { get { return _zoom != null; } }

        /// <summary>
        /// Zoom speed in <i>units per second</i>.
        /// </summary>
        public Vector1D Zoom
        {
            get { return _zoom; }
            // Works like the PanTilt setter: a new Vector1D is stored, and null unsets zoom.
            set { _zoom = value == null ? null : new Vector1D(value); }
        }
        #endregion

        #region XML Encoding and Decoding

        /// <summary>
        /// Encode the current object into an XML node, and add it to the parent node.
        /// </summary>
        /// <param name="parentNode">The parent (or owner) node.</param>
        /// <param name="tagName">The node tag.</param>
        public void Encode(MyXmlNode parentNode, string tagName = null)
        {
            // Create a node for the current object and tag it.
            var node = new MyXmlNode(tagName != null ? tagName : DefaultTag);

            // Add each member as a child node to the aforementioned node.
            if (_panTilt != null) _panTilt.Encode(node, TagPanTilt);
            if (_zoom != null) _zoom.Encode(node, TagZoom);

            // Add the aforementioned node to the parent node.
            parentNode.AddChild(node);
        }

        /// <summary>
        /// Decode a node (and all its child nodes) into a new object.
        /// If the node and/or its child are invalid, <c>null</c> may be returned.
        /// If <paramref name="tagName"/> is non-empty, it must match the node name.
        /// </summary>
        public static PtzSpeed Decode(MyXmlNode node, string tagName = null)
        {
            // If node==null, or the tags don't match, or both data members are invalid return null...
            if (node == null || (!string.IsNullOrEmpty(tagName) && node.Name != tagName))
                return null;

            // Each part is decoded on its own, and a part that fails to decode stays null.
            var panTilt = Vector2D.Decode(node.GetChild(TagPanTilt), TagPanTilt);
            var zoom = Vector1D.Decode(node.GetChild(TagZoom), TagZoom);

            // The whole result is null only when neither part decodes.
            if (panTilt == null && zoom == null)
                return null;

            // Create and return new object from the decoded data members.
            return new PtzSpeed(panTilt, zoom);
        }

        #endregion

        /// <summary>Get the arguments.</summary>
        public Arguments Arguments
        {
            get
            {
                var arguments = new List<KeyValuePair<string, string>>();

                if (HasPanTilt)
                {
                    // Both axes are written whenever pan/tilt is set, including a NaN axis. F3
                    // rounds to three decimals in the current culture, so 1.23456 gives "1.235".
                    arguments.Add(new KeyValuePair<string, string>(KeyPan, PanTilt.X.ToString(PanStringFormat)));
                    arguments.Add(new KeyValuePair<string, string>(KeyTilt, PanTilt.Y.ToString(TiltStringFormat)));
                }

                if (HasZoom)
                    arguments.Add(new KeyValuePair<string, string>(KeyZoom, Zoom.X.ToString(ZoomStringFormat)));

                return new Arguments(arguments);
            }
        }

        /// <summary>Encode the arguments. Returns an empty string <c>""</c> if there are no arguments.</summary>
        public string EncodeArguments() { return Arguments.ToString(); }

        /// <summary>Encode the arguments from another object, that supports arguments.</summary>
        public static string EncodeArguments(PtzSpeed speed)
        {
            // A null speed gives the literal "(null)" instead of throwing.
            return speed != null ? speed.EncodeArguments() : "(null)";
        }

        /// <summary>Decode arguments to a new object.</summary>
        public static PtzSpeed DecodeArguments(string encoded)
        {
            return DecodeArguments(Arguments.Decode(encoded));
        }

        /// <summary>Decode arguments to a new object.</summary>
        public static PtzSpeed DecodeArguments(Arguments arguments)
        {
            if (arguments == null)
                return null;

            // Get the pan and tilt speed.
            string strPanSpeed = arguments.GetValue(KeyPan);
            double panSpeed = 0;
            bool hasPanSpeed = !string.IsNullOrEmpty(strPanSpeed) && new ValueString(strPanSpeed).TryToDouble(out panSpeed);

            string strTiltSpeed = arguments.GetValue(KeyTilt);
            double tiltSpeed = 0;
            bool hasTiltSpeed = !string.IsNullOrEmpty(strTiltSpeed) && new ValueString(strTiltSpeed).TryToDouble(out tiltSpeed);

            string strZoomSpeed = arguments.GetValue(KeyZoom);
            double zoomSpeed = 0;
            bool hasZoomSpeed = !string.IsNullOrEmpty(strZoomSpeed) && new ValueString(strZoomSpeed).TryToDouble(out zoomSpeed);

            // Pan and tilt are kept only as a pair. A pan speed without a valid tilt speed is
            // dropped.
            Vector2D panTilt = hasPanSpeed && hasTiltSpeed ? new Vector2D(panSpeed, tiltSpeed) : null;
            Vector1D zoom = hasZoomSpeed ? new Vector1D(zoomSpeed) : null;

            // Unlike PtzPreset.DecodeArguments, an empty result here is null rather than an empty
            // object.
            if (panTilt == null && zoom == null)
                return null;

            return new PtzSpeed(panTilt, zoom);
        }

        /// <summary>
        /// Convert from generic space to the GUI space.
        /// </summary>
        public PtzSpeed ConvertFromGenericToGuiSpeed()
        {
            Vector2D panTilt = null;
            if (HasPanTilt)
            {
                // Each axis goes through its own GuiSpace speed converter. Unset parts stay unset,
                // and a new object is returned while this one is left unchanged.
                panTilt = new Vector2D(
                    GuiSpace.Pan.Speed.ConvertFromGeneric(PanTilt.X),
                    GuiSpace.Tilt.Speed.ConvertFromGeneric(PanTilt.Y)
                    );
            }

            Vector1D zoom = null;
            if (HasZoom)
                zoom = new Vector1D(GuiSpace.Zoom.Speed.ConvertFromGeneric(Zoom.X));

            return new PtzSpeed(panTilt, zoom);
        }

        /// <summary>
        /// Convert from generic space to the GUI space.
        /// </summary>
        public static PtzSpeed ConvertFromGenericToGuiSpeed(PtzSpeed genericSpeed)
        {
            // A null speed passes through as null.
            return genericSpeed != null ? genericSpeed.ConvertFromGenericToGuiSpeed() : null;
        }

        /// <summary>
        /// Convert from the GUI space to generic space.
        /// </summary>
        public PtzSpeed ConvertFromGuiToGenericSpeed()
        {
            Vector2D panTilt = null;
            if (HasPanTilt)
            {
                // Same structure as ConvertFromGenericToGuiSpeed, but each axis goes through
                // ConvertToGeneric.
                panTilt = new Vector2D(
                    GuiSpace.Pan.Speed.ConvertToGeneric(PanTilt.X),
                    GuiSpace.Tilt.Speed.ConvertToGeneric(PanTilt.Y)
                    );
            }

            Vector1D zoom = null;
            if (HasZoom)
                zoom = new Vector1D(GuiSpace.Zoom.Speed.ConvertToGeneric(Zoom.X));
            return new PtzSpeed(panTilt, zoom);
        }

        /// <summary>
        /// Convert from the GUI space to generic space.
        /// </summary>
        public static PtzSpeed ConvertFromGuiToGenericSpeed(PtzSpeed guiSpeed)
        {
            // A null speed passes through as null.
            return guiSpeed != null ? guiSpeed.ConvertFromGuiToGenericSpeed() : null;
        }
    }
}
