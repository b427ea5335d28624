/*
 * Maps the SysCap XML element: an optional daylight-saving support flag plus five child capability
 * blocks, each handled by its own class. Encode writes only the parts that are present, and Decode
 * fills them from the matching child elements.
 */
using System;

namespace Isapi
{
	namespace Ipmd
	{
		public class SysCap
		{
			public const string XmlTag = "SysCap";

			private const string XmlTag_isSupportDst = "isSupportDst";
			public bool hasIsSupportDst = false;
			public bool isSupportDst = false;

			public Network.NetworkCap networkCap;
			public IOCap ioCap;
			public SerialCap serialCap;
			public VideoCap videoCap;
			public AudioCap audioCap;

			public static Obnenex.MyXmlNode Encode(SysCap data, Obnenex.MyXmlNode node = null)
			{
				if (node == null) {
					node = new Obnenex.MyXmlNode(XmlTag);
				}
				else {
					node.Name = XmlTag;
				}

				if (data == null) {
					return node;
				}

				// isSupportDst is written as lowercase "true" or "false", and only when
				// hasIsSupportDst is set. Null capability objects are left out.
				if (data.hasIsSupportDst) node.WriteString(string.Format("/{0}", XmlTag_isSupportDst), data.isSupportDst.ToString().ToLower());
				if (data.networkCap != null) node.AddChild(Network.NetworkCap.Encode(data.networkCap));
				if (data.ioCap != null) node.AddChild(IOCap.Encode(data.ioCap));
				if (data.serialCap != null) node.AddChild(SerialCap.Encode(data.serialCap));
				if (data.videoCap != null) node.AddChild(VideoCap.Encode(data.videoCap));
				if (data.audioCap != null) node.AddChild(AudioCap.Encode(data.audioCap));

				return node;
			}

			public static SysCap Decode(Obnenex.MyXmlNode node)
			{
				SysCap data = null;

				if (node != null && node.Name == XmlTag) {
					data = new SysCap();

					// hasIsSupportDst records whether TryGetBool succeeded, so a later Encode
					// writes the flag back only if it was read.
					data.hasIsSupportDst = node.TryGetBool(string.Format("/{0}", XmlTag_isSupportDst), out data.isSupportDst);
					// Each child capability is looked up by its element name and handed to its
					// class's Decode.
					data.networkCap = Network.NetworkCap.Decode(node.GetChild("NetworkCap"));
					data.ioCap = IOCap.Decode(node.GetChild("IOCap"));
					data.serialCap = SerialCap.Decode(node.GetChild(SerialCap.XmlTag));
					data.videoCap = VideoCap.Decode(node.GetChild("VideoCap"));
					data.audioCap = AudioCap.Decode(node.GetChild("AudioCap"));
				}

				return data;
			}
		}
	}
}
