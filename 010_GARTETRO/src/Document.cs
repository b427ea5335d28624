/*
 * Holds the list of network devices being edited and moves it to and from disk, as XML (optionally
 * with device parameters and a log, as a snapshot) or as a semicolon-separated CSV. Open and
 * OpenSnapshot pick a reader, set Program.Mode, and on success record the filename and clear
 * Modified. Save, SaveAs and SaveSnapshot pick a writer by extension. Readers and writers share
 * the _devices list through AddDevice and HasDevice, and a device whose IP address is already
 * listed is skipped on load. Removal closes views, stops and disposes each device, and times the
 * steps with the Profiler.
 */
using Obnenex;
using System;
using System.Collections.Generic;
using System.Net;

namespace GARTETRO
{
	/// <summary/>
	public class Document
	{
		// Filename
		private const string UntitledFilename = "Untitled";
		private const string XmlFileExtension = ".xml";
		private const string CsvFileExtension = ".csv";
		/// <summary/>
		public const char CsvSeparator = ';';

		/// <summary/>
		public const string ProfilerName_Close = "Document.Close";

		/// <summary>
		/// Null or empty means untitled; HasFilename tests this, Close sets it back to null, and
		/// only a successful Open, SaveAs or OpenSnapshot sets it.
		/// </summary>
		private string _filename;
		/// <summary>
		/// Set by AddDevice and RemoveDevice, and cleared after a successful load or save and by
		/// Close.
		/// </summary>
		private bool _modified;

		// XML file structure
		/// <summary/>
		public const string XmlRootTag = "GARTETRO";
		/// <summary/>
		public const string XmlDevicesTag = "Devices";
		/// <summary/>
		public const string XmlDeviceTag = "Device";
		private const string xmlIPAddressTag = "IPAddress";
		private const string xmlPortTag = "Port";
		private const string xmlUsernameTag = "Username";
		private const string xmlPasswordTag = "Password";
		private const string xmlForcedOfflineTag = "ForcedOffline";
		private const string xmlDriverTag = "Driver";
		/// <summary>
		/// Same text as xmlNameTag: the driver name is looked up on the Driver child node, while
		/// the device name is looked up on the Device node itself, so the two do not collide.
		/// </summary>
		private const string xmlDriverNameTag = "Name";
		private const string xmlNameTag = "Name";
		private const string xmlModelNameTag = "ModelName";
		private const string xmlProductTypeTag = "ProductType";
		private const string xmlSerialNumberTag = "SerialNumber";
		private const string xmlMacAddressTag = "MacAddress";
		private const string xmlSubnetMaskTag = "SubnetMask";
		private const string xmlDefaultGatewayTag = "DefaultGateway";
		private const string xmlFirmwareVersionTag = "FirmwareVersion";
		private const string xmlStatusTag = "Status";
		private const string xmlParametersTag = "Parameters";
		private const string xmlParameterTag = "Parameter";
		private const string xmlParameterPathAttr = "Path";

		// CSV file header
		private const string CsvFileHeader = "IPAddress;Port;Username;Password;ForcedOffline;"
			+ "Name;ModelName;ProductType;SerialNumber;MacAddress;Status;"
			+ "DriverName;DriverDetails";

		/// <summary>
		/// Devices returns this same list object, so changes made through the property act on the
		/// document directly.
		/// </summary>
		private List<Device> _devices = new List<Device>();
		private bool _modifyAllowed = true;

		/// <summary/>
		public Document()
		{
		}

		/// <summary/>
		public bool HasFilename()
			=> !String.IsNullOrEmpty(_filename);

		/// <summary/>
		public string Filename
		{
			get
			{
				// Turns a null _filename into an empty string, so callers never get null.
				if(!HasFilename())
					return "";
				return _filename;
			}
		}

		/// <summary/>
		public bool Modified
		{
			get { return _modified; }
			set { _modified = value; }
		}

		/// <summary/>
		public bool ModifyAllowed
		{
			get { return _modifyAllowed; }
			set { _modifyAllowed = value; }
		}

		/// <summary/>
		public string Title
		{
			get
			{
				// For example, no filename and Modified true gives "Untitled (Modified)".
				string result = HasFilename() ? Filename : UntitledFilename;
				string modified = Modified ? " (Modified)" : "";
				return result + modified;
			}
		}

