using System;
using System.Text;

namespace GARTETRO
{
	/// <summary>
	/// The firmware family of a device model: models of one family run the same firmware, so
	/// devices are upgraded together only when their families match. The family is the model name
	/// without our brand in front, up to and including its first part that holds a digit (the
	/// parts being separated by spaces, '-', '_' or '/'), in upper case: "CAM-1000-IR" and "Cam
	/// 1000 PTZ" give "CAM-1000" and "CAM 1000". An empty model name gives an empty family.
	/// </summary>
	public class FirmwareModel
	{
		private static readonly char[] Separators = new char[] { ' ', '-', '_', '/' };

		private string _modelName;
		private string _family;

		public FirmwareModel(string modelName)
		{
			_modelName = modelName ?? "";
			_family = GetFamily(_modelName);
		}

		/// <summary>
		/// The model name given.
		/// </summary>
		public string ModelName
		{
			get { return _modelName; }
		}

		/// <summary>
		/// True when the model has a family, i.e. its firmware can be told.
		/// </summary>
		public bool HasFamily()
		{
			return !string.IsNullOrEmpty(_family);
		}

		/// <summary>
		/// The firmware family.
		/// </summary>
		public override string ToString()
		{
			return _family;
		}

		private static string GetFamily(string modelName)
		{
			string name = RemoveBrand(modelName.Trim());

			StringBuilder family = new StringBuilder();
			int start = 0;
			while (start < name.Length)
			{
				int end = name.IndexOfAny(Separators, start);
				if (end < 0)
				{
					end = name.Length;
				}
				string part = name.Substring(start, end - start);
				family.Append(part);
				if (HasDigit(part) || end == name.Length)
				{
					break;
				}
				// The separator is kept, so "CAM-1000" stays "CAM-1000".
				family.Append(name[end]);
				start = end + 1;
			}
			return family.ToString().Trim(Separators).ToUpperInvariant();
		}

		private static string RemoveBrand(string modelName)
		{
			if (Program.Options == null)
			{
				return modelName;
			}
			foreach (string brand in Program.Options.OurBrands)
			{
				if (!string.IsNullOrEmpty(brand) && modelName.Length > brand.Length + 1 &&
					modelName.StartsWith(brand, StringComparison.OrdinalIgnoreCase) && modelName[brand.Length] == ' ')
				{
					return modelName.Substring(brand.Length + 1).Trim();
				}
			}
			return modelName;
		}

		private static bool HasDigit(string text)
		{
			foreach (char c in text)
			{
				if (char.IsDigit(c))
				{
					return true;
				}
			}
			return false;
		}
	}
}
