using System;
using System.Collections.Generic;
using Math = System.Math;
using Logger = Obnenex.SystemLog;


namespace Obnenex
{
    /// <summary>
    /// A pan/tilt/zoom position or difference with each part optional. An unset part is a null
    /// vector, and HasPanTilt and HasZoom only test for null. The same type holds positions,
    /// translations and Subtract results.
    /// </summary>
    public class PtzVector : ICloneable
    {
        public const string DefaultTag = "PtzVector";
        public const string Tag = DefaultTag;
        /// <summary>XML node tag for pan and tilt vector.</summary>
        public const string TagPanTilt = "PanTilt";
        /// <summary>XML node tag for pan vector.</summary>
        public const string TagPan = "Pan";
        /// <summary>XML node tag for tilt vector.</summary>
        public const string TagTilt = "Tilt";
        /// <summary>XML node tag for zoom vector.</summary>
        public const string TagZoom = "Zoom";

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

        public PtzVector()
        {
        }

        public PtzVector(PtzVector ptzVector)
        {
            // The vectors are rebuilt as new instances. The format strings are not carried over,
            // so the copy gets the "F3" defaults.
            _panTilt = ptzVector.HasPanTilt ? new Vector2D(ptzVector.PanTilt) : null;
            _zoom = ptzVector.HasZoom ? new Vector1D(ptzVector.Zoom) : null;
        }

        public PtzVector(Vector2D panTilt, Vector1D zoom)
        {
            // The given vector instances are stored as they are, so later changes to them show
            // through this vector.
            _panTilt = panTilt;
            _zoom = zoom;
        }

        public PtzVector(bool hasPanTilt, double pan, double tilt, bool hasZoom, double zoom)
        {
            _panTilt = hasPanTilt ? new Vector2D(pan, tilt) : null;
            _zoom = hasZoom ? new Vector1D(zoom) : null;
        }

        #endregion

        #region ICloneable Members

        /// <summary>Returns a clone of the current object.</summary>
        public virtual object Clone()
        {
            return new PtzVector(this);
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
        /// Pan and/or tilt vector. The axes might be set individually.
        /// For example: <c>(NaN, 3.14)</c> or <c>(0.0, NaN)</c>.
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
        /// Zoom vector. The zoom axis might be omitted.
        /// For example: <c>(NaN)</c>.
        /// </summary>
        public Vector1D Zoom
        {
            get { return _zoom; }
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
        public static PtzVector Decode(MyXmlNode node, string tagName = null)
        {
            // If node==null, or the tags don't match, or both data members are invalid return null...
            if (node == null || (!string.IsNullOrEmpty(tagName) && node.Name != tagName))
                return null;

            // Each part is decoded on its own. A part that fails to decode stays null, and only
            // when both fail is the result null.
            var panTilt = Vector2D.Decode(node.GetChild(TagPanTilt), TagPanTilt);
            var zoom = Vector1D.Decode(node.GetChild(TagZoom), TagZoom);

            if (panTilt == null && zoom == null)
                return null;

            // Create and return new object from the decoded data members.
            return new PtzVector(panTilt, zoom);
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
                    // The argument keys reuse the XML tags "Pan", "Tilt" and "Zoom", not
                    // PtzSpeed's "PanSpeed" style keys. A speed argument string therefore does not
                    // decode as a vector. F3 rounds to three decimals in the current culture.
                    arguments.Add(new KeyValuePair<string, string>(TagPan, PanTilt.X.ToString(PanStringFormat)));
                    arguments.Add(new KeyValuePair<string, string>(TagTilt, PanTilt.Y.ToString(TiltStringFormat)));
                }

                if (HasZoom)
                    arguments.Add(new KeyValuePair<string, string>(TagZoom, Zoom.X.ToString(ZoomStringFormat)));

                return new Arguments(arguments);
            }
        }

        /// <summary>Encode the arguments. Returns an empty string <c>""</c> if there are no arguments.</summary>
        public string EncodeArguments() { return Arguments.ToString(); }

        /// <summary>Encode the arguments from another object, that supports arguments.</summary>
        public static string EncodeArguments(PtzSpeed speed)
        {
            return speed != null ? speed.EncodeArguments() : "(null)";
        }

        /// <summary>Decode arguments to a new object.</summary>
        public static PtzVector DecodeArguments(string encoded)
        {
            return DecodeArguments(Arguments.Decode(encoded));
        }