		/// <summary/>
		public List<Device> Devices
		{
			get { return _devices; }
		}

		/// <summary/>
		public Device GetDeviceByHandle(int deviceHandle)
		{
			Device device = null;
			try
			{
				// Returns the first device with a matching Handle, or null when none matches or an
				// exception is caught.
				device = _devices.Find(x => x.Handle == deviceHandle);
			}
			catch(Exception)
			{
			}
			return device;
		}

		/// <summary/>
		public Device GetDeviceByIPAddress(string ipAddressString)
		{
			Device device = null;
			try
			{
				device = _devices.Find(x => x.IPAddress.ToString() == ipAddressString);
			}
			catch(Exception)
			{
			}
			return device;
		}

		/// <summary/>
		public void New()
		{
			SystemLog.Info($"Document.New");

			// Close already resets filename, Modified, Mode and the device list, which is all a
			// new document needs.
			Close();
		}

		/// <summary/>
		public bool Open(string filename)
		{
			SystemLog.Info($"Document.Open( {filename} )");

			// GetExtension returns an empty string for a name with no extension, and that case
			// goes to the CSV reader.
			string ext = System.IO.Path.GetExtension(filename);
			bool result = false;

			// Devices are appended to the current list without clearing it; any address already
			// listed is skipped by the readers.
			if(ext.ToLower() == XmlFileExtension)
			{
				Program.Mode = Program.Modes.ReadWrite;
				result = ReadXmlFile(filename);
			}
			else
			{
				Program.Mode = Program.Modes.ReadWrite;
				result = ReadCsvFile(filename);
			}

			// On failure the filename stays as it was, and any devices read before the failure
			// stay in the list.
			if(result)
			{
				_filename = filename;
				_modified = false;
			}

			return result;
		}

		/// <summary/>
		public bool Save()
		{
			// Re-saving through SaveAs picks the format again from the stored name's extension;
			// with no filename nothing is written.
			return HasFilename() ? SaveAs(_filename) : false;
		}

		/// <summary/>
		public bool SaveAs(string filename)
		{
			SystemLog.Info($"Document.SaveAs( {filename} )");

			string ext = System.IO.Path.GetExtension(filename);
			bool result = false;

			// Only ".xml" (in any case) gives XML; ".csv" and every other extension give CSV.
			if(ext.ToLower() == XmlFileExtension)
			{
				result = WriteXmlFile(filename);
			}
			else if(ext.ToLower() == CsvFileExtension)
			{
				result = WriteCsvFile(filename);
			}
			else
			{
				result = WriteCsvFile(filename);
			}

			if(result)
			{
				_filename = filename;
				_modified = false;
			}

			return result;
		}

		/// <summary/>
		public bool SaveSnapshot(string filename, Log log)
		{
			SystemLog.Info($"Document.SaveSnapshot( {filename} )");

			// Writes XML including device parameters and the log, but leaves _filename and
			// Modified unchanged, so the document keeps its own name.
			return WriteXmlFile(filename, true, log);
		}

		/// <summary/>
		public bool OpenSnapshot(string filename)
		{
			SystemLog.Info($"Document.OpenSnapshot( {filename} )");

			// Mode is set before reading and stays Offline even if the read fails.
			Program.Mode = Program.Modes.Offline;
			bool result = ReadXmlFile(filename, true);

			if(result)
			{
				_filename = filename;
				_modified = false;
			}

			return result;
		}

		/// <summary/>
		public void Close()
		{
			SystemLog.Info($"{ProfilerName_Close}");
			string profilerName = ProfilerName_Close;
			// The threshold passed is Profiler_MinElapsedTimeMilliseconds, shared with the removal
			// timers.
			Profiler.Manager.StartTimer(ProfilerName_Close, profilerName, Profiler_MinElapsedTimeMilliseconds);

			RemoveAllDevices();
			_filename = null;
			// Reset after RemoveAllDevices, which sets Modified to true while removing.
			_modified = false;
			Program.Mode = Program.Modes.ReadWrite;

			Profiler.Manager.StopTimer(ProfilerName_Close, profilerName);
		}

