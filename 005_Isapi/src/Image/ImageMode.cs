using System;
using System.Collections.Generic;
using Obnenex;

namespace Isapi.Image
{
	/// <summary>
	/// One image mode of a video input (a scene preset such as indoor or outdoor) with its image
	/// adjustment levels; it is only read from the device.
	/// </summary>
	public class ImageMode
	{
		public const string XmlTag = "ImageMode";
		const string XmlTag_type = "type";
		const string XmlTag_brightnessLevel = "brightnessLevel";
		const string XmlTag_contrastLevel = "contrastLevel";
		const string XmlTag_sharpnessLevel = "sharpnessLevel";
		const string XmlTag_saturationLevel = "saturationLevel";
		const string XmlTag_hueLevel = "hueLevel";
		const string XmlTag_deNoiseLevel = "deNoiseLevel";

		/// <summary>
		/// Values the device reports; nothing here checks against this list.
		/// </summary>
		public static readonly List<string> Type_EnumList = new List<string>{
			"standard",
			"indoor",
			"outdoor",
			"dimLight",
		};

		public string type = null;
		/// <summary>
		/// The levels have no spare value meaning "absent", so each has flag records whether its
		/// level was received.
		/// </summary>
		public bool hasBrightnessLevel = false;
		public int brightnessLevel = 0;
		public bool hasContrastLevel = false;
		public int contrastLevel = 0;
		public bool hasSharpnessLevel = false;
		public int sharpnessLevel = 0;
		public bool hasSaturationLevel = false;
		public int saturationLevel = 0;
		public bool hasHueLevel = false;
		public int hueLevel = 0;
		public bool hasDeNoiseLevel = false;
		public int deNoiseLevel = 0;

		public static ImageMode Decode(MyXmlNode node)
		{
			ImageMode data = null;

			if (node != null && node.Name == XmlTag)
			{
				data = new ImageMode();

				node.TryGetString("/" + XmlTag_type, out data.type);
				data.hasBrightnessLevel = node.TryGetInt("/" + XmlTag_brightnessLevel, out data.brightnessLevel);
				data.hasContrastLevel = node.TryGetInt("/" + XmlTag_contrastLevel, out data.contrastLevel);
				data.hasSharpnessLevel = node.TryGetInt("/" + XmlTag_sharpnessLevel, out data.sharpnessLevel);
				data.hasSaturationLevel = node.TryGetInt("/" + XmlTag_saturationLevel, out data.saturationLevel);
				data.hasHueLevel = node.TryGetInt("/" + XmlTag_hueLevel, out data.hueLevel);
				data.hasDeNoiseLevel = node.TryGetInt("/" + XmlTag_deNoiseLevel, out data.deNoiseLevel);
			}

			return data;
		}
	}
}