        /// <summary>Decode arguments to a new object.</summary>
        public static PtzVector DecodeArguments(Arguments arguments)
        {
            if (arguments == null)
                return null;

            // Get the pan, tilt and zoom.
            string strPan = arguments.GetValue(TagPan);
            double pan = 0;
            bool hasPan = !string.IsNullOrEmpty(strPan) && new ValueString(strPan).TryToDouble(out pan);

            string strTilt = arguments.GetValue(TagTilt);
            double tilt = 0;
            bool hasTilt = !string.IsNullOrEmpty(strTilt) && new ValueString(strTilt).TryToDouble(out tilt);

            string strZoom = arguments.GetValue(TagZoom);
            double zoom = 0;
            bool hasZoom = !string.IsNullOrEmpty(strZoom) && new ValueString(strZoom).TryToDouble(out zoom);

            // Pan and tilt are kept only as a pair. A pan value without a valid tilt value is
            // dropped.
            Vector2D panTilt = hasPan && hasTilt ? new Vector2D(pan, tilt) : null;
            Vector1D zoomV = hasZoom ? new Vector1D(zoom) : null;

            // Unlike PtzPreset.DecodeArguments, an empty result here is null.
            if (panTilt == null && zoomV == null)
                return null;

            return new PtzVector(panTilt, zoomV);
        }

        /// <summary>
        /// Convert from generic space to the GUI space.
        /// </summary>
        public PtzVector ConvertFromGenericToGuiPosition(bool forcePositive = false)
        {
            Vector2D panTilt = null;
            if (HasPanTilt)
            {
                // forcePositive is passed to the pan and tilt converters only. The zoom converter
                // takes no such flag.
                panTilt = new Vector2D(
                    GuiSpace.Pan.Position.ConvertFromGeneric(PanTilt.X, forcePositive),
                    GuiSpace.Tilt.Position.ConvertFromGeneric(PanTilt.Y, forcePositive)
                    );
            }

            Vector1D zoom = null;
            if (HasZoom)
                zoom = new Vector1D(GuiSpace.Zoom.Position.ConvertFromGeneric(Zoom.X));

            return new PtzVector(panTilt, zoom);
        }

        /// <summary>
        /// Convert from generic space to the GUI space.
        /// </summary>
        public static PtzVector ConvertFromGenericToGuiPosition(PtzVector genericPosition, bool forcePositive = false)
        {
            // A null position passes through as null.
            return genericPosition != null ? genericPosition.ConvertFromGenericToGuiPosition(forcePositive) : null;
        }

        /// <summary>
        /// Convert from the GUI space to generic space.
        /// </summary>
        public PtzVector ConvertFromGuiToGenericPosition(bool forcePositive = false)
        {
            Vector2D panTilt = null;
            if (HasPanTilt)
            {
                // Same structure as ConvertFromGenericToGuiPosition, but each axis goes through
                // ConvertToGeneric. forcePositive again reaches pan and tilt only.
                panTilt = new Vector2D(
                    GuiSpace.Pan.Position.ConvertToGeneric(PanTilt.X, forcePositive),
                    GuiSpace.Tilt.Position.ConvertToGeneric(PanTilt.Y, forcePositive)
                    );
            }

            Vector1D zoom = null;
            if (HasZoom)
                zoom = new Vector1D(GuiSpace.Zoom.Position.ConvertToGeneric(Zoom.X));
            return new PtzVector(panTilt, zoom);
        }

        /// <summary>
        /// Convert from the GUI space to generic space.
        /// </summary>
        public static PtzVector ConvertFromGuiToGenericPosition(PtzVector guiPosition, bool forcePositive = false)
        {
            return guiPosition != null ? guiPosition.ConvertFromGuiToGenericPosition(forcePositive) : null;
        }

        /// <summary>
        /// Convert from generic space to the GUI space.
        /// </summary>
        public PtzVector ConvertFromGenericToGuiTranslation()
        {
            Vector2D panTilt = null;
            if (HasPanTilt)
            {
                // Uses the Translation converters instead of the Position ones, and takes no
                // forcePositive.
                panTilt = new Vector2D(
                    GuiSpace.Pan.Translation.ConvertFromGeneric(PanTilt.X),
                    GuiSpace.Tilt.Translation.ConvertFromGeneric(PanTilt.Y)
                    );
            }

            Vector1D zoom = null;
            if (HasZoom)
                zoom = new Vector1D(GuiSpace.Zoom.Translation.ConvertFromGeneric(Zoom.X));

            return new PtzVector(panTilt, zoom);
        }

