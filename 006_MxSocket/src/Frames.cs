using System;
using System.Collections.Generic;

namespace MxSocket
{
    /// <summary>
    /// The ordered frames of one Pdu. Pdu, FramesString and PduString clone it through Clone, which
    /// copies every frame and its data block, so a clone shares nothing with the original.
    /// </summary>
    public class Frames : List<Frame>, ICloneable
    {
    #region === (constructor) =============================================================

        public Frames()
        {
        }

    #endregion


    #region === ICloneable ================================================================

        public virtual object Clone()
        {
            Frames frames = new Frames();
            foreach (Frame frame in this)
            {
                // A null entry stays null in the copy.
                frames.Add((frame != null) ? (frame.Clone() as Frame) : null);
            }
            return frames;
        }

    #endregion
    }
}