		/// <summary>
		/// Returns false when the file cannot be read, the root tag is not XmlRootTag, the Devices
		/// node is missing, a device has no parsable IPAddress, or an exception is thrown.
		/// </summary>
		private bool ReadXmlFile(string filename, bool includeParameters = false)
		{
			SystemLog.Info($"Document.ReadXmlFile( {filename} )");

			bool result = true;

			try
			{
				using(MyXml xml = new MyXml())
				{
					if(xml.ReadFile(filename))
					{
						MyXmlNode rootNode = xml.Root;
						if(rootNode.Name == XmlRootTag)
						{
							MyXmlNode devicesNode = rootNode.GetChild(XmlDevicesTag);
							if(devicesNode != null)
							{
								List<MyXmlNode> deviceNodes = devicesNode.GetChildren(XmlDeviceTag);
								foreach(MyXmlNode deviceNode in deviceNodes)
								{
									IPAddress ipAddress;
									MyXmlNode ipAddressNode = deviceNode.GetChild(xmlIPAddressTag);
									// A bad or missing address ends the loop at once; devices
									// added before it remain in the list.
									if(ipAddressNode == null || !IPAddress.TryParse(ipAddressNode.Value, out ipAddress))
									{
										result = false;
										break;
									}

									// 80 is kept only when the Port node is absent; Int32.TryParse
									// writes 0 on failure, so "<Port>abc</Port>" gives port 0.
									int port = 80;
									MyXmlNode portNode = deviceNode.GetChild(xmlPortTag);
									if(portNode != null)
									{
										Int32.TryParse(portNode.Value, out port);
									}

									string username = "Admin";
									MyXmlNode usernameNode = deviceNode.GetChild(xmlUsernameTag);
									if(usernameNode != null)
									{
										username = usernameNode.Value;
									}

									string password = "1234";
									MyXmlNode passwordNode = deviceNode.GetChild(xmlPasswordTag);
									if(passwordNode != null)
									{
										password = passwordNode.Value;
									}

									bool forcedOffline = false;
									MyXmlNode forcedOfflineNode = deviceNode.GetChild(xmlForcedOfflineTag);
									if(forcedOfflineNode != null)
									{
										// Boolean.TryParse accepts "True" or "false" in any case
										// and writes false for anything else.
										Boolean.TryParse(forcedOfflineNode.Value, out forcedOffline);
									}

									string name = "";
									MyXmlNode nameNode = deviceNode.GetChild(xmlNameTag);
									if(nameNode != null)
									{
										name = nameNode.Value;
									}

									string modelName = "";
									MyXmlNode modelNameNode = deviceNode.GetChild(xmlModelNameTag);
									if(modelNameNode != null)
									{
										modelName = modelNameNode.Value;
									}

									string productType = "";
									MyXmlNode productTypeNode = deviceNode.GetChild(xmlProductTypeTag);
									if(productTypeNode != null)
									{
										productType = productTypeNode.Value;
									}

									string serialNumber = "";
									MyXmlNode serialNumberNode = deviceNode.GetChild(xmlSerialNumberTag);
									if(serialNumberNode != null)
									{
										serialNumber = serialNumberNode.Value;
									}

									string macAddress = "";
									MyXmlNode macAddressNode = deviceNode.GetChild(xmlMacAddressTag);
									if(macAddressNode != null)
									{
										macAddress = macAddressNode.Value;
									}

									IPAddress subnetMask = null;
									MyXmlNode subnetMaskNode = deviceNode.GetChild(xmlSubnetMaskTag);
									if(subnetMaskNode != null)
									{
										// A missing or unparsable mask leaves null, and the device
										// is still loaded.
										try { subnetMask = IPAddress.Parse(subnetMaskNode.Value); }
										catch { }
									}

									IPAddress defaultGateway = null;
									MyXmlNode defaultGatewayNode = deviceNode.GetChild(xmlDefaultGatewayTag);
									if(defaultGatewayNode != null)
									{
										try { defaultGateway = IPAddress.Parse(defaultGatewayNode.Value); }
										catch { }
									}

									string firmwareVersion = "";
									MyXmlNode firmwareVersionNode = deviceNode.GetChild(xmlFirmwareVersionTag);
									if(firmwareVersionNode != null)
									{
										firmwareVersion = firmwareVersionNode.Value;
									}

									string driverName = "";
									Driver.Details driverDetails = null;
									MyXmlNode driverNode = deviceNode.GetChild(xmlDriverTag);
									if(driverNode != null)
									{
										MyXmlNode driverNameNode = driverNode.GetChild(xmlDriverNameTag);
										if(driverNameNode != null)
										{
											driverName = driverNameNode.Value;
										}

										// Details are decoded from the whole Driver node, which
										// may also hold the Name child.
										driverDetails = Driver.Details.DecodeFromXml(driverNode);
									}

									List<Variable> dvars = null;
									if(includeParameters)
									{
										// Only snapshot reads pass includeParameters, matching
										// WriteXmlFile's use of the same flag.
										dvars = GetParameters(deviceNode);
									}

									// Matches through CompareIPAddresses, so a second entry for an
									// address already listed is dropped.
									if(!HasDevice(ipAddress))
									{
										Device device = new Device(name, ipAddress.ToString(), port,
											username, password, forcedOffline, modelName, productType, serialNumber, macAddress,
											subnetMask, defaultGateway, firmwareVersion, driverName, driverDetails, dvars);
										AddDevice(device);
										// Config is loaded from the same Device node only after
										// the device is in the list.
										device.LoadConfigFromXml(deviceNode);
									}
								}
							}
							else
							{
								SystemLog.Error($"Document.ReadXmlFile( {filename} ): Invalid " +
									$"GARTETRO document file");
								result = false;
							}
						}
						else
						{
							SystemLog.Error($"Document.ReadXmlFile( {filename} ): Invalid " +
								$"GARTETRO document file");
							result = false;
						}
					}
					else
					{
						SystemLog.Error($"Document.ReadXmlFile( {filename} ): Read XML file failed");
						result = false;
					}
				}
			}
			catch(Exception e)
			{
				SystemLog.Error($"Document.ReadXmlFile( {filename} ): Exception: {e.Message}");
				result = false;
			}

			return result;
		}

