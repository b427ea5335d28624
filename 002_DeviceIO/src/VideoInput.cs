/*
 * Models a device's video inputs as a three-level tree: each VideoInput holds named Encoders, and
 * each Encoder holds named Streams. The tree maps to and from MyXmlNode elements whose value is
 * the name and whose children are the next level down. Encoding runs top down, with each EncodeXml
 * creating its own node and attaching it to the parent it is given. Decoding runs the same way,
 * and each DecodeXml returns null for a node with the wrong tag, so the caller drops it.
 * ImagingGetVideoInputsResponse puts VideoInput nodes directly under the response node, with no
 * wrapper, and reads them back from there.
 */
using System.Text;
using System.Collections.Generic;
using Obnenex;

namespace DeviceIO
{
   public class VideoInput
   {
      public class Encoder
      {
         public const string Tag = "Encoder";

         /// <summary>
         /// Example: two encoders give "{ Encoder( a ), Encoder( b ) }", while a null or empty list
         /// gives an empty string, not "{ }".
         /// </summary>
         public static string EncoderListToString(List<Encoder> encoders)
         {
            StringBuilder sb = new StringBuilder();
            if (encoders != null && encoders.Count > 0)
            {
               sb.Append("{ ");
               for (int i = 0; i < encoders.Count; i++)
               {
                  if (i > 0)
                     sb.Append(", ");
                  sb.Append(encoders[i].ToString());
               }
               sb.Append(" }");
            }
            return sb.ToString();
         }

         public Encoder(string name, List<Stream> streams)
         {
            _name = name;
            _streams = streams;
         }

         /// <summary>
         /// A null name reads as empty, so EncodeXml always writes a string value; ToString uses
         /// the raw field instead.
         /// </summary>
         public string Name { get { return string.IsNullOrEmpty(_name) ? "" : _name; } }
         public List<Stream> Streams { get { return _streams; } }

         public override string ToString()
         {
            StringBuilder sb = new StringBuilder();
            // Example: encoder "main" with one stream "s1" gives "Encoder( main ) { Stream( s1 )
            // }".
            sb.AppendFormat("Encoder( {0} )", _name);
            if (_streams != null && _streams.Count > 0)
               sb.AppendFormat(" {0}", Stream.StreamListToString(_streams));
            return sb.ToString();
         }

         public MyXmlNode EncodeXml(MyXmlNode parentNode)
         {
            // The node is filled with its streams before it is attached to the parent, and then it
            // is returned.
            MyXmlNode node = new MyXmlNode(Tag, Name);
            if (_streams != null && _streams.Count > 0)
            {
               foreach (Stream stream in _streams)
               {
                  stream.EncodeXml(node);
               }
            }
            parentNode.AddChild(node);
            return node;
         }

         public static Encoder DecodeXml(MyXmlNode encoderNode)
         {
            Encoder encoder = null;
            // A node with any other tag yields null, and the callers in this file skip null
            // results.
            if (encoderNode.Name == Tag)
            {
               string name = encoderNode.Value;
               List<Stream> streams = null;
               List<MyXmlNode> streamNodes = encoderNode.GetChildren(Stream.Tag);
               // When no Stream children are found, Streams stays null instead of becoming an
               // empty list, and streams that decode to null are left out.
               if (streamNodes.Count > 0)
               {
                  streams = new List<Stream>();
                  foreach (MyXmlNode streamNode in streamNodes)
                  {
                     Stream stream = Stream.DecodeXml(streamNode);
                     if (stream != null)
                        streams.Add(stream);
                  }
               }
               encoder = new Encoder(name, streams);
            }
            return encoder;
         }

         private string _name;
         private List<Stream> _streams;
      };

      public class Stream
      {
         public const string Tag = "Stream";

         /// <summary>
         /// Uses the same format as the encoder list: "{ Stream( a ), Stream( b ) }", or an empty
         /// string for none.
         /// </summary>
         public static string StreamListToString(List<Stream> streams)
         {
            StringBuilder sb = new StringBuilder();
            if (streams != null && streams.Count > 0)
            {
               sb.Append("{ ");
               for (int i = 0; i < streams.Count; i++)
               {
                  if (i > 0)
                     sb.Append(", ");
                  sb.Append(streams[i].ToString());
               }
               sb.Append(" }");
            }
            return sb.ToString();
         }

         public Stream(string name)
         {
            _name = name;
         }

         public string Name { get { return string.IsNullOrEmpty(_name) ? "" : _name; } }

         public override string ToString()
         {
            return string.Format("Stream( {0} )", _name);
         }

         public MyXmlNode EncodeXml(MyXmlNode parentNode)
         {
            // A stream carries only a name, so its node has no children.
            MyXmlNode node = new MyXmlNode(Tag, Name);
            parentNode.AddChild(node);
            return node;
         }