        /// <summary>
        /// Convert from generic space to the GUI space.
        /// </summary>
        public static PtzVector ConvertFromGenericToGuiTranslation(PtzVector genericTranslation)
        {
            return genericTranslation != null ? genericTranslation.ConvertFromGenericToGuiTranslation() : null;
        }

        /// <summary>
        /// Convert from the GUI space to generic space.
        /// </summary>
        public PtzVector ConvertFromGuiToGenericTranslation()
        {
            Vector2D panTilt = null;
            if (HasPanTilt)
            {
                // Same structure as ConvertFromGenericToGuiTranslation, but each axis goes through
                // ConvertToGeneric.
                panTilt = new Vector2D(
                    GuiSpace.Pan.Translation.ConvertToGeneric(PanTilt.X),
                    GuiSpace.Tilt.Translation.ConvertToGeneric(PanTilt.Y)
                    );
            }

            Vector1D zoom = null;
            if (HasZoom)
                zoom = new Vector1D(GuiSpace.Zoom.Translation.ConvertToGeneric(Zoom.X));
            return new PtzVector(panTilt, zoom);
        }

        /// <summary>
        /// Convert from the GUI space to generic space.
        /// </summary>
        public static PtzVector ConvertFromGuiToGenericTranslation(PtzVector guiTranslation)
        {
            return guiTranslation != null ? guiTranslation.ConvertFromGuiToGenericTranslation() : null;
        }

        /// <summary>
        /// Subtract PTZ vectors.
        /// </summary>
        public PtzVector Subtract(PtzVector ptzVector)
        {
            return Subtract(this, ptzVector);
        }

        /// <summary>
        /// Subtract PTZ vectors.
        /// </summary>
        public static PtzVector Subtract(PtzVector ptzVector1, PtzVector ptzVector2)
        {
            // A null on either side gives null.
            if (ptzVector1 == null || ptzVector2 == null)
                return null;

            Vector2D panTilt = null;
            // An axis appears in the result only when both inputs have it. For example, (10, 5)
            // with zoom 2 minus (3, 1) with no zoom gives (7, 4) with no zoom. The result is a new
            // object and may have neither part.
            if (ptzVector1.HasPanTilt && ptzVector2.HasPanTilt)
            {
                panTilt = new Vector2D(
                    ptzVector1.PanTilt.X - ptzVector2.PanTilt.X,
                    ptzVector1.PanTilt.Y - ptzVector2.PanTilt.Y
                    );
            }

            Vector1D zoom = null;
            if (ptzVector1.HasZoom && ptzVector2.HasZoom)
                zoom = new Vector1D(ptzVector1.Zoom.X - ptzVector2.Zoom.X);

            return new PtzVector(panTilt, zoom);
        }

        /// <summary>
        /// Check if PTZ vectors are equal, within a range, taking axes into account.
        /// </summary>
        public bool Equals(PtzVector ptzVector, PtzVector epsilon)
        {
            return Equals(this, ptzVector, epsilon);
        }

        /// <summary>
        /// Check if PTZ vectors are equal, within a range, taking axes into account.
        /// </summary>
        public static bool Equals(PtzVector ptzVector1, PtzVector ptzVector2, PtzVector epsilon)
        {
            var delta = Subtract(ptzVector1, ptzVector2);

            if (delta == null)
                return ptzVector1 == null && ptzVector2 == null;

            // The following statements use try-catch, because exceptions may occur.
            if (delta.HasPanTilt)
            {
                // If epsilon or its pan/tilt is null, reading it throws, and the empty catch
                // leaves pan and tilt unchecked.
                try
                {
                    // Each axis is checked on its own against the matching epsilon axis. A delta
                    // of (0.02, -0.5) with epsilon (0.05, 0.1) passes on pan and fails on tilt. A
                    // NaN delta never compares greater, so that axis passes.
                    if (Math.Abs(delta.PanTilt.X) > epsilon.PanTilt.X) return false;
                    if (Math.Abs(delta.PanTilt.Y) > epsilon.PanTilt.Y) return false;
                }
                catch { }
            }

            // An axis missing from either input was dropped by Subtract, so it is never compared.
            if (delta.HasZoom)
            {
                try
                {
                    // If epsilon has no zoom, the exception is caught and zoom goes unchecked.
                    if (Math.Abs(delta.Zoom.X) > epsilon.Zoom.X) return false;
                }
                catch { }
            }

            // This is reached when every compared axis is within tolerance or was skipped.
            return true;
        }
    }
}