		/// <summary>
		/// The using block disposes the MyXml from GetXml; the result is whatever WriteFile
		/// returns, or false on an exception.
		/// </summary>
		private bool WriteXmlFile(string filename, bool includeParameters = false, Log log = null)
		{
			SystemLog.Info($"Document.WriteXmlFile( {filename} )");

			bool result = true;

			try
			{
				using(MyXml xml = GetXml(includeParameters))
				{
					// Appends the log beside the Devices node under the root; a null log adds
					// nothing.
					AddLog(xml.Root, log);
					result = xml.WriteFile(filename);
				}
			}
			catch(Exception e)
			{
				SystemLog.Error($"Document.WriteXmlFile( {filename} ): Exception: {e.Message}");
				result = false;
			}

			return result;
		}

		/// <summary/>
		public MyXml GetXml(bool includeParameters = false)
		{
			// The caller owns the returned MyXml and must dispose it.
			MyXml xml = new MyXml(XmlRootTag);

			MyXmlNode rootNode = xml.Root;
			MyXmlNode devicesNode = new MyXmlNode(XmlDevicesTag);
			foreach(Device device in _devices)
			{
				MyXmlNode deviceNode = new MyXmlNode(XmlDeviceTag);
				deviceNode.AddChild(new MyXmlNode(xmlIPAddressTag, device.IPAddress.ToString()));
				deviceNode.AddChild(new MyXmlNode(xmlPortTag, device.Port.ToString()));
				deviceNode.AddChild(new MyXmlNode(xmlUsernameTag, device.Username));
				deviceNode.AddChild(new MyXmlNode(xmlPasswordTag, device.Password));
				deviceNode.AddChild(new MyXmlNode(xmlForcedOfflineTag, device.ForcedOffline.ToString()));
				deviceNode.AddChild(new MyXmlNode(xmlNameTag, device.Name));
				deviceNode.AddChild(new MyXmlNode(xmlModelNameTag, device.ModelName));
				deviceNode.AddChild(new MyXmlNode(xmlProductTypeTag, device.ProductType));
				deviceNode.AddChild(new MyXmlNode(xmlSerialNumberTag, device.SerialNumber));
				deviceNode.AddChild(new MyXmlNode(xmlMacAddressTag, device.MacAddress));
				deviceNode.AddChild(new MyXmlNode(xmlSubnetMaskTag, IPUtils.IsValidIPAddress(device.SubnetMask) ? device.SubnetMask.ToString() : ""));
				deviceNode.AddChild(new MyXmlNode(xmlDefaultGatewayTag, IPUtils.IsValidIPAddress(device.DefaultGateway) ? device.DefaultGateway.ToString() : ""));
				deviceNode.AddChild(new MyXmlNode(xmlFirmwareVersionTag, device.FirmwareVersion));
				deviceNode.AddChild(new MyXmlNode(xmlStatusTag, device.StateString));

				// A connected device reports the driver it is actually using; otherwise the
				// configured name is saved.
				string driverName = device.IsConnected() ? device.CurrentDriverName : device.DriverName;
				// The Driver node is written only when it would have a name or details, so a
				// device with neither has no Driver child.
				if(!String.IsNullOrEmpty(driverName) || device.DriverDetails != null)
				{
					MyXmlNode driverNode = new MyXmlNode(xmlDriverTag);
					if(!String.IsNullOrEmpty(driverName))
					{
						driverNode.AddChild(new MyXmlNode(xmlDriverNameTag, driverName));
					}
					if(device.DriverDetails != null)
					{
						Driver.Details.EncodeToXml(device.DriverDetails, driverNode);
					}

					deviceNode.AddChild(driverNode);
				}

				// Parameters are queried from the device at save time, so a disconnected device
				// may add none.
				if(includeParameters)
				{
					MyXmlNode parametersNode = GetDeviceParametersNode(device);
					if(parametersNode != null)
					{
						deviceNode.AddChild(parametersNode);
					}
				}

				// Device-specific settings are added last, after the fixed fields, on the same
				// node that ReadXmlFile passes to LoadConfigFromXml.
				device.SaveConfigToXml(deviceNode);
				devicesNode.AddChild(deviceNode);
			}
			rootNode.AddChild(devicesNode);

			return xml;
		}