         public static Stream DecodeXml(MyXmlNode streamNode)
         {
            Stream stream = null;
            if (streamNode.Name == Tag)
            {
               string name = streamNode.Value;
               stream = new Stream(name);
            }
            return stream;
         }

         private string _name;
      };

      public const string Tag = "VideoInput";

      public static string VideoInputListToString(List<VideoInput> videoInputs)
      {
         StringBuilder sb = new StringBuilder();
         if (videoInputs != null && videoInputs.Count > 0)
         {
            sb.Append("{ ");
            for (int i = 0; i < videoInputs.Count; i++)
            {
               if (i > 0)
                  sb.Append(", ");
               sb.Append(videoInputs[i].ToString());
            }
            sb.Append(" }");
         }
         return sb.ToString();
      }

      public VideoInput(string name, List<Encoder> encoders)
      {
         _name = name;
         _encoders = encoders;
      }

      public string Name { get { return string.IsNullOrEmpty(_name) ? "" : _name; } }
      private List<Encoder> Encoders { get { return _encoders; } }

      public override string ToString()
      {
         StringBuilder sb = new StringBuilder();
         // Example: one input "cam" with encoder "main" and stream "s1" gives "VideoInput( cam ) {
         // Encoder( main ) { Stream( s1 ) } }".
         sb.AppendFormat("VideoInput( {0} )", _name);
         if (_encoders != null && _encoders.Count > 0)
            sb.AppendFormat(" {0}", Encoder.EncoderListToString(_encoders));
         return sb.ToString();
      }

      public MyXmlNode EncodeXml(MyXmlNode parentNode)
      {
         MyXmlNode node = new MyXmlNode(Tag, Name);
         if (_encoders != null && _encoders.Count > 0)
         {
            // Encoders are written in list order, and decoding reads them back in document order.
            foreach (Encoder encoder in _encoders)
            {
               encoder.EncodeXml(node);
            }
         }
         parentNode.AddChild(node);
         return node;
      }

      public static VideoInput DecodeXml(MyXmlNode videoInputNode)
      {
         VideoInput videoInput = null;
         if (videoInputNode.Name == Tag)
         {
            string name = videoInputNode.Value;
            List<Encoder> encoders = null;
            List<MyXmlNode> encoderNodes = videoInputNode.GetChildren(Encoder.Tag);
            // An input with no Encoder children decodes with a null encoder list, and encoders
            // that decode to null are dropped.
            if (encoderNodes.Count > 0)
            {
               encoders = new List<Encoder>();
               foreach (MyXmlNode encoderNode in encoderNodes)
               {
                  Encoder encoder = Encoder.DecodeXml(encoderNode);
                  if (encoder != null)
                     encoders.Add(encoder);
               }
            }
            videoInput = new VideoInput(name, encoders);
         }
         return videoInput;
      }

      private string _name;
      private List<Encoder> _encoders;
   }

   public class ImagingGetVideoInputsResponse : ImagingResponse
   {
      /// <summary>
      /// Error code 0 and a null message go to the base, so any response built here reports
      /// success.
      /// </summary>
      public ImagingGetVideoInputsResponse(List<VideoInput> videoInputs)
         : base(ImagingGetVideoInputsCommand.Function, 0, null)
      {
         _videoInputs = videoInputs;
      }

      public override string ArgumentsString
      {
         get
         {
            // Only the first input is shown, with ", ..." added when there are more; no inputs
            // gives null.
            if (_videoInputs == null || _videoInputs.Count == 0)
               return null;
            else if (_videoInputs.Count == 1)
               return string.Format("{0}", _videoInputs[0]);
            else
               return string.Format("{0}, ...", _videoInputs[0]);
         }
      }

      public List<VideoInput> VideoInputs { get { return _videoInputs; } }

      public override MyXmlNode Encode(Log log = null)
      {
         MyXmlNode node = base.Encode(log);
         // A null or empty list writes no VideoInput children, and Decode then returns a null
         // list, so an empty list comes back as null.
         if (_videoInputs != null && _videoInputs.Count > 0)
         {
            foreach (VideoInput videoInput in _videoInputs)
            {
               videoInput.EncodeXml(node);
            }
         }
         return node;
      }

      public static Response Decode(MyXmlNode responseNode)
      {
         List<VideoInput> videoInputs = null;
         // Input nodes are read directly from the response node, and any that VideoInput.DecodeXml
         // rejects are dropped.
         List<MyXmlNode> videoInputNodes = responseNode.GetChildren(VideoInput.Tag);
         if (videoInputNodes != null && videoInputNodes.Count > 0)
         {
            videoInputs = new List<VideoInput>();
            foreach (MyXmlNode videoInputNode in videoInputNodes)
            {
               VideoInput videoInput = VideoInput.DecodeXml(videoInputNode);
               if (videoInput != null)
                  videoInputs.Add(videoInput);
            }
         }
         return new ImagingGetVideoInputsResponse(videoInputs);
      }

      private List<VideoInput> _videoInputs;
   }
}
