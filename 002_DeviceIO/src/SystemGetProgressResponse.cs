/*
 * Carries an integer progress value for the GetProgress command. Encode writes it as a Progress
 * child, and the static Decode reads it back into a new instance.
 */
using System;
using Obnenex;

namespace DeviceIO
{
	/// <summary>
    /// System response GetProgress 
    /// </summary>
    public class SystemGetProgressResponse : SystemResponse
    {
        private const string TagProgress= "Progress";

        private int _progress;


        /// <summary>
        /// No range is enforced, so any int, negative included, is stored.
        /// </summary>
        public SystemGetProgressResponse(int progress)
            : base(SystemGetProgressCommand.Function, 0, null, null)
        {
            _progress = progress;
        }

        public override string ArgumentsString
        {
            get
            {
                return string.Format("{0}", _progress);
            }
        }

        public int Progress
        {
            get
            {
                return _progress;
            }
        }


        public override MyXmlNode Encode(Log log = null)
		{
			MyXmlNode responseNode= base.Encode( log );

			responseNode.AddChild( new MyXmlNode(TagProgress, _progress.ToString()) );

			return responseNode;
		}


        public static Obnenex.Response Decode(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog)
		{
			int progress= 0;

			// A missing node leaves 0. Non-numeric text, or a value beyond int range such as
			// "3000000000", makes int.Parse throw; the exception is swallowed and the result is
			// also 0.
			MyXmlNode progressNode= responseNode.GetChild(TagProgress);
			if( progressNode != null )
			{
				try
				{
					progress= int.Parse(progressNode.Value);
				}
				catch( Exception )
				{
				}
			}

            SystemGetProgressResponse response = new SystemGetProgressResponse(progress);

			return response;
		}
    }
}