		/// <summary>
		/// Returns null, so no Parameters node is written, when the device cannot give parameters
		/// or returns none.
		/// </summary>
		private MyXmlNode GetDeviceParametersNode(Device device)
		{
			MyXmlNode parametersNode = null;
			if(device != null && device.CanGetParameters())
			{
				// The single "*" entry asks for every parameter.
				List<Variable> variables = device.GetParameters(new List<string>() { "*" });
				if(variables != null && variables.Count > 0)
				{
					parametersNode = new MyXmlNode(xmlParametersTag);
					foreach(Variable variable in variables)
					{
						MyXmlNode parameterNode = new MyXmlNode(xmlParameterTag);
						parameterNode.AddAttribute(xmlParameterPathAttr, variable.GetPath('.'));
						// A value that cannot be turned into a string leaves the node without a
						// value, but its Path is still written.
						try
						{
							parameterNode.Value = variable.Value.CastToString().Value;
						}
						catch
						{
						}
						parametersNode.AddChild(parameterNode);
					}
				}
			}

			return parametersNode;
		}

		/// <summary>
		/// Always returns a list, empty when there is no Parameters node; a parameter with no Path
		/// or one that throws is skipped.
		/// </summary>
		private List<Variable> GetParameters(MyXmlNode deviceNode)
		{
			List<Variable> dvars = new List<Variable>();

			MyXmlNode parametersNode = deviceNode.GetChild(xmlParametersTag);
			if(parametersNode != null)
			{
				List<MyXmlNode> parameterNodes = parametersNode.GetChildren(xmlParameterTag);
				if(parameterNodes != null)
				{
					foreach(MyXmlNode parameterNode in parameterNodes)
					{
						try
						{
							string path = parameterNode.GetAttribute(xmlParameterPathAttr);
							if(!String.IsNullOrEmpty(path))
							{
								Variable.Definition definition = null;
								Value value = (definition != null ? definition.DefaultValue.Clone() as Value : new StringValue());
								value.Assign(parameterNode.Value);
								Variable variable = new Variable(path, value, definition);
								dvars.Add(variable);
							}
						}
						catch
						{
						}
					}
				}
			}

			return dvars;
		}

		private void AddLog(MyXmlNode parentNode, Log log)
		{
			if(parentNode != null && log != null)
			{
				log.EncodeXml(parentNode);
			}
		}

