/*
 * Holds one double coordinate in which NaN marks the value as absent, and keeps that rule in text
 * and XML. ToString chooses a compact or verbose form from the global log level. Encode writes an
 * X child only for a non-NaN value, and Decode reads it back as NaN when the child is missing.
 */
using System;
using LogLevel = Obnenex.SystemLog.LogLevels;

namespace Obnenex
{
    public class Vector1D : ICloneable
    {
        private double m_x = 0.0;

        public Vector1D()
        {
            this.m_x = 0.0;
        }

        public Vector1D(Vector1D vector1D)
        {
            this.m_x = vector1D.m_x;
        }

        public Vector1D(double x)
        {
            this.m_x = x;
        }

        public virtual object Clone()
        {
            return new Vector1D(this);
        }

        public override string ToString()
        {
            // Below the Hardware level the compact form is used, and a NaN value yields an empty
            // string; e.g. 2.5 gives "x=2.500".
            if (Obnenex.SystemLog.LogLevel < LogLevel.Hardware)
            {
                return !double.IsNaN(this.m_x) ? string.Format("x={0}", this.m_x.ToString("N3")) : "";
            }
            string x = !double.IsNaN(this.m_x) ? this.m_x.ToString("N3") : "(NaN)";
            return string.Format("Vector1D( {0} )", x);
        }

        public bool HasX { get { return !double.IsNaN(this.m_x); } }
        public double X { get { return this.m_x; } set { this.m_x = value; } }

        public const string DefaultTag = "Vector1D";
        public const string TagX = "X";

        /// <summary>
        /// A null tagName falls back to DefaultTag, and the element is appended even with no X
        /// child.
        /// </summary>
        public void Encode(MyXmlNode parentNode, string tagName = null)
        {
            MyXmlNode child = new MyXmlNode((tagName != null) ? tagName : DefaultTag);
            if (!double.IsNaN(this.m_x))
            {
                MyXmlNode xNode = new MyXmlNode(TagX);
                xNode.Value = this.m_x.ToString();
                child.AddChild(xNode);
            }
            parentNode.AddChild(child);
        }

        public static Vector1D Decode(MyXmlNode node, string tagName = null)
        {
            // A null or empty tagName skips the name check, so any node is accepted.
            if (node == null || (!string.IsNullOrEmpty(tagName) && (node.Name != tagName)))
            {
                return null;
            }
            MyXmlNode child = node.GetChild(TagX);
            double result = double.NaN;
            if (child != null)
            {
                // A present but unparsable X fails the whole decode with null, whereas a missing X
                // becomes NaN.
                if (!new ValueString(child.Value).TryToDouble(out result))
                {
                    return null;
                }
            }
            return new Vector1D(result);
        }
    }
}
