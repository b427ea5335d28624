/*
 * Holds an X/Y pair of doubles in which NaN marks a component as absent, so each axis can be set
 * or missing on its own. ToString picks a compact or verbose form from the global log level.
 * Encode writes only the non-NaN components as X and Y children, and Decode rebuilds the pair with
 * NaN for each missing child.
 */
using System;
using LogLevel = Obnenex.SystemLog.LogLevels;

namespace Obnenex
{
    public class Vector2D : ICloneable
    {
        private double m_x = 0.0;
        private double m_y = 0.0;

        public Vector2D()
        {
            this.m_x = 0.0;
            this.m_y = 0.0;
        }

        public Vector2D(double x, double y)
        {
            this.m_x = x;
            this.m_y = y;
        }

        public Vector2D(Vector2D vector2D)
        {
            this.m_x = vector2D.m_x;
            this.m_y = vector2D.m_y;
        }

        public virtual object Clone()
        {
            return new Vector2D(this);
        }

        public override string ToString()
        {
            if (Obnenex.SystemLog.LogLevel < LogLevel.Hardware)
            {
                string x = !double.IsNaN(this.m_x) ? string.Format("x={0}", this.m_x.ToString("N3")) : "";
                string y = !double.IsNaN(this.m_y) ? string.Format("y={0}", this.m_y.ToString("N3")) : "";
                // The ", " separator appears only when both parts are non-empty; e.g. X=1.5 and
                // Y=NaN give "x=1.500", and both NaN give an empty string.
                return string.Format("{0}{1}{2}", x, ((x.Length <= 0) || (y.Length <= 0) ? "" : ", "), y);
            }
            // At Hardware level and above both axes always appear, with "(NaN)" in place of an
            // absent one.
            string x1 = !double.IsNaN(this.m_x) ? this.m_x.ToString("N3") : "(NaN)";
            string y1 = !double.IsNaN(this.m_y) ? this.m_y.ToString("N3") : "(NaN)";
            return string.Format("Vector2D( {0}, {1} )", x1, y1);
        }

        public bool HasX { get { return !double.IsNaN(this.m_x); } }
        public bool HasY { get { return !double.IsNaN(this.m_y); } }

        public double X { get { return this.m_x; } set { this.m_x = value; } }
        public double Y { get { return this.m_y; } set { this.m_y = value; } }

        public const string DefaultTag = "Vector2D";
        public const string TagX = "X";
        public const string TagY = "Y";

        /// <summary>
        /// Unlike Vector1D.Encode, tagName has no default argument, but passing null still selects
        /// DefaultTag.
        /// </summary>
        public void Encode(MyXmlNode parentNode, string tagName)
        {
            MyXmlNode child = new MyXmlNode((tagName != null) ? tagName : DefaultTag);
            if (!double.IsNaN(this.m_x))
            {
                MyXmlNode xNode = new MyXmlNode(TagX);
                xNode.Value = this.m_x.ToString();
                child.AddChild(xNode);
            }
            if (!double.IsNaN(this.m_y))
            {
                MyXmlNode yNode = new MyXmlNode(TagY);
                yNode.Value = this.m_y.ToString();
                child.AddChild(yNode);
            }
            parentNode.AddChild(child);
        }

        /// <summary>
        /// Each axis is decoded on its own: a missing child leaves that axis NaN, while a child
        /// whose value fails to parse makes the method return null even if the other axis is valid.
        /// </summary>
        public static Vector2D Decode(MyXmlNode node, string tagName)
        {
            if (node == null || (!string.IsNullOrEmpty(tagName) && (node.Name != tagName)))
            {
                return null;
            }
            MyXmlNode child = node.GetChild(TagX);
            double result = double.NaN;
            if (child != null)
            {
                if (!new ValueString(child.Value).TryToDouble(out result))
                {
                    return null;
                }
            }
            MyXmlNode childY = node.GetChild(TagY);
            double resultY = double.NaN;
            if (childY != null)
            {
                if (!new ValueString(childY.Value).TryToDouble(out resultY))
                {
                    return null;
                }
            }
            return new Vector2D(result, resultY);
        }
    }
}