		/// <summary>
		/// The first line is checked for the header; reading stops at the first line
		/// HandleReadCsvLine rejects, and the method returns false then.
		/// </summary>
		private bool ReadCsvFile(string filename)
		{
			SystemLog.Info($"Document.ReadCsvFile( {filename} )");

			bool result = true;

			try
			{
				using(System.IO.StreamReader file = System.IO.File.OpenText(filename))
				{
					string line;

					// check for header line
					line = file.ReadLine();
					// Matches in either direction, ignoring case: a first line of "IPAddress;Port"
					// or one with extra trailing columns both count as the header.
					if(!String.IsNullOrEmpty(line)
						&& (CsvFileHeader.ToLower().StartsWith(line.ToLower())
							|| line.ToLower().StartsWith(CsvFileHeader.ToLower())))
					{
						// skip header line
					}
					else
					{
						// A file with no header is read from its first line; an empty file gives a
						// null line, which HandleReadCsvLine accepts.
						result = HandleReadCsvLine(line);
					}

					while(result && !file.EndOfStream)
					{
						line = file.ReadLine();
						result = HandleReadCsvLine(line);
					}
				}
			}
			catch(Exception e)
			{
				SystemLog.Error($"Document.ReadCsvFile( {filename} ): Exception: {e.Message}");
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Empty lines are accepted and add nothing; a line is rejected only when its first field
		/// is not an IP address.
		/// </summary>
		private bool HandleReadCsvLine(string line)
		{
			bool result = true;

			if(String.IsNullOrEmpty(line))
				return result;

			IPAddress ipAddress = null;
			int port = 80;
			string username = "Admin";
			string password = "1234";
			bool forcedOffline = false;
			string name = "";
			string modelName = "";
			string productType = "";
			string serialNumber = "";
			string macAddress = "";
			string driverName = "";
			Driver.Details driverDetails = null;
			IPAddress subnetMask = null;
			IPAddress defaultGateway = null;
			string firmwareVersion = "";

			string[] words = SplitCsvLine(line);
			// Columns missing at the end of a short line keep the defaults set above.
			for(int i = 0; result && i < words.Length; i++ )
			{
				string word = words[i].Trim();
				// Fields written by WriteCsvFile are wrapped in double quotes; SplitCsvLine keeps
				// a quoted value containing the separator together, and the quotes are stripped
				// here.
				if(word.Length >= 2 && word[0] == '"' && word[word.Length - 1] == '"')
				{
					word = word.Substring(1, word.Length - 2);
				}

				// Column order follows WriteCsvFile; column 10 holds the status and has no case,
				// so it is ignored, as is any column past 15.
				switch(i)
				{
					case 0:
						// A false result here ends the loop and rejects the line, so no device is
						// added.
						result = IPAddress.TryParse(word, out ipAddress);
						break;
					case 1:
						// As in the XML reader, an unparsable port becomes 0, not 80.
						Int32.TryParse(word, out port);
						break;
					case 2:
						username = word;
						break;
					case 3:
						password = word;
						break;
					case 4:
						Boolean.TryParse(word, out forcedOffline);
						break;
					case 5:
						name = word;
						break;
					case 6:
						modelName = word;
						break;
					case 7:
						productType = word;
						break;
					case 8:
						serialNumber = word;
						break;
					case 9:
						macAddress = word;
						break;
					case 11:
						driverName = word;
						break;
					case 12:
						driverDetails = Driver.Details.DecodeFromString(word);
						break;
					case 13:
						try { subnetMask = IPAddress.Parse(word); }
						catch { }
						break;
					case 14:
						try { defaultGateway = IPAddress.Parse(word); }
						catch { }
						break;
					case 15:
						firmwareVersion = word;
						break;
				}
			}

			if(result)
			{
				if(!HasDevice(ipAddress))
				{
					Device device = new Device(name, ipAddress.ToString(), port,
						username, password, forcedOffline, modelName, productType, serialNumber, macAddress,
						subnetMask, defaultGateway, firmwareVersion, driverName, driverDetails, null);
					AddDevice(device);
				}
			}
			return result;
		}

		/// <summary>
		/// Splits on CsvSeparator, then joins back parts that belong to one quoted field.
		/// </summary>
		private static string[] SplitCsvLine(string line)
		{
			string[] parts = line.Split(CsvSeparator);
			List<string> words = new List<string>();
			for(int i = 0; i < parts.Length; i++)
			{
				string word = parts[i];
				string trimmed = word.Trim();
				// A part opening with a quote but not closing it, or a lone quote, starts a field
				// that spans later parts.
				if(trimmed.StartsWith("\"") && (trimmed.Length < 2 || !trimmed.EndsWith("\"")))
				{
					int j = i + 1;
					// Looks for the first later part that ends with a quote; if none is found, the
					// part is kept alone.
					while(j < parts.Length && !parts[j].TrimEnd().EndsWith("\""))
						j++;
					if(j < parts.Length)
					{
						word = String.Join(CsvSeparator.ToString(), parts, i, j - i + 1);
						i = j;
					}
				}
				words.Add(word);
			}
			return words.ToArray();
		}

		/// <summary>
		/// CreateText replaces any existing file; the result is false only when an exception is
		/// caught.
		/// </summary>
		private bool WriteCsvFile(string filename)
		{
			SystemLog.Info($"Document.WriteCsvFile( {filename} )");

			bool result = true;

			try
			{
				using(System.IO.StreamWriter file = System.IO.File.CreateText(filename))
				{
					// The header line lets ReadCsvFile recognize and skip it on reload.
					file.WriteLine(CsvFileHeader);

					foreach(Device device in _devices)
					{
						System.Text.StringBuilder sb = new System.Text.StringBuilder();
						sb.Append(device.IPAddress.ToString());
						sb.Append(CsvSeparator);
						sb.Append(device.Port.ToString());
						sb.Append(CsvSeparator);
						// Text fields are quoted so a separator inside them survives SplitCsvLine
						// on reading.
						sb.AppendFormat("\"{0}\"", device.Username);
						sb.Append(CsvSeparator);
						sb.AppendFormat("\"{0}\"", device.Password);
						sb.Append(CsvSeparator);
						sb.Append(device.ForcedOffline.ToString());
						sb.Append(CsvSeparator);
						sb.AppendFormat("\"{0}\"", device.Name);
						sb.Append(CsvSeparator);
						sb.AppendFormat("\"{0}\"", device.ModelName);
						sb.Append(CsvSeparator);
						sb.AppendFormat("\"{0}\"", device.ProductType);
						sb.Append(CsvSeparator);
						sb.AppendFormat("\"{0}\"", device.SerialNumber);
						sb.Append(CsvSeparator);
						sb.AppendFormat("\"{0}\"", device.MacAddress);
						sb.Append(CsvSeparator);
						sb.AppendFormat("\"{0}\"", device.StateString);
						sb.Append(CsvSeparator);
						// Same driver choice as in GetXml.
						string driverName = device.IsConnected() ? device.CurrentDriverName : device.DriverName;
						sb.AppendFormat("\"{0}\"", driverName);
						sb.Append(CsvSeparator);
						sb.AppendFormat("\"{0}\"", Driver.Details.EncodeToString(device.DriverDetails));
						sb.Append(CsvSeparator);
						sb.AppendFormat("\"{0}\"", IPUtils.IsValidIPAddress(device.SubnetMask) ? device.SubnetMask.ToString() : "");
						sb.Append(CsvSeparator);
						sb.AppendFormat("\"{0}\"", IPUtils.IsValidIPAddress(device.DefaultGateway) ? device.DefaultGateway.ToString() : "");
						sb.Append(CsvSeparator);
						sb.AppendFormat("\"{0}\"", device.FirmwareVersion);

						file.WriteLine(sb.ToString());
					}
				}
			}
			catch(Exception e)
			{
				SystemLog.Error($"Document.WriteCsvFile( {filename} ): Exception: {e.Message}");
				result = false;
			}

			return result;
		}

		/// <summary/>
		public static int Profiler_MinElapsedTimeMilliseconds = 100;

		/// <summary/>
		public void AddDevice(Device device, bool setModified = true)
		{
			// No duplicate check here; the file readers call HasDevice before adding.
			_devices.Add(device);
			if(setModified)
			{
				Modified = true;
			}
			SystemLog.Info($"Device {device.GetNameAndIPAddress()} added {device.GetCreationDetails()}.");
		}

		/// <summary/>
		public void RemoveDevice(Device device, bool setModified = true)
		{
			// The profiler name includes the device, so timings of separate removals are kept
			// apart.
			string profilerName = $"Document.RemoveDevice( {device.GetNameAndIPAddress()} )";
			Profiler.Manager.StartTimer("Device.Stop", profilerName, Profiler_MinElapsedTimeMilliseconds);

			// A device not in the list only gets its timer started and stopped.
			if(HasDevice(device))
			{
				// close all device views
				try { Program.MainForm.ViewManager.CloseAllDeviceViews(device); }
				catch(Exception) { }
				Profiler.Manager.MarkTimer("Device.Stop", profilerName, "CloseAllDeviceViews");

				// stop device
				try { device.Stop(); }
				catch(Exception) { }
				Profiler.Manager.MarkTimer("Device.Stop", profilerName, "device.Stop");

				// remove device from device list
				_devices.Remove(device);
				// The device leaves the list before Dispose, so lookups can no longer find it
				// while it is torn down.
				Profiler.Manager.MarkTimer("Device.Stop", profilerName, "_devices.Remove");

				// update
				if(setModified)
				{
					Modified = true;
				}
				SystemLog.Info($"Device {device.GetNameAndIPAddress()} removed.");

				// dispose device
				try { device.Dispose(); }
				catch(Exception) { }
				Profiler.Manager.MarkTimer("Device.Stop", profilerName, "device.Dispose");
			}

			Profiler.Manager.StopTimer("Device.Stop", profilerName);
		}

		/// <summary/>
		public void RemoveAllDevices(bool setModified = true)
		{
			string profilerName = $"Document.RemoveAllDevices";
			Profiler.Manager.StartTimer("Device.Stop", profilerName, Profiler_MinElapsedTimeMilliseconds);

			// Always takes the first entry; the loop ends because each RemoveDevice call takes
			// that entry out of the list.
			while(_devices.Count > 0)
			{
				RemoveDevice(_devices[0]);
				if(setModified)
				{
					Modified = true;
				}
			}

			Profiler.Manager.StopTimer("Device.Stop", profilerName);
		}

		/// <summary/>
		public bool RemoveDisallowedDevices()
		{
			bool result = false;

			try
			{
				// Removal changes _devices, so the loop runs over a copy to keep the enumeration
				// valid.
				List<Device> removeDeviceList = new List<Device>();
				foreach(Device device in _devices)
				{
					removeDeviceList.Add(device);
				}
				foreach(Device device in removeDeviceList)
				{
					if(!Filter.Manager.IsAllowed(device.IPAddress))
					{
						// Returns true when every device was checked, whether or not any was
						// removed.
						RemoveDevice(device, true);
					}
				}

				result = true;
			}
			catch(Exception e)
			{
				SystemLog.Error($"Document.RemoveDisallowedDevices: Exception: {e.Message}");
			}

			return result;
		}

		/// <summary/>
		public void UpdateAllDevices()
		{
			// Reports every device in list order to the device manager.
			foreach(Device device in _devices)
			{
				Obnenex.Device.Manager.DeviceUpdated(device);
			}
		}

		/// <summary/>
		public bool HasDevice(Device device)
		{
			return FindDevice(device) != null;
		}

		/// <summary/>
		public Device FindDevice(Device device)
		{
			// Matches with the == operator against each listed device.
			return _devices.Find(d => { return d == device; });
		}

		/// <summary/>
		public bool HasDevice(string hostname)
		{
			return FindDevice(hostname) != null;
		}

		/// <summary/>
		public Device FindDevice(string hostname)
		{
			// Case-insensitive match on Hostname; a null hostname argument makes ToLower throw.
			return _devices.Find(d => { return d.Hostname.ToLower() == hostname.ToLower(); });
		}

		/// <summary/>
		public bool HasDevice(IPAddress ipAddress)
		{
			return FindDevice(ipAddress) != null;
		}

		/// <summary/>
		public Device FindDevice(IPAddress ipAddress)
		{
			// Equal addresses are those for which CompareIPAddresses returns 0; the XML and CSV
			// readers use this to skip duplicates.
			return _devices.Find(d => { return IPUtils.CompareIPAddresses(d.IPAddress, ipAddress) == 0; });
		}
	}
}
