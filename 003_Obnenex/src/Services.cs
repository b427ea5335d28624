#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using Obnenex;

#endregion

namespace Obnenex
{
	/// <summary>
	/// Services are locked to a machine
	/// </summary>
	public class Services
	{
		public const string Filename = "Services";
		public const string ServicesTag = "Services";
		public const string CommonTag = "Common";
		public const string MachineTag = "Machine";
		public const string MachineNameAttr = "Name";
		public const string MachineIdAttr = "ID";
		public const string ServiceTag = "Service";
		public const string ServiceNameAttr = "Name";

		private static bool EncryptServices = true;
		private const string Key = "SERVICES_ENCRYPTION_KEY_PLACEHOLDER";
		private MyXml _xml;

		public Services()
		{
		}

		/// <summary>
		/// Read XML data from specified folder
		/// </summary>
		/// <param name="folder"></param>
		/// <returns></returns>
		public bool Read(string folder)
		{
			// The previous document is released first, so a failed read leaves no document loaded
			// and the old data is not used by mistake.
			if (_xml != null)
			{
				try
				{
					_xml.Dispose();
				}
				catch
				{
				}

				_xml = null;
			}

			// Any failure to read, decrypt or parse the file gives false instead of an exception.
			try
			{
				string path = System.IO.Path.Combine(folder, Filename);
				string text = File.ReadAllText(path);
				string decrypted = Decrypt(text);

				_xml = new MyXml();
				if (_xml.ReadText(decrypted))
				{
					return true;
				}
				else
				{
					try
					{
						_xml.Dispose();
					}
					catch
					{
					}

					_xml = null;
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		public bool Write(string folder)
		{
			// Nothing is written while no document is loaded or created, so an existing file is
			// left as it is.
			if (_xml == null)
			{
				return false;
			}

			string s = _xml.WriteText(true);
			// The file on disk only ever holds the text after Encrypt, and Read runs it through
			// Decrypt before parsing.
			string text = Encrypt(s);

			string path = System.IO.Path.Combine(folder, Filename);
			try
			{
				File.WriteAllText(path, text);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		
		public string Text
		{
			get
			{
				if (_xml != null)
				{
					return _xml.WriteText(true);
				}
				else
				{
					return "";
				}
			}
			// On any failure the setter leaves no document loaded and throws, so callers cannot
			// keep half-replaced data.
			set
			{
				if (_xml != null)
				{
					try
					{
						_xml.Dispose();
					}
					catch
					{
					}

					_xml = null;
				}

				_xml = new MyXml();
				if (!_xml.ReadText(value))
				{
					try
					{
						_xml.Dispose();
					}
					catch
					{
					}

					_xml = null;
					throw new Exception();
				}
				// Text that parses but whose root is not a Services element is rejected.
				if (_xml.Root.Name != ServicesTag)
				{
					try
					{
						_xml.Dispose();
					}
					catch
					{
					}

					_xml = null;
					throw new Exception();
				}
			}
		}

		/// <summary>
		/// This function gets the <name,id> pairs of all the machines in the Services file
		/// </summary>
		/// <returns></returns>
		public List<KeyValuePair<string, string>> GetMachines()
		{
			List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();

			var rootNode = GetRootNode();
			if (rootNode != null)
			{
				var machines = rootNode.GetChildren(MachineTag);
				if (machines != null)
				{
					foreach (var node in machines)
					{
						string name = "";
						try
						{
							name = node.Attributes[MachineNameAttr];
						}
						catch
						{
						}

						string id = "";
						try
						{
							id = node.Attributes[MachineIdAttr];
						}
						catch
						{
						}

						// Only use if the ID is present
						if (!string.IsNullOrEmpty(id))
						{
							list.Add(new KeyValuePair<string, string>(name, id));
						}
					}
				}
			}

			return list;
		}

		public Dictionary<string, string> GetAllServices()
		{
			Dictionary<string, string> services = new Dictionary<string, string>();

			var nodeCommon = this.GetCommonNode(false);
			if (nodeCommon != null)
			{
				foreach (var node in nodeCommon.GetChildren(ServiceTag))
				{
					try
					{
						// A later Service with the same name replaces an earlier one, and an
						// element whose Name cannot be read is skipped without stopping the loop.
						services[node.Attributes[ServiceNameAttr]] = node.Value;
					}
					catch
					{
					}
				}
			}

			// Machine entries are read after the common ones so that a service set for this
			// computer overwrites the common value under the same name.
			var nodeMachine = this.GetThisMachineNode(create: false);
			if (nodeMachine != null)
			{
				foreach (var node in nodeMachine.GetChildren(ServiceTag))
				{
					try
					{
						services[node.Attributes[ServiceNameAttr]] = node.Value;
					}
					catch
					{
					}
				}
			}

			return services;
		}
		public Dictionary<string, string> GetMachineServices(string machineId)
		{
			Dictionary<string, string> services = new Dictionary<string, string>();

			var nodeMachine = this.GetMachineNode("machineName", machineId, false);
			if (nodeMachine != null)
			{
				foreach (var node in nodeMachine.GetChildren(ServiceTag))
				{
					try
					{
						services[node.Attributes[ServiceNameAttr]] = node.Value;
					}
					catch
					{
					}
				}
			}

			return services;
		}
		public Dictionary<string, string> GetCommonServices()
		{
			Dictionary<string, string> services = new Dictionary<string, string>();

			var nodeCommon = this.GetCommonNode(false);
			if (nodeCommon != null)
			{
				foreach (var node in nodeCommon.GetChildren(ServiceTag))
				{
					try
					{
						services[node.Attributes[ServiceNameAttr]] = node.Value;
					}
					catch
					{
					}
				}
			}

			return services;
		}

		/// <summary>
		/// Encrypt and Decrypt must use the same flag and key, or Read cannot parse a file written
		/// by Write.
		/// </summary>
		private static string Encrypt(string decrypted)
		{
			return EncryptServices ? EncryptedString.Encrypt(decrypted, Key) : decrypted;
		}

		private static string Decrypt(string encrypted)
		{
			return EncryptServices ? EncryptedString.Decrypt(encrypted, Key) : encrypted;
		}

		/// <summary>
		/// Add a Machine element of this machine
		/// </summary>
		public void AddThisMachine()
		{
			// Only the side effect matters: the Machine element for this computer is created if it
			// is missing.
			var machineNode = this.GetThisMachineNode(create: true);
		}

		/// <summary>
		/// Add a Machine element for the specified machine
		/// </summary>
		/// <param name="machineName"></param>
		/// <param name="machineId"></param>
		/// <returns></returns>
		public bool AddMachine(string machineName, string machineId)
		{
			var machineNode = this.GetMachineNode(machineName, machineId, create: true);
			return machineNode != null;
		}

		public bool DeleteMachine(string machineId)
		{
			// Machines are matched only by ID, so no name is needed to find one for deletion.
			var machineNode = this.GetMachineNode(null, machineId);
			if (machineNode != null)
			{
				machineNode.Parent.RemoveChild(machineNode);
				try
				{
					machineNode.Dispose();
				}
				catch
				{

				}
				return true;
			}
			else
			{
				return false;
			}
		}

		public bool GetAccess(string service)
		{
			// A missing or unparseable value counts as no access.
			var value = this.GetServiceValue(service); // Services can be overridden for each machine
			return StringToBool(value);
		}

		public bool SetAccess(string service, bool value)
		{
			return this.SetThisMachineAccess(service, value);
		}

		public bool SetThisMachineAccess(string service, bool value)
		{
			return this.SetMachineAccess(GetThisMachineName(), GetThisMachineId(), service, value);
		}

		public bool SetMachineAccess(string machineName, string machineId, string service, bool value)
		{
			// The flag is stored as "True" or "False", which StringToBool reads back.
			return this.SetMachineServiceValue(machineName, machineId, service, value.ToString());
		}

		public bool SetCommonAccess(string service, bool value)
		{
			// Common services
			return this.SetCommonServiceValue(service, value.ToString());
		}

		/// <summary>
		/// bool.Parse ignores case and accepts the "True"/"False" that bool.ToString writes; null,
		/// empty or any other text gives the default.
		/// </summary>
		private static bool StringToBool(string value, bool defaultValue = false)
		{
			try
			{
				return bool.Parse(value);
			}
			catch
			{
				return defaultValue;
			}
		}

		public string GetServiceValue(string service, string defaultValue = null)
		{
			var serviceNode = this.GetServiceNode(service, create: true);
			if (serviceNode != null)
			{
				return serviceNode.Value;
			}
			else
			{
				return defaultValue;
			}
		}

		public bool SetThisMachineServiceValue(string service, string value)
		{
			return this.SetMachineServiceValue(GetThisMachineName(), GetThisMachineId(), service, value);
		}

		public bool SetMachineServiceValue(string machineName, string machineId, string service, string value)
		{
			var serviceNode = this.GetMachineServiceNode(machineName, machineId, service, create: true);
			if (serviceNode != null)
			{
				// A null value is stored as an empty string, which reads back as no access.
				serviceNode.Value = value ?? "";
				return true;
			}
			else
			{
				return false;
			}
		}

		public bool SetCommonServiceValue(string service, string value)
		{
			var serviceNode = this.GetCommonServiceNode(service, create: true);
			if (serviceNode != null)
			{
				serviceNode.Value = value ?? "";
				return true;
			}
			else
			{
				return false;
			}
		}

		public bool DeleteMachineService(string machineId, string service)
		{
			var serviceNode = this.GetMachineServiceNode(null, machineId, service);
			if (serviceNode != null)
			{
				serviceNode.Parent.RemoveChild(serviceNode);
				try
				{
					serviceNode.Dispose();
				}
				catch
				{

				}
				return true;
			}
			else
			{
				return false;
			}
		}

		public bool DeleteCommonService(string service)
		{
			var serviceNode = this.GetCommonServiceNode(service);
			if (serviceNode != null)
			{
				serviceNode.Parent.RemoveChild(serviceNode);
				try
				{
					serviceNode.Dispose();
				}
				catch
				{

				}
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Get the XML node "Service" for this machine, or for all machines
		/// </summary>
		/// <param name="service"></param>
		/// <param name="create"></param>
		/// <returns></returns>
		private MyXmlNode GetServiceNode(string service, bool create = false)
		{
			// This computer's entry is looked up before the common one, so a per-machine value
			// overrides the value shared by all computers.
			var serviceNode = this.GetThisMachineServiceNode(service); // Services can be overridden for each machine
			if (serviceNode == null)
			{
				// Common services
				serviceNode = this.GetCommonServiceNode(service);
			}

			if (serviceNode == null && create)
			{
				// Local service for this machine
				serviceNode = this.GetThisMachineServiceNode(service, create: true);
			}

			return serviceNode;
		}

		/// <summary>
		/// Get the XML element "Service" for this machine
		/// </summary>
		/// <param name="service"></param>
		/// <param name="create">Create the parent "Machine" node if it doesn't exist</param>
		/// <returns></returns>
		private MyXmlNode GetThisMachineServiceNode(string service, bool create = false)
		{
			return this.GetMachineServiceNode(GetThisMachineName(), GetThisMachineId(), service, create);
		}

		/// <summary>
		/// Get the XML element "Service" for the specified machine
		/// </summary>
		/// <returns></returns>
		private MyXmlNode GetMachineServiceNode(string machineName, string machineId, string service, bool create = false)
		{
			MyXmlNode serviceNode = null;

			MyXmlNode machineNode = this.GetMachineNode(machineName, machineId, create);
			if (machineNode != null)
			{
				serviceNode = GetServiceNode(machineNode, service, create);
			}

			return serviceNode;
		}

		/// <summary>
		/// Get the XML element "Service" that gets read to all machines
		/// </summary>
		/// <param name="service"></param>
		/// <param name="create"></param>
		/// <returns></returns>
		private MyXmlNode GetCommonServiceNode(string service, bool create = false)
		{
			MyXmlNode serviceNode = null;

			var node = this.GetCommonNode(create);
			if (node != null)
			{
				serviceNode = GetServiceNode(node, service, create);
			}

			return serviceNode;
		}

		private static MyXmlNode GetServiceNode(MyXmlNode parentNode, string service, bool create = false)
		{
			// A null or empty service name never matches or creates an element.
			if (parentNode == null || string.IsNullOrEmpty(service))
			{
				return null;
			}

			MyXmlNode serviceNode = null;

			// Find a Service element with a matching name attribute
			var services = parentNode.GetChildren(ServiceTag);
			foreach (var node in services)
			{
				string s;
				// Only the first Service with a matching name is used; later duplicates are
				// ignored here.
				if (node.TryGetAttribute("Name", out s) && s == service)
				{
					serviceNode = node;
					break;
				}
			}

			if (serviceNode == null && create)
			{
				serviceNode = new MyXmlNode(ServiceTag);
				serviceNode.AddAttribute("Name", service);
				parentNode.AddChild(serviceNode);
			}

			return serviceNode;
		}

		/// <summary>
		/// Get the XML element "Machine" for this machine (create it if it doesn't exist)
		/// </summary>
		/// <returns></returns>
		private MyXmlNode GetThisMachineNode(bool create = false)
		{
			return GetMachineNode(GetThisMachineName(), GetThisMachineId(), create);
		}

		/// <summary>
		/// Get the XML element "Machine" for the specified machine id
		/// </summary>
		/// <param name="machineName"></param>
		/// <param name="machineId"></param>
		/// <param name="create">Create if it does not exist</param>
		/// <returns></returns>
		private MyXmlNode GetMachineNode(string machineName, string machineId, bool create = false)
		{
			// An empty ID cannot identify a computer, so nothing is looked up or created.
			if (string.IsNullOrEmpty(machineId))
			{
				return null;
			}

			MyXmlNode machineNode = null;

			var rootNode = GetRootNode(create);
			if (rootNode != null)
			{
				// Find a Machine element with a matching id attribute
				var machines = rootNode.GetChildren(MachineTag);
				foreach (var node in machines)
				{
					string id;
					// The match is on the ID only; the name is kept for display and plays no part
					// in lookup.
					if (node.TryGetAttribute(MachineIdAttr, out id) && id == machineId)
					{
						machineNode = node;
						break;
					}
				}

				if (machineNode == null && create)
				{
					machineNode = new MyXmlNode(MachineTag);
					// The name attribute is written only when known, so GetMachines reports an
					// empty name for such an entry.
					if (!string.IsNullOrEmpty(machineName))
					{
						machineNode.AddAttribute("Name", machineName);
					}
					machineNode.AddAttribute(MachineIdAttr, machineId);
					rootNode.AddChild(machineNode);
				}
			}

			return machineNode;
		}

		/// <summary>
		/// Get the XML element "Common" where Services to be read to all machines are hanging (create it if it doesn't exist)
		/// </summary>
		/// <returns></returns>
		private MyXmlNode GetCommonNode(bool create = false)
		{
			MyXmlNode commonNode = null;

			var rootNode = GetRootNode(create);
			if (rootNode != null)
			{
				// Only the first Common element is used.
				commonNode = rootNode.GetChild(CommonTag);
				if (commonNode == null && create)
				{
					commonNode = new MyXmlNode(CommonTag);
					rootNode.AddChild(commonNode);
				}
			}

			return commonNode;
		}

		/// <summary>
		/// Get the root node
		/// </summary>
		/// <param name="create">Create it if it doesn't exist</param>
		/// <returns></returns>
		private MyXmlNode GetRootNode(bool create = false)
		{
			MyXmlNode rootNode = null;

			// The document is created lazily, with a Services root, only when a caller asks to
			// create nodes.
			if (_xml == null && create)
			{
				_xml = new MyXml(ServicesTag);
			}

			if (_xml != null)
			{
				rootNode = _xml.Root;
			}

			return rootNode;
		}

		/// <summary>
		/// Create a machine ID for this specific PC
		/// The machine ID is based on various hardware component IDs
		/// </summary>
		/// <returns></returns>
		public static string GetThisMachineId()
		{
			// The ID is the processor ID followed directly by the drive serial, so "P1" and "S1"
			// give "P1S1". A null part formats as an empty string, so a failed query shortens the
			// ID; if both fail the ID is empty and GetMachineNode finds and creates nothing.
			string processorId = GetProcessorId();
			string diskId = GetDiskId();
			return String.Format("{0}{1}", processorId, diskId);
		}

		/// <summary>
		/// Get the ID of the motherboard
		/// </summary>
		/// <returns></returns>
		public static string GetMotherboardId()
		{
			const string query = "SELECT * FROM Win32_BaseBoard";
			return GetManagementObject(query, "SerialNumber");
		}

		/// <summary>
		/// Get the ProcessorId of the first processor found
		/// </summary>
		/// <returns></returns>
		public static string GetProcessorId()
		{
			const string query = "SELECT ProcessorId FROM Win32_processor";
			return GetManagementObject(query, "ProcessorId");
		}

		/// <summary>
		/// Get the volume serial number of drive C:
		/// </summary>
		/// <returns></returns>
		public static string GetDiskId()
		{
			try
			{
				// This reads the volume serial of the C: logical drive, which changes if that
				// volume is reformatted.
				ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
				disk.Get();
				return disk["VolumeSerialNumber"].ToString();
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Get the value of the specified key for the first object that match the specified query
		/// </summary>
		/// <param name="query"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		private static string GetManagementObject(string query, string key)
		{
			try
			{
				ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
				var objects = searcher.Get();
				// Only the first object returned is read; on a computer with several processors
				// the first one found is used.
				foreach (ManagementObject searchObject in objects)
				{
					// A missing object, a null property or a query error all give null.
					return searchObject[key].ToString();
				}
			}
			catch
			{
			}

			return null;
		}
		public static string GetThisMachineName()
		{
			return Environment.MachineName;
		}
	}
}
