/*
 * Exposes the application's document, device, parameter, logging, video, PTZ, system-log and
 * dialog operations as script functions. AddTo registers one instance of each Function subclass in
 * a scripting Container, and the evaluator later calls that instance's GetValue with an
 * EvaluatorStack holding its arguments. Most GetValue methods pop their arguments last-first, wrap
 * them in an AppTask subclass and queue it on the shared AppTask.Handler, then wait for it, read
 * its result, dispose it and return a script Value. The per-device property getters instead look
 * the device up directly in the main form's document through GetDeviceByHandle.
 * EncodeNetworkSettingsXml builds the XML returned by GetDeviceNetworkSettings, using the tag
 * names that are also published as constant script functions.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using Scripting;

using uint8 = System.Byte;
using uint16 = System.UInt16;
using uint32 = System.UInt32;
using uint64 = System.UInt64;
using int8 = System.SByte;
using int16 = System.Int16;
using int32 = System.Int32;
using int64 = System.Int64;

using String = Scripting.String;
using Double = Scripting.Double;
using Void = Scripting.Void;
using Value = Scripting.Value;

using Obnenex;

namespace GARTETRO
{
	// ------------------------------------------------------------------------------------------------
	
	public class Functions
	{
		/// <summary>
		/// Registers one instance of every script function defined in this class with the given
		/// container. A function can be called from scripts only after it is added here, so a new
		/// Function subclass also needs a line in this method. The blank lines only group related
		/// functions and do not change behaviour.
		/// </summary>
		public static void AddTo(Container container)		
		{
			// The XML tag constants come first. They are the element names that
			// GetDeviceNetworkSettings writes, so scripts can read the returned XML without
			// spelling the tags out themselves.
			container.AddIdentifier(new XmlTag_NetworkSettings());
			// Each tag is its own zero-argument function, registered under the name given to its
			// base constructor.
			container.AddIdentifier(new XmlTag_Dhcp());
			container.AddIdentifier(new XmlTag_IPAddress());
			container.AddIdentifier(new XmlTag_SubnetMask());
			container.AddIdentifier(new XmlTag_DefaultGateway());

			// Document-level functions, each forwarding to a task that the application's task
			// handler runs.
			container.AddIdentifier(new NewDocument());
			container.AddIdentifier(new OpenDocument());
			container.AddIdentifier(new SaveDocument());

			// Device discovery: turning automatic detection on or off, and an explicit scan over
			// an address range.
			container.AddIdentifier(new EnableAutoDetection());
			container.AddIdentifier(new ManualScan());

			// AddDevice returns a device handle, and DeleteDevice takes one; all later device
			// functions identify devices by such handles.
			container.AddIdentifier(new AddDevice());
			container.AddIdentifier(new DeleteDevice());

			// Lookups and per-device queries. The plain property getters among them read the
			// Device object directly rather than through a task.
			container.AddIdentifier(new GetDevices());
			container.AddIdentifier(new GetSelectedDevices());
			container.AddIdentifier(new GetSelectedDevice());
			// Resolves a handle from an IP address string, the reverse of GetDeviceIPAddress.
			container.AddIdentifier(new GetDeviceByIPAddress());
			container.AddIdentifier(new GetDeviceName());
			container.AddIdentifier(new GetDeviceIPAddress());
			container.AddIdentifier(new GetDeviceNameAndIPAddress());
			container.AddIdentifier(new GetDeviceHttpPort());
			container.AddIdentifier(new GetDeviceUsername());
			container.AddIdentifier(new GetDevicePassword());
			container.AddIdentifier(new GetDeviceModelName());
			container.AddIdentifier(new GetDeviceProductType());
			container.AddIdentifier(new GetDeviceSerialNumber());
			container.AddIdentifier(new GetDeviceMacAddress());
			container.AddIdentifier(new GetDeviceDriverName());
			container.AddIdentifier(new GetDeviceStateString());
			// IsDeviceOffline and IsDeviceConnected are separate queries on the device, not
			// negations of each other.
			container.AddIdentifier(new IsDeviceOffline());
			container.AddIdentifier(new IsDeviceConnected());
			// WaitForDeviceConnected polls IsConnected in a loop of its own instead of queuing a
			// task.
			container.AddIdentifier(new WaitForDeviceConnected());
			// RebootDevice and IdentifyDevice act on the device through tasks and return only a
			// success flag.
			container.AddIdentifier(new RebootDevice());
			container.AddIdentifier(new IdentifyDevice());

			// The getter returns an XML resource handle, while the setter takes the individual
			// settings as plain arguments.
			container.AddIdentifier(new GetDeviceNetworkSettings());
			container.AddIdentifier(new ChangeDeviceNetworkSettings());

			// Password change goes through its own task, separate from the stored login used by
			// GetDevicePassword.
			container.AddIdentifier(new ChangeDevicePassword());

			// Parameter reads come in a raw-string form and in typed forms that fall back to a
			// script-supplied default when parsing fails.
			container.AddIdentifier(new GetDeviceParameters());			
			container.AddIdentifier(new GetDeviceParameter());	
			container.AddIdentifier(new GetDeviceIntParameter());
			container.AddIdentifier(new GetDeviceFloatParameter());
			container.AddIdentifier(new GetDeviceBoolParameter());
			// Writes return the value text reported back by the write task rather than a success
			// flag.
			container.AddIdentifier(new WriteDeviceParameter());

			// The typed writes turn their value into text with ToString and reuse the task used by
			// WriteDeviceParameter.
			container.AddIdentifier(new WriteDeviceIntParameter());
			container.AddIdentifier(new WriteDeviceFloatParameter());
			container.AddIdentifier(new WriteDeviceBoolParameter());

			// Logging membership is set per device parameter, separately from starting and
			// stopping the logging engine.
			container.AddIdentifier(new AddDeviceParameterToLogging());
			container.AddIdentifier(new RemoveDeviceParameterFromLogging());

			// Start and stop act on the logging engine as a whole, not on one device.
			container.AddIdentifier(new StartParameterLogging());
			container.AddIdentifier(new StopParameterLogging());

			// Video functions: showing a stream, and fetching the RTSP URIs that can be shown.
			container.AddIdentifier(new ShowDeviceVideo());
			container.AddIdentifier(new GetDeviceVideoRtspUris());
			container.AddIdentifier(new GetDeviceVideoRtspUri());

			// PTZ movement, position queries, presets, home position, and aux, focus and iris
			// control. All take the device handle as their first argument.
			container.AddIdentifier(new PtzContinuousMove());
			container.AddIdentifier(new PtzAbsoluteMove());
			container.AddIdentifier(new PtzRelativeMove());
			// The status query and the three single-axis position queries each take a
			// forced-update flag after the device handle.
			container.AddIdentifier(new PtzGetStatus());
			container.AddIdentifier(new PtzGetPanPosition());
			container.AddIdentifier(new PtzGetTiltPosition());
			container.AddIdentifier(new PtzGetZoomPosition());
			// Preset functions identify presets by an int number.
			container.AddIdentifier(new PtzSetPreset());
			container.AddIdentifier(new PtzGotoPreset());
			container.AddIdentifier(new PtzGetPresets());
			container.AddIdentifier(new PtzClearPreset());
			container.AddIdentifier(new PtzClearPresets());
			container.AddIdentifier(new PtzGotoHomePosition());
			container.AddIdentifier(new PtzSetHomePosition());
			// Aux, focus and iris take their command as a string, passed through without checks.
			container.AddIdentifier(new PtzControlAux());
			container.AddIdentifier(new PtzControlFocus());
			container.AddIdentifier(new PtzControlIris());
			container.AddIdentifier(new PtzStop());

			// System-log window and file operations.
			container.AddIdentifier(new ShowSystemLog());
			container.AddIdentifier(new ClearSystemLog());
			container.AddIdentifier(new SaveSystemLog());

			// The log level is exchanged with scripts as a level name string.
			container.AddIdentifier(new SetSystemLogLevelString());
			container.AddIdentifier(new GetSystemLogLevelString());

			// The three dialog functions expose a public FunctionName constant. That lets AddTo
			// first remove whatever identifier is already registered under the same name, so the
			// version defined here is the one scripts reach.
			container.RemoveIdentifier(ShowMessageBox.FunctionName);
			// Added after the removal, so the container holds this class's instance under that
			// name.
			container.AddIdentifier(new ShowMessageBox());

			// Same replace-by-name step as for ShowMessageBox.
			container.RemoveIdentifier(ShowOpenFileDialog.FunctionName);
			// Registered after its name has been cleared from the container.
			container.AddIdentifier(new ShowOpenFileDialog());

			// Same replace-by-name step, here for the save dialog.
			container.RemoveIdentifier(ShowSaveFileDialog.FunctionName);
			// The last registration; nothing after it depends on the order above.
			container.AddIdentifier(new ShowSaveFileDialog());
		}

		#region Globals

		public class NewDocument : Function
		{
			/// <summary>
			/// Registers the script name NewDocument with a Bool return type. The string passed to
			/// the base constructor is the name scripts call, and it is set independently of the
			/// class name.
			/// </summary>
			public NewDocument() : base("NewDocument", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Takes no arguments, so GetValue pops nothing from the evaluator stack.
			/// </summary>
			public override int ArgumentCount
			{
				// Zero arguments: the evaluator leaves nothing on the stack for this call.
				get { return 0; }
			}

			/// <summary>
			/// This is the pattern most functions here share. It builds a task, queues it on
			/// AppTask.Handler, blocks for at most AppTask.WaitForReadyTimeoutMilliseconds, and
			/// only then reads the outcome. If the wait returns false, IsOK is never consulted and
			/// the script gets false. The task is disposed on every path, and any exception from
			/// Dispose is swallowed so it cannot replace the result already computed.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				var task = new NewDocumentTask();

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Builds the help text for this function. The null stands for an empty parameter list,
			/// and the returned parameter reuses the function's own Type, so it stays Bool if the
			/// constructor changes.
			/// </summary>
			public override FunctionDescription Description
			{
				// A new FunctionDescription is built on every access; nothing is cached.
				get
				{
					// The arguments are, in order: the function itself, a summary, the parameter
					// list, and the return parameter.
					return new FunctionDescription
					(
						this,
						"Closes the current document and starts with a new one.",
						null,
						new FunctionDescription.Parameter("success", Type, "success flag")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class OpenDocument : Function
		{
			/// <summary>
			/// Script name OpenDocument with a Bool result, false on failure or timeout.
			/// </summary>
			public OpenDocument() : base("OpenDocument", Value.Types.Bool)
			{
			}

			/// <summary>
			/// One string argument, the filename, which GetValue pops straight into the task
			/// constructor.
			/// </summary>
			public override int ArgumentCount
			{
				// A single argument, so exactly one value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Passes the filename through unchanged; checking and opening the file is left to
			/// OpenDocumentTask. A false return covers both a task that reported failure and one
			/// that was not ready within the shared timeout, and the script cannot tell the two
			/// apart.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				var task = new OpenDocumentTask(stack.PopString().Value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the single filename parameter. Parameters in these lists are in the order
			/// scripts write them, which is the reverse of the pop order in GetValue.
			/// </summary>
			public override FunctionDescription Description
			{
				// Rebuilt on each access, like every Description here.
				get
				{
					// The parameter list holds one String entry matching the PopString in
					// GetValue.
					return new FunctionDescription
					(
						this,
						"Closes the current document and opens the given document file.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("filename", Value.Types.String, "the document filename")
						},
						new FunctionDescription.Parameter("success", Type, "success flag")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class SaveDocument : Function
		{
			/// <summary>
			/// Script name SaveDocument with a Bool result.
			/// </summary>
			public SaveDocument() : base("SaveDocument", Value.Types.Bool)
			{
			}

			/// <summary>
			/// One string argument, the target filename.
			/// </summary>
			public override int ArgumentCount
			{
				// Matches the single PopString in GetValue.
				get { return 1; }
			}

			/// <summary>
			/// Same flow as OpenDocument, but with SaveDocumentTask. The filename is not checked or
			/// defaulted here, so an empty string reaches the task as it is.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				var task = new SaveDocumentTask(stack.PopString().Value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Help text naming the filename parameter and the success flag.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The filename entry is typed String to match the pop in GetValue.
					return new FunctionDescription
					(
						this,
						"Saves the document using the given filename.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("filename", Value.Types.String, "the document filename")
						},
						new FunctionDescription.Parameter("success", Type, "success flag")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class EnableAutoDetection : Function
		{
			/// <summary>
			/// Script name EnableAutoDetection with a Bool result.
			/// </summary>
			public EnableAutoDetection() : base("EnableAutoDetection", Value.Types.Bool)
		    {
		    }

			/// <summary>
			/// One Bool argument, the enable flag.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Pops the flag and hands it to EnableAutoDetectionTask. The returned Bool tells
			/// whether the task finished with IsOK within the timeout; it does not report the
			/// resulting detection state.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				EnableAutoDetectionTask task = new EnableAutoDetectionTask(stack.PopBool().Value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the enable parameter and the success flag returned.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The parameter list has one Bool entry, matching PopBool in GetValue.
					return new FunctionDescription
					(
						this, 
						"Closes the current document and starts with a new one.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("enable", Value.Types.Bool, "enable flag")
						},
						new FunctionDescription.Parameter("success", Type, "success flag")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class ManualScan : Function
		{
			/// <summary>
			/// Script name ManualScan with a Bool result.
			/// </summary>
			public ManualScan() : base("ManualScan", Value.Types.Bool)
    		{
    		}

			/// <summary>
			/// Four string arguments, in script order: start address, end address, subnet mask and
			/// scan method.
			/// </summary>
			public override int ArgumentCount
			{
				// The evaluator must leave exactly these four values on the stack.
				get { return 4; }
			}

			/// <summary>
			/// Arguments are popped in reverse of the order the script wrote them, so the last
			/// argument, method, comes off first. For ManualScan(start, end, mask, "PING") the pops
			/// yield "PING", then mask, then end, then start; any other pop order would mix up the
			/// addresses.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				string method = stack.PopString().Value;
				// The mask is popped second because it is the third script argument.
				string subnetMask = stack.PopString().Value;
				// The end address comes before the start address when popping.
				string endIpAddress = stack.PopString().Value;
				// No parsing or validation happens here; all four strings reach ManualScanTask
				// exactly as the script supplied them.
				string startIpAddress = stack.PopString().Value;

				// create task
				ManualScanTask task = new ManualScanTask(startIpAddress, endIpAddress, subnetMask, method);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// The method names listed in the help text are the ones documented for scripts.
			/// GetValue passes any string through without checking it against that list.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The description text is several string literals joined with +, each ending
					// in \n to keep the lines apart in the help display.
					return new FunctionDescription
					(
						this, 
						"Perform a manual scan operation, using the given method to detect devices.\n"
						+ "The scan will iterate from the given start IP address to the given end address.\n"
						+ "You need to specify the subnet mask as well, so that the scan function knows\n"
						+ "about the network you aim to scan in.\n"
						+ "Scan methods are \"PING\", \"HTTP\", \"Telnet\", \"FTP\", \"RTSP\", or \"SPI\"",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("startIpAddress", Value.Types.String, "start IP address"),
							new FunctionDescription.Parameter("endIpAddress", Value.Types.String, "end IP address"),
							new FunctionDescription.Parameter("subnetMask", Value.Types.String, "subnet mask"),
							new FunctionDescription.Parameter("method", Value.Types.String, "method (\"PING\", \"HTTP\", \"Telnet\", \"FTP\", \"RTSP\", \"SPI\")")
						},
						new FunctionDescription.Parameter("success", Type, "success flag")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class AddDevice : Function
		{
			/// <summary>
			/// Script name AddDevice. Unlike most task-based functions here, it returns an Int
			/// device handle rather than a success flag.
			/// </summary>
			public AddDevice() : base("AddDevice", Value.Types.Int)
      		{
      		}

			/// <summary>
			/// Seven arguments, in script order: IP address, HTTP port, name, username, password,
			/// forced-offline flag and driver name.
			/// </summary>
			public override int ArgumentCount
			{
				// All seven must be on the stack; the pops in GetValue consume exactly that many.
				get { return 7; }
			}

			/// <summary>
			/// Pops all seven arguments last-first, so driverName comes off first and ipAddress
			/// last. The types popped (string, bool, string, string, string, int, string) must
			/// match what the script passes at each position, counted from the end. The handle
			/// returned is 0 when the task was not ready within the timeout, and otherwise the
			/// task's DeviceHandle.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				string driverName = stack.PopString().Value;
				// forcedOffline is the sixth script argument, so it is popped second, as a Bool.
				bool forcedOffline= stack.PopBool().Value;
				// Password and username are taken as plain strings and passed on unchanged.
				string password = stack.PopString().Value;
				string username = stack.PopString().Value;
				// The device name is the third script argument.
				string name = stack.PopString().Value;
				// httpPort is popped as an Int, the only numeric argument of the seven.
				int httpPort = stack.PopInt().Value;
				// The first script argument is the last one popped.
				string ipAddress = stack.PopString().Value;

				// create task
				AddDeviceTask task = new AddDeviceTask(ipAddress, httpPort, name, username, password, forcedOffline, driverName);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				int result = 0;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.DeviceHandle;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Int(result);
			}

			/// <summary>
			/// Lists the seven parameters in script order, the reverse of the pop order in
			/// GetValue.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The return entry documents 0 as the failure value, which matches the initial
					// result in GetValue.
					return new FunctionDescription
					(
						this, 
						"Adds a new device to the device list, if this device's IP address is not yet in the list.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("ipAddress", Value.Types.String, "the device's IP address"),
							new FunctionDescription.Parameter("httpPort", Value.Types.String, "the HTTP port to communicate over"),
							new FunctionDescription.Parameter("name", Value.Types.String, "the device name"),
							new FunctionDescription.Parameter("username", Value.Types.String, "the username to login to the device with"),
							new FunctionDescription.Parameter("password", Value.Types.String, "the password to login to the device with"),
							new FunctionDescription.Parameter("forcedOffline", Value.Types.String, "flag indicating forcedOffline or not"),
							new FunctionDescription.Parameter("driverName", Value.Types.String, "the driver to use")
						},
						new FunctionDescription.Parameter("device", Type, "(handle for) the new device, or 0 if failed")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class DeleteDevice : Function
		{
			/// <summary>
			/// Script name DeleteDevice with a Bool result.
			/// </summary>
			public DeleteDevice() : base("DeleteDevice", Value.Types.Bool)
      		{
      		}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Pops the handle and queues DeleteDeviceTask. A handle that names no device is passed
			/// on as it is, and the task's IsOK decides the returned flag.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				DeleteDeviceTask task = new DeleteDeviceTask(stack.PopInt().Value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device parameter and the success flag.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The return entry reuses Type, so it reads as Bool.
					return new FunctionDescription
					(
						this, 
						"Removes the given device from the device list.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.String, "(handle for) the device")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDevices : Function
		{
			/// <summary>
			/// Declared with return type Void even though GetValue returns a ValueList of ints, as
			/// the help text points out.
			/// </summary>
			public GetDevices() : base("GetDevices", Value.Types.Void)
			{
			}

			/// <summary>
			/// No arguments.
			/// </summary>
			public override int ArgumentCount
			{
				// Nothing is popped.
				get { return 0; }
			}

			/// <summary>
			/// Queues GetDevicesTask and copies its DeviceHandles into an int[] for the ValueList.
			/// When the wait times out, an empty list is returned instead of an error, so scripts
			/// see the same result for no devices and for a timeout.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				GetDevicesTask task = new GetDevicesTask();

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				List<int> result;
				// The wait result is used directly as the condition, because only the handle list
				// decides the result; IsOK is not consulted.
				if (task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds))
				{
					// get the result
					result = task.DeviceHandles;
				}
				else
				{
					// An empty List<int> keeps the ToArray call below valid and gives a
					// zero-length array.
					result = new List<int>(); // empty list
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new ValueList(result.ToArray());
			}

			/// <summary>
			/// Explains in the help text that the real return value is an int[] of handles.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// No parameters, so null is passed for the parameter list.
					return new FunctionDescription
					(
						this,
						"Returns the device list as an int[] array of device handles.\n"
						+ "(The return type states void, but in fact this is indeed an int[] array.)",
						null,
						new FunctionDescription.Parameter("devices", Type, "int[] array of device handles")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetSelectedDevices : Function
		{
			/// <summary>
			/// Also declared Void while actually returning an int list.
			/// </summary>
			public GetSelectedDevices() : base("GetSelectedDevices", Value.Types.Void)
			{
			}

			/// <summary>
			/// No arguments.
			/// </summary>
			public override int ArgumentCount
			{
				// Nothing is popped.
				get { return 0; }
			}

			/// <summary>
			/// Same as GetDevices, but only the currently selected devices are listed. A timeout
			/// gives an empty list, which scripts cannot tell apart from an empty selection.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				GetSelectedDevicesTask task = new GetSelectedDevicesTask();

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				List<int> result;
				// Only readiness is checked before DeviceHandles is read.
				if (task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds))
				{
					// get the result
					result = task.DeviceHandles;
				}
				else
				{
					// Zero-length array on timeout.
					result = new List<int>(); // empty list
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new ValueList(result.ToArray());
			}

			/// <summary>
			/// Help text noting the int[] return.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// No parameters, so null is passed.
					return new FunctionDescription
					(
						this, 
						"Returns the selected devices as an int[] array of device handles.\n"
						+ "(The return type states void, but in fact this is indeed an int[] array.)",
						null,
						new FunctionDescription.Parameter("devices", Type, "int[] array of device handles")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetSelectedDevice : Function
		{
			/// <summary>
			/// Script name GetSelectedDevice with an Int handle result.
			/// </summary>
			public GetSelectedDevice() : base("GetSelectedDevice", Value.Types.Int)
			{
			}

			/// <summary>
			/// No arguments.
			/// </summary>
			public override int ArgumentCount
			{
				// Nothing is popped.
				get { return 0; }
			}

			/// <summary>
			/// Reuses GetSelectedDevicesTask and reduces its list to one handle. Exactly one
			/// selected device gives that handle; no selection, several selected devices, or a
			/// timeout give 0. A selection of [7] returns 7, while [7, 9] returns 0.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				GetSelectedDevicesTask task = new GetSelectedDevicesTask();

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				int result = 0;

				// if task is ready
				if (ready)
				{
					// we need exactly 1 selected device in the list
					if (task.DeviceHandles.Count == 1)
					{
						// get the result
						result = task.DeviceHandles[0];
					}
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Int(result);
			}

			/// <summary>
			/// The help text states the 0 fallback for anything but a single selection.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// No parameters, so null is passed.
					return new FunctionDescription
					(
						this, 
						"Returns the single selected device (handle), or 0 if not exactly 1 device is selected.\n",
						null,
						new FunctionDescription.Parameter("device", Type, "handle of selected device, or 0")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceByIPAddress : Function
		{
			/// <summary>
			/// Script name GetDeviceByIPAddress with an Int handle result.
			/// </summary>
			public GetDeviceByIPAddress() : base("GetDeviceByIPAddress", Value.Types.Int)
			{
			}

			/// <summary>
			/// One string argument, the address.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Trims surrounding whitespace before queuing the lookup, so an address written with
			/// leading or trailing spaces is searched without them. The returned handle is 0 on
			/// timeout and otherwise the task's DeviceHandle.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// get argument
				string ipAddress = stack.PopString().Value.Trim();

				// create task
				GetDeviceByIPAddressTask task = new GetDeviceByIPAddressTask(ipAddress);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result
				int result = 0;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.DeviceHandle;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Int(result);
			}

			/// <summary>
			/// Declares the address parameter and the returned handle.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The return entry is typed Int through Type.
					return new FunctionDescription
					(
						this, 
						"Returns the device with the given IP address",						
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("ipAddress", Value.Types.String, "the device's IP address")
						},
						new FunctionDescription.Parameter("device", Type, "(handle for) the found device")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceName : Function
		{
			/// <summary>
			/// Script name GetDeviceName with a String result.
			/// </summary>
			public GetDeviceName() : base("GetDeviceName", Value.Types.String)
      		{
			}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Reads the name straight from the Device object returned by GetDeviceByHandle, with
			/// no task or wait. An unknown handle gives a null device and the empty string. An
			/// exception while reading Name is swallowed and also gives the empty string, so
			/// scripts cannot tell a missing device from an empty name.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop argument
				Device device = GetDeviceByHandle(stack.PopInt().Value);

				// result
				string result = "";

				// get name if device was found
				if (device != null)
				{
					// The try block confines a failing property read to this call; the empty
					// default stays in place.
					try { result = device.Name; }
					catch (Exception)
					{
					}
				}

				// return result
				return new String(result);
			}

			/// <summary>
			/// Declares the device parameter and the returned name.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The device parameter is typed Int, matching PopInt in GetValue.
					return new FunctionDescription
					(
						this, 
						"Returns the name of the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("name", Type, "the device name")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceNameAndIPAddress : Function
		{
			/// <summary>
			/// Script name GetDeviceNameAndIPAddress with a String result.
			/// </summary>
			public GetDeviceNameAndIPAddress() : base("GetDeviceNameAndIPAddress", Value.Types.String)
      		{
      		}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Same direct-lookup pattern as GetDeviceName. The empty string stands for an unknown
			/// handle or a failing call.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop argument
				Device device = GetDeviceByHandle(stack.PopInt().Value);

				// result
				string result = "";

				// get name and IP address if device was found
				if (device != null)
				{
					// The combined text comes from Device.GetNameAndIPAddress; the help text gives
					// its format as "Name (IPAddress)".
					try { result = device.GetNameAndIPAddress(); }
					catch (Exception)
					{
					}
				}

				// return result
				return new String(result);
			}

			/// <summary>
			/// Help text including the expected format.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The return entry is named "name" but carries the combined text.
					return new FunctionDescription
					(
						this, 
						"Returns the name and IP address of the given device, format \"Name (IPAddress)\".",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("name", Type, "the device name")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceIPAddress : Function
		{
			/// <summary>
			/// Script name GetDeviceIPAddress with a String result.
			/// </summary>
			public GetDeviceIPAddress() : base("GetDeviceIPAddress", Value.Types.String)
      		{
      		}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Reads IPAddress directly from the device and returns its text form, or the empty
			/// string for an unknown handle or a failed read.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop argument
				Device device = GetDeviceByHandle(stack.PopInt().Value);

				// result
				string result = "";

				// get IP address if device was found
				if (device != null)
				{
					// ToString gives the text placed in the result. If IPAddress is null, the
					// NullReferenceException is caught and the empty string is kept.
					try { result = device.IPAddress.ToString(); }
					catch (Exception)
					{
					}
				}

				// return result
				return new String(result);
			}

			/// <summary>
			/// Declares the device parameter and the address result.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Returns the IP address of the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("ipAddress", Type, "the device's IP address")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceHttpPort : Function
		{
			/// <summary>
			/// Script name GetDeviceHttpPort with an Int result.
			/// </summary>
			public GetDeviceHttpPort() : base("GetDeviceHttpPort", Value.Types.Int)
    		{
    		}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Returns 0 for an unknown handle or a failing read, because result starts at 0 and is
			/// replaced only when the read succeeds.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop argument
				Device device = GetDeviceByHandle(stack.PopInt().Value);

				// result
				int result = 0;

				// get HTTP port if device was found
				if (device != null)
				{
					// Reads the device's Port property as the HTTP port.
					try { result = device.Port; }
					catch (Exception)
					{
					}
				}

				// return result
				return new Int(result);
			}

			/// <summary>
			/// Declares the device parameter and the port result.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Int through Type.
					return new FunctionDescription
					(
						this, 
						"Returns the HTTP port used to communicate with the device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("httpPort", Type, "the device's HTTP port")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceUsername : Function
		{
			/// <summary>
			/// Script name GetDeviceUsername with a String result.
			/// </summary>
			public GetDeviceUsername() : base("GetDeviceUsername", Value.Types.String)
			{
			}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Direct read of the login username from the device; the empty string stands for an
			/// unknown handle or a failed read.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop argument
				Device device = GetDeviceByHandle(stack.PopInt().Value);

				// result
				string result = "";

				// get username if device was found
				if (device != null)
				{
					// Any exception from the Username getter is swallowed.
					try { result = device.Username; }
					catch (Exception)
					{
					}
				}

				// return result
				return new String(result);
			}

			/// <summary>
			/// Declares the device parameter and the username result.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Returns the login username used to login to the device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("username", Type, "the device's username")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDevicePassword : Function
		{
			/// <summary>
			/// Script name GetDevicePassword with a String result.
			/// </summary>
			public GetDevicePassword() : base("GetDevicePassword", Value.Types.String)
      		{
      		}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Returns the password held on the Device object as a script string. It is empty for
			/// an unknown handle or a failing read.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop argument
				Device device = GetDeviceByHandle(stack.PopInt().Value);

				// result
				string result = "";

				// get password if device was found
				if (device != null)
				{
					// The text of the Password property is returned exactly as stored.
					try { result = device.Password; }
					catch (Exception)
					{
					}
				}

				// return result
				return new String(result);
			}

			/// <summary>
			/// Declares the device parameter and the password result.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Returns the login password used to login to the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("password", Type, "the device's password")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceModelName : Function
		{
			/// <summary>
			/// Script name GetDeviceModelName with a String result.
			/// </summary>
			public GetDeviceModelName() : base("GetDeviceModelName", Value.Types.String)
      		{
      		}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Direct read of ModelName, with the empty string for a missing device or a failed
			/// read.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop argument
				Device device = GetDeviceByHandle(stack.PopInt().Value);

				// result
				string result = "";

				// get model name if device was found
				if (device != null)
				{
					// The exception guard keeps the empty default.
					try { result = device.ModelName; }
					catch (Exception)
					{
					}
				}

				// return result
				return new String(result);
			}

			/// <summary>
			/// Declares the device parameter and the model name result.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Returns the model name of the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("modelName", Type, "the device's model name")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceProductType : Function
		{
			/// <summary>
			/// Script name GetDeviceProductType with a String result.
			/// </summary>
			public GetDeviceProductType() : base("GetDeviceProductType", Value.Types.String)
    		{
    		}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Direct read of ProductType, with the empty string for a missing device or a failed
			/// read.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop argument
				Device device = GetDeviceByHandle(stack.PopInt().Value);

				// result
				string result = "";

				// get product type if device was found
				if (device != null)
				{
					// The exception guard keeps the empty default.
					try { result = device.ProductType; }
					catch (Exception)
					{
					}
				}

				// return result
				return new String(result);
			}

			/// <summary>
			/// Declares the device parameter and the product type result.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Returns the product type of the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("productType", Type, "the device's product type")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceSerialNumber : Function
		{
			/// <summary>
			/// Script name GetDeviceSerialNumber with a String result.
			/// </summary>
			public GetDeviceSerialNumber() : base("GetDeviceSerialNumber", Value.Types.String)
      		{
      		}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Direct read of SerialNumber, with the empty string for a missing device or a failed
			/// read.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop argument
				Device device = GetDeviceByHandle(stack.PopInt().Value);

				// result
				string result = "";

				// get serial number if device was found
				if (device != null)
				{
					// The exception guard keeps the empty default.
					try { result = device.SerialNumber; }
					catch (Exception)
					{
					}
				}

				// return result
				return new String(result);
			}

			/// <summary>
			/// Declares the device parameter and the serial number result.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Returns the serial number of the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("serialNumber", Type, "the device's serial number")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceMacAddress : Function
		{
			/// <summary>
			/// Script name GetDeviceMacAddress with a String result.
			/// </summary>
			public GetDeviceMacAddress() : base("GetDeviceMacAddress", Value.Types.String)
      		{
      		}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Direct read of MacAddress as stored on the device; its text format is not changed
			/// here.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop argument
				Device device = GetDeviceByHandle(stack.PopInt().Value);

				// result
				string result = "";

				// get MAC address if device was found
				if (device != null)
				{
					// The exception guard keeps the empty default.
					try { result = device.MacAddress; }
					catch (Exception)
					{
					}
				}

				// return result
				return new String(result);
			}

			/// <summary>
			/// Declares the device parameter and the MAC address result.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Returns the MAC address of the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("macAddress", Type, "the device's MAC address")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceDriverName : Function
		{
			/// <summary>
			/// Script name GetDeviceDriverName with a String result.
			/// </summary>
			public GetDeviceDriverName() : base("GetDeviceDriverName", Value.Types.String)
			{
			}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Reads CurrentDriverName from the device; the empty string stands for an unknown
			/// handle or a failed read.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop argument
				Device device = GetDeviceByHandle(stack.PopInt().Value);

				// result
				string result = "";

				// get (current) driver name if device was found
				if (device != null)
				{
					// The property read is CurrentDriverName, not a stored copy of the driverName
					// argument given to AddDevice.
					try { result = device.CurrentDriverName; }
					catch (Exception)
					{
					}
				}

				// return result
				return new String(result);
			}

			/// <summary>
			/// Declares the device parameter and the current driver name result.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Returns the (current) driver name of the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("driverName", Type, "the device's (current) driver name")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceStateString : Function
		{
			/// <summary>
			/// Script name GetDeviceStateString with a String result.
			/// </summary>
			public GetDeviceStateString() : base("GetDeviceStateString", Value.Types.String)
      		{
      		}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Direct read of StateString, so the text reflects the device object at the moment of
			/// the call.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop argument
				Device device = GetDeviceByHandle(stack.PopInt().Value);

				// result
				string result = "";

				// get state string if device was found
				if (device != null)
				{
					// The exception guard keeps the empty default.
					try { result = device.StateString; }
					catch (Exception)
					{
					}
				}

				// return result
				return new String(result);
			}

			/// <summary>
			/// Declares the device parameter and the state string result.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Returns the state string of the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("stateString", Type, "the device's state string")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class IsDeviceOffline : Function
		{
			/// <summary>
			/// Script name IsDeviceOffline with a Bool result.
			/// </summary>
			public IsDeviceOffline() : base("IsDeviceOffline", Value.Types.Bool)
			{
			}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Calls IsOffline on the device directly. An unknown handle or an exception gives
			/// false, so false on its own does not show that the device exists and is online.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop argument
				Device device = GetDeviceByHandle(stack.PopInt().Value);

				// result
				bool result = false;

				// get offline flag if device was found
				if (device != null)
				{
					// Any exception from IsOffline is swallowed and false is kept.
					try { result = device.IsOffline(); }
					catch (Exception)
					{
					}
				}

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device parameter and the offline flag.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this, 
						"Returns whether or not the given device is currently offline.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("isDeviceOffline", Type, "flag indicating offline or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class IsDeviceConnected : Function
		{
			/// <summary>
			/// Script name IsDeviceConnected with a Bool result.
			/// </summary>
			public IsDeviceConnected() : base("IsDeviceConnected", Value.Types.Bool)
			{
			}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Calls IsConnected on the device directly, once. An unknown handle or an exception
			/// also gives false.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop argument
				Device device = GetDeviceByHandle(stack.PopInt().Value);

				// result
				bool result = false;

				// get online flag if device was found
				if (device != null)
				{
					// Any exception from IsConnected is swallowed and false is kept.
					try { result = device.IsConnected(); }
					catch (Exception)
					{
					}
				}

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device parameter and the connected flag.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this, 
						"Returns whether or not the given device is currently connected.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("isDeviceConnected", Type, "flag indicating connected or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class WaitForDeviceConnected : Function
		{
			/// <summary>
			/// Script name WaitForDeviceConnected with a Bool result.
			/// </summary>
			public WaitForDeviceConnected() : base("WaitForDeviceConnected", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Two arguments: the device handle, then the timeout in milliseconds.
			/// </summary>
			public override int ArgumentCount
			{
				// Both values are popped, timeout first.
				get { return 2; }
			}
			
			/// <summary>
			/// Polls IsConnected every 10 ms, up to a number of checks derived from the timeout,
			/// and returns true as soon as one check succeeds. It blocks the calling script for up
			/// to roughly the timeout. An unknown handle returns false at once, without sleeping.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop argument
				int millisecondsTimeout = stack.PopInt().Value;
				// The device handle is the first script argument and is therefore popped second.
				Device device = GetDeviceByHandle(stack.PopInt().Value);

				// result
				bool result = false;

				// interval
				int iter = 1;
				// Timeouts of 10 ms or less, including zero and negative values, still get one
				// check because iter starts at 1.
				if (millisecondsTimeout > 10)
				{
					// Integer division sets the number of 10 ms polls. A timeout of 500 gives 50
					// checks and about 500 ms of sleeping; 25 gives 2, so a remainder below 10 ms
					// is dropped.
					iter = millisecondsTimeout / 10;
				}

				// get online flag if device was found
				if (device != null)
				{
					// An exception from IsConnected ends the loop before result is assigned, so
					// false is returned.
					try 
					{
						// try to connect X times
						while (iter-- > 0)
						{
							// if connected stop trying
							result = device.IsConnected();
							// Stops at the first successful check, so an already connected device
							// returns true without any sleep.
							if (result)
							{
								// Leaving before the Sleep keeps the delay after a connection at
								// zero.
								break;
							}

							// wait a while before trying again
							System.Threading.Thread.Sleep(10); // 10 ms
						}						
					}
					catch (Exception)
					{
					}
				}

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Help text giving the true or false meaning of the result.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The parameters are listed as device, then millisecondsTimeout, the reverse
					// of the pop order.
					return new FunctionDescription
					(
						this, 
						"Waits for the given device to get connected.\n"
							+ "Returns true if connected, or false if timeout waiting.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("millisecondsTimeout", Value.Types.Int, "time to wait")
						},
						new FunctionDescription.Parameter("isDeviceConnected", Type, "flag indicating connected or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class RebootDevice : Function
		{
			/// <summary>
			/// Script name RebootDevice with a Bool result.
			/// </summary>
			public RebootDevice() : base("RebootDevice", Value.Types.Bool)
      		{
      		}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// True means the reboot task reported IsOK within the timeout. This function does not
			/// poll the device afterwards.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				RebootDeviceTask task = new RebootDeviceTask(stack.PopInt().Value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device parameter and the success flag.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this, 
						"Reboots the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class IdentifyDevice : Function
		{
			/// <summary>
			/// Script name IdentifyDevice with a Bool result.
			/// </summary>
			public IdentifyDevice() : base("IdentifyDevice", Value.Types.Bool)
      		{
      		}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Queues IdentifyDeviceTask for the handle; the flag is IsOK when the task is ready,
			/// false otherwise.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				IdentifyDeviceTask task = new IdentifyDeviceTask(stack.PopInt().Value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device parameter and the success flag.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this, 
						"Identifies the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class XmlTag_NetworkSettings : Function
		{
			/// <summary>
			/// Root element name of the network settings XML. EncodeNetworkSettingsXml reads this
			/// same constant, so the value scripts see and the XML produced always agree.
			/// </summary>
			public const string XmlTag = "NetworkSettings";

			/// <summary>
			/// Exposed to scripts as XmlTag_NetworkSettings, returning the tag text.
			/// </summary>
			public XmlTag_NetworkSettings() : base("XmlTag_NetworkSettings", Value.Types.String)
			{
			}

			/// <summary>
			/// Reports the value as constant; GetValue indeed returns the same text on every call.
			/// </summary>
			public override bool IsConstant() { return true; }

			/// <summary>
			/// Pops nothing and returns a new String holding the tag.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// result
				return new String(XmlTag);
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class XmlTag_Dhcp : Function
		{
			/// <summary>
			/// Element name for the DHCP flag, also used by the encoder.
			/// </summary>
			public const string XmlTag = "Dhcp";

			/// <summary>
			/// Exposed to scripts as XmlTag_Dhcp.
			/// </summary>
			public XmlTag_Dhcp() : base("XmlTag_Dhcp", Value.Types.String)
			{
			}

			/// <summary>
			/// Constant, like the other tag functions.
			/// </summary>
			public override bool IsConstant() { return true; }

			/// <summary>
			/// Returns the tag text without touching the stack.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// result
				return new String(XmlTag);
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class XmlTag_IPAddress : Function
		{
			/// <summary>
			/// Element name for the IP address, also used by the encoder.
			/// </summary>
			public const string XmlTag = "IPAddress";

			/// <summary>
			/// Exposed to scripts as XmlTag_IPAddress.
			/// </summary>
			public XmlTag_IPAddress() : base("XmlTag_IPAddress", Value.Types.String)
			{
			}

			/// <summary>
			/// Constant, like the other tag functions.
			/// </summary>
			public override bool IsConstant() { return true; }

			/// <summary>
			/// Returns the tag text without touching the stack.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// result
				return new String(XmlTag);
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class XmlTag_SubnetMask : Function
		{
			/// <summary>
			/// Element name for the subnet mask, also used by the encoder.
			/// </summary>
			public const string XmlTag = "SubnetMask";

			/// <summary>
			/// Exposed to scripts as XmlTag_SubnetMask.
			/// </summary>
			public XmlTag_SubnetMask() : base("XmlTag_SubnetMask", Value.Types.String)
			{
			}

			/// <summary>
			/// Constant, like the other tag functions.
			/// </summary>
			public override bool IsConstant() { return true; }

			/// <summary>
			/// Returns the tag text without touching the stack.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// result
				return new String(XmlTag);
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class XmlTag_DefaultGateway : Function
		{
			/// <summary>
			/// Element name for the default gateway, also used by the encoder.
			/// </summary>
			public const string XmlTag = "DefaultGateway";

			/// <summary>
			/// Exposed to scripts as XmlTag_DefaultGateway.
			/// </summary>
			public XmlTag_DefaultGateway() : base("XmlTag_DefaultGateway", Value.Types.String)
			{
			}

			/// <summary>
			/// Constant, like the other tag functions.
			/// </summary>
			public override bool IsConstant() { return true; }

			/// <summary>
			/// Returns the tag text without touching the stack.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// result
				return new String(XmlTag);
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceNetworkSettings : Function
		{
			/// <summary>
			/// Returns Int because the XML is handed back as a resource handle, not as text.
			/// </summary>
			public GetDeviceNetworkSettings() : base("GetDeviceNetworkSettings", Value.Types.Int)
    		{
    		}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// When the task becomes ready, its DeviceNetworkSettings are encoded to MyXml and
			/// registered with the calling script's ResourceManager, and the handle from Register
			/// is what the script receives. A timeout returns 0 and registers nothing. IsOK is not
			/// consulted, so a ready task with null settings still yields an XML holding only a
			/// Dhcp element set to False.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				GetDeviceNetworkSettingsTask task = new GetDeviceNetworkSettingsTask(stack.PopInt().Value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result
				int result = 0;

				// if task is ready
				if (ready)
				{
					// encode network settings into XML
					MyXml networkSettingsXml = EncodeNetworkSettingsXml(task.DeviceNetworkSettings);

					// register this XML resource
					result = stack.Parent.Script.ResourceManager.Register(networkSettingsXml);
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Int(result);
			}

			/// <summary>
			/// The help text shows the XML layout, using the same tag names as the XmlTag
			/// constants.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The return entry documents the value as a handle for the XML.
					return new FunctionDescription
					(
						this, 
						"Returns the network settings of the given device.\n"
						+ "The network settings are returned in an XML with following structure\n"
						+ "<NetworkSettings>\n"
						+ "  <Dhcp>True or False</Dhcp>\n"
						+ "  <IPAddress>the dotted IP address</IPAddress>\n"
						+ "  <SubnetMask>the subnet mask's dotted IP address</SubnetMask>\n"
						+ "  <DefaultGateway>the default gateway's dotted address</DefaultGateway>\n"
						+ "</NetworkSettings>\n",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("networkSettingsXml", Type, "(handle for) the network settings XML")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class ChangeDeviceNetworkSettings : Function
		{
			/// <summary>
			/// Script name ChangeDeviceNetworkSettings with a Bool result.
			/// </summary>
			public ChangeDeviceNetworkSettings() : base("ChangeDeviceNetworkSettings", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Five arguments, in script order: device, dhcp flag, IP address, subnet mask and
			/// default gateway.
			/// </summary>
			public override int ArgumentCount
			{
				// All five values are popped, the device handle last.
				get { return 5; }
			}

			/// <summary>
			/// The four setting arguments are popped into locals first, and the device handle is
			/// popped last, as the first constructor argument. Moving that PopInt ahead of the
			/// other pops would take the wrong stack entry as the handle.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				string defaultGatewayString = stack.PopString().Value;
				// The mask is the fourth script argument, so it is popped second.
				string subnetMaskString = stack.PopString().Value;
				// The IP address is popped third.
				string ipAddressString = stack.PopString().Value;
				// dhcp is popped after the three strings because it is the second script argument.
				// The address strings are passed on whatever its value, and how they are used when
				// it is true is up to the task.
				bool dhcp = stack.PopBool().Value;

				// create task
				ChangeDeviceNetworkSettingsTask task = new ChangeDeviceNetworkSettingsTask
				(
					stack.PopInt().Value,
					dhcp,
					ipAddressString,
					subnetMaskString,
					defaultGatewayString
				);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the five parameters in script order.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The parameter list must stay in the same order as the reverse of the pops in
					// GetValue.
					return new FunctionDescription
					(
						this, 
						"Changes the network settings of the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("dhcp", Value.Types.Bool, "dhcp enable flag"),
							new FunctionDescription.Parameter("ipAddress", Value.Types.String, "static IP address"),
							new FunctionDescription.Parameter("subnetMask", Value.Types.String, "static IP address"),
							new FunctionDescription.Parameter("defaultGateway", Value.Types.String, "static IP address")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class ChangeDevicePassword : Function
		{
			/// <summary>
			/// Script name ChangeDevicePassword with a Bool result.
			/// </summary>
			public ChangeDevicePassword() : base("ChangeDevicePassword", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Two arguments: device handle, then new password.
			/// </summary>
			public override int ArgumentCount
			{
				// Both values are popped, password first.
				get { return 2; }
			}

			/// <summary>
			/// newPassword, the last script argument, is popped before the device handle, which is
			/// read inline in the task constructor. The password is not checked here, so an empty
			/// string is passed on as it is.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop argument
				string newPassword = stack.PopString().Value;

				// create task
				ChangeDevicePasswordTask task = new ChangeDevicePasswordTask(stack.PopInt().Value, newPassword);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device and newPassword parameters.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this, 
						"Changes the password of the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("newPassword", Value.Types.String, "the new password")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceParameters : Function
		{
			/// <summary>
			/// Script name GetDeviceParameters with a String result.
			/// </summary>
			public GetDeviceParameters() : base("GetDeviceParameters", Value.Types.String)
			{
			}

			/// <summary>
			/// Three arguments: device, parameter filter path and update flag.
			/// </summary>
			public override int ArgumentCount
			{
				// All three are popped, update first.
				get { return 3; }
			}

			/// <summary>
			/// Pops update, then paramsPath, then the device handle; the fourth constructor
			/// argument is always false here. The task's DeviceParameters text is returned only
			/// when the task is both ready and IsOK. Otherwise the script gets the empty string,
			/// which covers both failure and timeout.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				bool update = stack.PopBool().Value;
				// The filter path is passed through without normalising.
				string paramsPath = stack.PopString().Value;

				// create task
				GetDeviceParametersTask task = new GetDeviceParametersTask(stack.PopInt().Value, paramsPath, update, false);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				string result = "";

				// if task is ready
				if (ready && task.IsOK())
				{
					// get the result
					result = task.DeviceParameters;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new String(result);
			}

			/// <summary>
			/// The help text describes the result as paramPath=valueString lines.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The parameter entries follow script order: device, paramsPath, update.
					return new FunctionDescription
					(
						this, 
						"Get the specified parameters from the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("paramsPath", Value.Types.String, "the parameters filter path"),
							new FunctionDescription.Parameter("update", Value.Types.Bool, "update flag")
						},
						new FunctionDescription.Parameter("parametersList", Type, "multi-line string with paramPath=valueString lines")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceParameter : Function
		{
			/// <summary>
			/// Script name GetDeviceParameter with a String result.
			/// </summary>
			public GetDeviceParameter() : base("GetDeviceParameter", Value.Types.String)
			{
			}

			/// <summary>
			/// Three arguments: device, parameter path and update flag.
			/// </summary>
			public override int ArgumentCount
			{
				// All three are popped, update first.
				get { return 3; }
			}

			/// <summary>
			/// Reads a single parameter through GetDeviceParameterTask. The result is its
			/// ValueString when the task is ready and IsOK, otherwise the empty string. The typed
			/// getters below use the same task with the same arguments.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				bool update = stack.PopBool().Value;
				// The path is the second script argument.
				string paramPath = stack.PopString().Value;

				// create task
				GetDeviceParameterTask task = new GetDeviceParameterTask(stack.PopInt().Value, paramPath, update, false);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				string result = "";

				// if task is ready
				if (ready && task.IsOK())
				{
					// get the result
					result = task.ValueString;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new String(result);
			}

			/// <summary>
			/// Declares the three parameters and the string result.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Get the specified parameter from the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("paramPath", Value.Types.String, "the parameter path"),
							new FunctionDescription.Parameter("update", Value.Types.Bool, "update flag")
						},
						new FunctionDescription.Parameter("valueString", Type, "the parameter's value as a string")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceIntParameter : Function
		{
			/// <summary>
			/// Script name GetDeviceIntParameter with an Int result.
			/// </summary>
			public GetDeviceIntParameter() : base("GetDeviceIntParameter", Value.Types.Int)
			{
			}

			/// <summary>
			/// Four arguments: device, path, update flag and the default value.
			/// </summary>
			public override int ArgumentCount
			{
				// All four are popped, the default first.
				get { return 4; }
			}

			/// <summary>
			/// defaultValue, the last script argument, is popped first and becomes the initial
			/// result. So it is returned on timeout, on a task that is not IsOK, and on text that
			/// does not parse.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				int defaultValue = stack.PopInt().Value;
				// The update flag is passed to the task unchanged.
				bool update = stack.PopBool().Value;
				// The path is popped third; the device handle follows inline in the task
				// constructor.
				string paramPath = stack.PopString().Value;

				// create task
				GetDeviceParameterTask task = new GetDeviceParameterTask(stack.PopInt().Value, paramPath, update, false);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				int result = defaultValue;

				// if task is ready
				if (ready && task.IsOK())
				{
					// get the result
					try
					{
						// int.Parse uses the current culture and rejects fractions and
						// out-of-range text: "42" gives 42, while "4.2", "" or "3000000000" throw
						// and leave the default. A null ValueString throws ArgumentNullException
						// and also leaves the default.
						result = int.Parse(task.ValueString);
					}
					catch (Exception)
					{

					}
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Int(result);
			}

			/// <summary>
			/// The help text states the default-value fallback.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The parameters are listed in script order, with defaultValue last.
					return new FunctionDescription
					(
						this, 
						"Get the specified parameter from the given device.\n"
						+ "If the value cannot be cast, the default value is used.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("paramPath", Value.Types.String, "the parameter path"),
							new FunctionDescription.Parameter("update", Value.Types.Bool, "update flag"),
							new FunctionDescription.Parameter("defaultValue", Value.Types.Int, "the default value")
						},
						new FunctionDescription.Parameter("value", Type, "the parameter's value as an int")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceFloatParameter : Function
		{
			/// <summary>
			/// Script name GetDeviceFloatParameter with a Double result.
			/// </summary>
			public GetDeviceFloatParameter() : base("GetDeviceFloatParameter", Value.Types.Double)
			{
			}

			/// <summary>
			/// Four arguments: device, path, update flag and a Double default.
			/// </summary>
			public override int ArgumentCount
			{
				// All four are popped, the default first.
				get { return 4; }
			}

			/// <summary>
			/// Same flow as GetDeviceIntParameter, but the default is popped as a Double and the
			/// conversion uses the script library's string-to-double routine.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				double defaultValue = stack.PopDouble().Value;
				// update is the third script argument.
				bool update = stack.PopBool().Value;
				// The path is popped before the device handle.
				string paramPath = stack.PopString().Value;

				// create task
				GetDeviceParameterTask task = new GetDeviceParameterTask(stack.PopInt().Value, paramPath, update, false);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				double result = defaultValue;

				// if task is ready
				if (ready && task.IsOK())
				{
					// get the result
					try
					{
						result = new ValueString(task.ValueString).ToDouble();
					}
					catch (Exception)
					{

					}
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Double(result);
			}

			/// <summary>
			/// The help text states the default-value fallback.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The default parameter is typed Double, matching PopDouble.
					return new FunctionDescription
					(
						this, 
						"Get the specified parameter from the given device.\n"
						+ "If the value cannot be cast, the default value is used.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("paramPath", Value.Types.String, "the parameter path"),
							new FunctionDescription.Parameter("update", Value.Types.Bool, "update flag"),
							new FunctionDescription.Parameter("defaultValue", Value.Types.Double, "the default value")
						},
						new FunctionDescription.Parameter("value", Type, "the parameter's value as a float")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceBoolParameter : Function
		{
			/// <summary>
			/// Script name GetDeviceBoolParameter with a Bool result.
			/// </summary>
			public GetDeviceBoolParameter() : base("GetDeviceBoolParameter", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Four arguments: device, path, update flag and a Bool default.
			/// </summary>
			public override int ArgumentCount
			{
				// All four are popped, the default first.
				get { return 4; }
			}

			/// <summary>
			/// Same flow as the other typed getters, with a Bool default and bool.Parse as the
			/// conversion.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				bool defaultValue = stack.PopBool().Value;
				// The second Bool pop is the update flag; the first was the default, and swapping
				// them would swap their meanings.
				bool update = stack.PopBool().Value;
				// The path is popped before the device handle.
				string paramPath = stack.PopString().Value;

				// create task
				GetDeviceParameterTask task = new GetDeviceParameterTask(stack.PopInt().Value, paramPath, update, false);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = defaultValue;

				// if task is ready
				if (ready && task.IsOK())
				{
					// get the result
					try
					{
						// bool.Parse accepts only "True" or "False", in any letter case and with
						// surrounding whitespace: "true" gives true, while "1", "yes" or "on"
						// throw and leave the default.
						result = bool.Parse(task.ValueString);
					}
					catch (Exception)
					{

					}
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// The help text states the default-value fallback.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The default parameter is typed Bool, matching the first PopBool.
					return new FunctionDescription
					(
						this, 
						"Get the specified parameter from the given device.\n"
						+ "If the value cannot be cast, the default value is used.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("paramPath", Value.Types.String, "the parameter path"),
							new FunctionDescription.Parameter("update", Value.Types.Bool, "update flag"),
							new FunctionDescription.Parameter("defaultValue", Value.Types.Bool, "the default value")
						},
						new FunctionDescription.Parameter("value", Type, "the parameter's value as a bool")
					);
				}
			}
		}	
		
		// ------------------------------------------------------------------------------------------------

		public class WriteDeviceParameter : Function
		{
			/// <summary>
			/// Returns String, the value text the write task reports back, rather than a success
			/// flag.
			/// </summary>
			public WriteDeviceParameter() : base("WriteDeviceParameter", Value.Types.String)
			{
			}

			/// <summary>
			/// Three arguments: device, path and value text.
			/// </summary>
			public override int ArgumentCount
			{
				// All three are popped, the value first.
				get { return 3; }
			}

			/// <summary>
			/// Pops value, then paramPath, then the device handle. The result is the task's
			/// ValueString when the task is ready and IsOK, otherwise the empty string, so an empty
			/// result covers both a failed write and a timeout.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				string value = stack.PopString().Value;
				// The path is the second script argument.
				string paramPath = stack.PopString().Value;

				// create task
				WriteDeviceParameterTask task = new WriteDeviceParameterTask(stack.PopInt().Value, paramPath, value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				string result = "";

				// if task is ready
				if (ready && task.IsOK())
				{
					// get the result
					result = task.ValueString;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new String(result);
			}

			/// <summary>
			/// Declares the three parameters and the string result.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The value parameter is typed String here.
					return new FunctionDescription
					(
						this, 
						"Write the specified parameter to the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("paramPath", Value.Types.String, "the parameter path"),
							new FunctionDescription.Parameter("value", Value.Types.String, "the value to write")
						},
						new FunctionDescription.Parameter("valueString", Type, "the parameter's value as a string")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class WriteDeviceIntParameter : Function
		{
			/// <summary>
			/// Also returns the reported value as a String, even though the input is an int.
			/// </summary>
			public WriteDeviceIntParameter() : base("WriteDeviceIntParameter", Value.Types.String)
			{
			}

			/// <summary>
			/// Three arguments: device, path and an Int value.
			/// </summary>
			public override int ArgumentCount
			{
				// All three are popped, the int value first.
				get { return 3; }
			}

			/// <summary>
			/// The int is converted with ToString in the current culture before being sent through
			/// the same WriteDeviceParameterTask as the string version; for example 42 is sent as
			/// "42".
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				int value = stack.PopInt().Value;
				// The path is popped before the device handle.
				string paramPath = stack.PopString().Value;

				// create task
				WriteDeviceParameterTask task = new WriteDeviceParameterTask(stack.PopInt().Value, paramPath, value.ToString());

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				string result = "";

				// if task is ready
				if (ready && task.IsOK())
				{
					// get the result
					result = task.ValueString;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new String(result);
			}

			/// <summary>
			/// The value parameter is typed Int, matching PopInt.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Write the specified parameter to the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("paramPath", Value.Types.String, "the parameter path"),
							new FunctionDescription.Parameter("value", Value.Types.Int, "the value to write")
						},
						new FunctionDescription.Parameter("valueString", Type, "the parameter's value as a string")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class WriteDeviceFloatParameter : Function
		{
			/// <summary>
			/// Returns the reported value as a String.
			/// </summary>
			public WriteDeviceFloatParameter() : base("WriteDeviceFloatParameter", Value.Types.String)
			{
			}

			/// <summary>
			/// Three arguments: device, path and a Double value.
			/// </summary>
			public override int ArgumentCount
			{
				// All three are popped, the double first.
				get { return 3; }
			}

			/// <summary>
			/// double.ToString uses the current culture, so 1.5 is sent as "1.5" or "1,5" depending
			/// on the decimal separator of the running system.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				double value = stack.PopDouble().Value;
				// The path is popped before the device handle.
				string paramPath = stack.PopString().Value;

				// create task
				WriteDeviceParameterTask task = new WriteDeviceParameterTask(stack.PopInt().Value, paramPath, value.ToString());

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				string result = "";

				// if task is ready
				if (ready && task.IsOK())
				{
					// get the result
					result = task.ValueString;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new String(result);
			}

			/// <summary>
			/// The value parameter is typed Double, matching PopDouble.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Write the specified parameter to the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("paramPath", Value.Types.String, "the parameter path"),
							new FunctionDescription.Parameter("value", Value.Types.Double, "the value to write")
						},
						new FunctionDescription.Parameter("valueString", Type, "the parameter's value as a string")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class WriteDeviceBoolParameter : Function
		{
			/// <summary>
			/// Returns the reported value as a String.
			/// </summary>
			public WriteDeviceBoolParameter() : base("WriteDeviceBoolParameter", Value.Types.String)
			{
			}

			/// <summary>
			/// Three arguments: device, path and a Bool value.
			/// </summary>
			public override int ArgumentCount
			{
				// All three are popped, the bool first.
				get { return 3; }
			}

			/// <summary>
			/// bool.ToString sends "True" or "False", capitalised; bool.Parse in
			/// GetDeviceBoolParameter accepts the same forms when reading back.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				bool value = stack.PopBool().Value;
				// The path is popped before the device handle.
				string paramPath = stack.PopString().Value;

				// create task
				WriteDeviceParameterTask task = new WriteDeviceParameterTask(stack.PopInt().Value, paramPath, value.ToString());

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				string result = "";

				// if task is ready
				if (ready && task.IsOK())
				{
					// get the result
					result = task.ValueString;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new String(result);
			}

			/// <summary>
			/// The value parameter is typed Bool, matching PopBool.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Write the specified parameter to the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("paramPath", Value.Types.String, "the parameter path"),
							new FunctionDescription.Parameter("value", Value.Types.Bool, "the value to write")
						},
						new FunctionDescription.Parameter("valueString", Type, "the parameter's value as a string")
					);
				}
			}
		}	
		
		// ------------------------------------------------------------------------------------------------

		public class AddDeviceParameterToLogging : Function
		{
			/// <summary>
			/// Script name AddDeviceParameterToLogging with a Bool result.
			/// </summary>
			public AddDeviceParameterToLogging() : base("AddDeviceParameterToLogging", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Two arguments: device handle and parameter path.
			/// </summary>
			public override int ArgumentCount
			{
				// Both are popped, the path first.
				get { return 2; }
			}

			/// <summary>
			/// Success needs both a ready task and IsOK. The result is set to true directly rather
			/// than copied from IsOK, which gives the same value.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				string paramPath = stack.PopString().Value;

				// create task
				AddDeviceParameterToLoggingTask task = new AddDeviceParameterToLoggingTask(stack.PopInt().Value, paramPath);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready && task.IsOK())
				{
					// get the result
					result = true;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device and paramPath parameters.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this,
						"Add the specified parameter from the given device to the logging engine.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("paramPath", Value.Types.String, "the parameter path")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class RemoveDeviceParameterFromLogging : Function
		{
			/// <summary>
			/// Script name RemoveDeviceParameterFromLogging with a Bool result.
			/// </summary>
			public RemoveDeviceParameterFromLogging() : base("RemoveDeviceParameterFromLogging", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Two arguments: device handle and parameter path.
			/// </summary>
			public override int ArgumentCount
			{
				// Both are popped, the path first.
				get { return 2; }
			}

			/// <summary>
			/// Mirrors AddDeviceParameterToLogging with the removal task; true only for a ready
			/// task that reports IsOK.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				string paramPath = stack.PopString().Value;

				// create task
				RemoveDeviceParameterFromLoggingTask task = new RemoveDeviceParameterFromLoggingTask(stack.PopInt().Value, paramPath);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready && task.IsOK())
				{
					// get the result
					result = true;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device and paramPath parameters.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this,
						"Remove the specified parameter from the given device, from the logging engine.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("paramPath", Value.Types.String, "the parameter path")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class StartParameterLogging : Function
		{
			/// <summary>
			/// Script name StartParameterLogging with a Bool result.
			/// </summary>
			public StartParameterLogging() : base("StartParameterLogging", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Two arguments: log filename, then logging interval.
			/// </summary>
			public override int ArgumentCount
			{
				// Both are popped, the interval first.
				get { return 2; }
			}

			/// <summary>
			/// loggingInterval is popped first and the filename second, inline in the constructor.
			/// The interval is passed through unchanged, including zero or negative values, and its
			/// unit is not fixed by this code.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				int loggingInterval = stack.PopInt().Value;

				// create task
				StartParameterLoggingTask task = new StartParameterLoggingTask(stack.PopString().Value, loggingInterval);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready && task.IsOK())
				{
					// get the result
					result = true;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the filename and interval parameters.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this,
						"Start the logging engine.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("filename", Value.Types.String, "the filenmae to log to"),
							new FunctionDescription.Parameter("loggingInterval", Value.Types.Int, "the logging interval")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class StopParameterLogging : Function
		{
			/// <summary>
			/// Script name StopParameterLogging with a Bool result.
			/// </summary>
			public StopParameterLogging() : base("StopParameterLogging", Value.Types.Bool)
			{
			}

			/// <summary>
			/// No arguments.
			/// </summary>
			public override int ArgumentCount
			{
				// Nothing is popped.
				get { return 0; }
			}

			/// <summary>
			/// Queues StopParameterLoggingTask; true only when it becomes ready and reports IsOK.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				StopParameterLoggingTask task = new StopParameterLoggingTask();

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready && task.IsOK())
				{
					// get the result
					result = true;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// No parameters, so null is passed.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this,
						"Stop the logging engine.",
						null,						
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class ShowDeviceVideo : Function
		{
			/// <summary>
			/// Script name ShowDeviceVideo with a Bool result.
			/// </summary>
			public ShowDeviceVideo() : base("ShowDeviceVideo", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Two arguments: device handle and RTSP URI.
			/// </summary>
			public override int ArgumentCount
			{
				// Both are popped, the URI first.
				get { return 2; }
			}

			/// <summary>
			/// Pops the RTSP URI, then the device handle. A URI returned by GetDeviceVideoRtspUris
			/// or GetDeviceVideoRtspUri can be passed here as it is; this code does not check it.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				string rtspUri = stack.PopString().Value;

				// create task
				ShowDeviceVideoTask task = new ShowDeviceVideoTask(stack.PopInt().Value, rtspUri);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device and rtspUri parameters.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this, 
						"Shows video from the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("rtspUri", Value.Types.String, "the video RTSP URI to show video from")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceVideoRtspUris : Function
		{
			/// <summary>
			/// Declared Void although GetValue returns a list of strings, as the help text notes.
			/// </summary>
			public GetDeviceVideoRtspUris() : base("GetDeviceVideoRtspUris", Value.Types.Void)
			{
			}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// On readiness, the task's URI collection is turned into an array for the ValueList.
			/// On timeout, an empty ValueList of element type String is returned, so scripts always
			/// receive a list.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				GetDeviceVideoRtspUrisTask task = new GetDeviceVideoRtspUrisTask(stack.PopInt().Value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				ValueList result;
				// Only readiness is checked; IsOK is not consulted before DeviceVideoRtspUris is
				// read.
				if (task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds))
				{
					// get the result
					result = new ValueList(task.DeviceVideoRtspUris.ToArray());
				}
				else
				{
					// Built from the element type alone, since there is no array to build it from.
					result = new ValueList(Value.Types.String); // empty string list
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return result;
			}

			/// <summary>
			/// The help text points out that the real return value is string[].
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The return entry's name itself spells out the string[] type.
					return new FunctionDescription
					(
						this, 
						"Get the video RTSP URI's from the given device.\n"
						+ "Note that the mentioned return value is actually string[].",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("string[] rtspUri's", Type, "string list of the possible video RTSP URI's")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetDeviceVideoRtspUri : Function
		{
			/// <summary>
			/// Script name GetDeviceVideoRtspUri with a String result.
			/// </summary>
			public GetDeviceVideoRtspUri() : base("GetDeviceVideoRtspUri", Value.Types.String)
			{

			}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// A null or empty URI from the task becomes the empty string before wrapping, so
			/// scripts never receive a null string value. The same empty string also stands for a
			/// timeout.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				GetDeviceVideoRtspUriTask task = new GetDeviceVideoRtspUriTask(stack.PopInt().Value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				string result = "";

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.DeviceVideoRtspUri;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new String((string.IsNullOrEmpty(result)) ? "" : result);
			}

			/// <summary>
			/// The help text describes the result as the first video URI.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Get the first video RTSP URI from the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("rtspUri", Type, "the device's first video MPEG RTSP URI")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class PtzContinuousMove : Function
		{
			/// <summary>
			/// Script name PtzContinuousMove with a Bool result.
			/// </summary>
			public PtzContinuousMove() : base("PtzContinuousMove", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Four arguments: device, then pan, tilt and zoom speed.
			/// </summary>
			public override int ArgumentCount
			{
				// All four are popped, zoom speed first.
				get { return 4; }
			}

			/// <summary>
			/// The speeds stay strings, so an empty string can mean no movement on that axis, as
			/// the help text says. They reach the task unparsed; the [-1..1] range is not checked
			/// here.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				string zoomSpeed = stack.PopString().Value;
				// Tilt is the third script argument.
				string tiltSpeed = stack.PopString().Value;
				// Pan is popped last of the speeds, just before the device handle.
				string panSpeed = stack.PopString().Value;

				// create task
				PtzContinuousMoveTask task = new PtzContinuousMoveTask(stack.PopInt().Value, panSpeed, tiltSpeed, zoomSpeed);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Documents each speed's range and the empty-string meaning.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The parameters are listed in script order: device, pan, tilt, zoom.
					return new FunctionDescription
					(
						this, 
						"Moves the PTZ unit continuously.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("panSpeed", Value.Types.String, "pan speed [-1..1], or empty string for no pantilt movement"),
							new FunctionDescription.Parameter("tiltSpeed", Value.Types.String, "tilt speed [-1..1], or empty string for no pantilt movement"),
							new FunctionDescription.Parameter("zoomSpeed", Value.Types.String, "zoom speed [-1..1], or empty string for no zoom movement")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class PtzAbsoluteMove : Function
		{
			/// <summary>
			/// Script name PtzAbsoluteMove with a Bool result.
			/// </summary>
			public PtzAbsoluteMove() : base("PtzAbsoluteMove", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Four arguments: device, then pan, tilt and zoom position.
			/// </summary>
			public override int ArgumentCount
			{
				// All four are popped, zoom first.
				get { return 4; }
			}

			/// <summary>
			/// Same popping and passing as PtzContinuousMove, but with target positions. The help
			/// text gives zoom the range [0..1] instead of [-1..1].
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				string zoomPosition = stack.PopString().Value;
				// Tilt position, the third script argument.
				string tiltPosition = stack.PopString().Value;
				// Pan position, popped just before the device handle.
				string panPosition = stack.PopString().Value;

				// create task
				PtzAbsoluteMoveTask task = new PtzAbsoluteMoveTask(stack.PopInt().Value, panPosition, tiltPosition, zoomPosition);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Documents each position's range and the empty-string meaning.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The parameters are listed in script order.
					return new FunctionDescription
					(
						this, 
						"Moves the PTZ unit to the given absolute position.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("panPosition", Value.Types.String, "pan position [-1..1], or empty string for no pantilt movement"),
							new FunctionDescription.Parameter("tiltPosition", Value.Types.String, "tilt position [-1..1], or empty string for no pantilt movement"),
							new FunctionDescription.Parameter("zoomPosition", Value.Types.String, "zoom position [0..1], or empty string for no zoom movement")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class PtzRelativeMove : Function
		{
			/// <summary>
			/// Script name PtzRelativeMove with a Bool result.
			/// </summary>
			public PtzRelativeMove() : base("PtzRelativeMove", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Four arguments: device, then pan, tilt and zoom translation.
			/// </summary>
			public override int ArgumentCount
			{
				// All four are popped, zoom first.
				get { return 4; }
			}

			/// <summary>
			/// Translations are passed as unparsed strings like the other move functions; the task
			/// interprets them.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				string zoomTranslation = stack.PopString().Value;
				// Tilt translation, the third script argument.
				string tiltTranslation = stack.PopString().Value;
				// Pan translation, popped just before the device handle.
				string panTranslation = stack.PopString().Value;

				// create task
				PtzRelativeMoveTask task = new PtzRelativeMoveTask(stack.PopInt().Value, panTranslation, tiltTranslation, zoomTranslation);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Documents each translation's range and the empty-string meaning.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The parameters are listed in script order.
					return new FunctionDescription
					(
						this, 
						"Moves the PTZ unit over the given translation.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("panTranslation", Value.Types.String, "pan translation [-1..1], or empty string for no pantilt movement"),
							new FunctionDescription.Parameter("tiltTranslation", Value.Types.String, "tilt translation [-1..1], or empty string for no pantilt movement"),
							new FunctionDescription.Parameter("zoomTranslation", Value.Types.String, "zoom translation [-1..1], or empty string for no zoom movement")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}	
				
		// ------------------------------------------------------------------------------------------------

		public class PtzGetStatus : Function
		{
			/// <summary>
			/// Script name PtzGetStatus with a String result.
			/// </summary>
			public PtzGetStatus() : base("PtzGetStatus", Value.Types.String)
			{
			}

			/// <summary>
			/// Two arguments: device handle and forced-update flag.
			/// </summary>
			public override int ArgumentCount
			{
				// Both are popped, the flag first.
				get { return 2; }
			}

			/// <summary>
			/// Returns the task's PtzStatus text as it is when the task is ready; the help text
			/// gives its layout as panPosition;tiltPosition;zoomPosition. A timeout gives the empty
			/// string.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				bool forcedUpdate = stack.PopBool().Value;

				// create task
				PtzGetStatusTask task = new PtzGetStatusTask(stack.PopInt().Value, forcedUpdate);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				string result = "";

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.PtzStatus;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new String(result);
			}

			/// <summary>
			/// Documents the semicolon-separated status layout.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Get the PTZ status from the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("forcedUpdate", Value.Types.Bool, "flag indicating forced update or not")
						},
						new FunctionDescription.Parameter("ptzStatus", Type, "the status panPosition;tiltPosition;zoomPosition")
					);
				}
			}
		}		
		
		// ------------------------------------------------------------------------------------------------

		public class PtzGetPanPosition : Function
		{
			/// <summary>
			/// Returns the position as a String, so that an unavailable position can be given as
			/// the empty string.
			/// </summary>
			public PtzGetPanPosition() : base("PtzGetPanPosition", Value.Types.String)
			{
			}

			/// <summary>
			/// Two arguments: device handle and forced-update flag.
			/// </summary>
			public override int ArgumentCount
			{
				// Both are popped, the flag first.
				get { return 2; }
			}

			/// <summary>
			/// NaN from the task stands for no position and gives the empty string, as does a
			/// timeout. Any other value is formatted with double.ToString in the current culture,
			/// for example 0.25 as "0.25" or "0,25".
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				bool forcedUpdate = stack.PopBool().Value;

				// create task
				PtzGetPanPositionTask task = new PtzGetPanPositionTask(stack.PopInt().Value, forcedUpdate);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				string result = "";

				// if task is ready
				if (ready)
				{
					// get the result
					if (!double.IsNaN(task.PanPosition))
					{
						// Culture-dependent formatting, so scripts parsing this value must expect
						// the local decimal separator.
						result = task.PanPosition.ToString();
					}
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new String(result);
			}

			/// <summary>
			/// Declares the device and forcedUpdate parameters.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Get the PTZ pan position from the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("forcedUpdate", Value.Types.Bool, "flag indicating forced update or not")
						},
						new FunctionDescription.Parameter("panPosition", Type, "the returned pan position")
					);
				}
			}
		}	
		
		// ------------------------------------------------------------------------------------------------

		public class PtzGetTiltPosition : Function
		{
			/// <summary>
			/// Tilt counterpart of PtzGetPanPosition, also returning a String.
			/// </summary>
			public PtzGetTiltPosition() : base("PtzGetTiltPosition", Value.Types.String)
			{
			}

			/// <summary>
			/// Two arguments: device handle and forced-update flag.
			/// </summary>
			public override int ArgumentCount
			{
				// Both are popped, the flag first.
				get { return 2; }
			}

			/// <summary>
			/// Same NaN-to-empty rule and culture-dependent formatting as the pan query.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				bool forcedUpdate = stack.PopBool().Value;

				// create task
				PtzGetTiltPositionTask task = new PtzGetTiltPositionTask(stack.PopInt().Value, forcedUpdate);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				string result = "";

				// if task is ready
				if (ready)
				{
					// get the result
					if (!double.IsNaN(task.TiltPosition))
					{
						// Formatted with the current culture.
						result = task.TiltPosition.ToString();
					}
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new String(result);
			}

			/// <summary>
			/// Declares the device and forcedUpdate parameters.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Get the PTZ tilt position from the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("forcedUpdate", Value.Types.Bool, "flag indicating forced update or not")
						},
						new FunctionDescription.Parameter("tiltPosition", Type, "the returned tilt position")
					);
				}
			}
		}	
		
		// ------------------------------------------------------------------------------------------------

		public class PtzGetZoomPosition : Function
		{
			/// <summary>
			/// Zoom counterpart of PtzGetPanPosition, also returning a String.
			/// </summary>
			public PtzGetZoomPosition() : base("PtzGetZoomPosition", Value.Types.String)
			{
			}

			/// <summary>
			/// Two arguments: device handle and forced-update flag.
			/// </summary>
			public override int ArgumentCount
			{
				// Both are popped, the flag first.
				get { return 2; }
			}

			/// <summary>
			/// Same NaN-to-empty rule and culture-dependent formatting as the pan query.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				bool forcedUpdate = stack.PopBool().Value;

				// create task
				PtzGetZoomPositionTask task = new PtzGetZoomPositionTask(stack.PopInt().Value, forcedUpdate);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				string result = "";

				// if task is ready
				if (ready)
				{
					// get the result
					if (!double.IsNaN(task.ZoomPosition))
					{
						// Formatted with the current culture.
						result = task.ZoomPosition.ToString();
					}
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new String(result);
			}

			/// <summary>
			/// Declares the device and forcedUpdate parameters.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Get the PTZ zoom position from the given device.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("forcedUpdate", Value.Types.Bool, "flag indicating forced update or not")
						},
						new FunctionDescription.Parameter("zoomPosition", Type, "the returned zoom position")
					);
				}
			}
		}					

		// ------------------------------------------------------------------------------------------------

		public class PtzSetPreset : Function
		{
			/// <summary>
			/// Script name PtzSetPreset with a Bool result.
			/// </summary>
			public PtzSetPreset() : base("PtzSetPreset", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Two arguments: device handle and preset number.
			/// </summary>
			public override int ArgumentCount
			{
				// Both are popped, the preset number first.
				get { return 2; }
			}

			/// <summary>
			/// presetNumber, the last script argument, is popped before the device handle. The
			/// number is not range-checked here.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				int presetNumber = stack.PopInt().Value;

				// create task
				PtzSetPresetTask task = new PtzSetPresetTask(stack.PopInt().Value, presetNumber);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device and presetNumber parameters.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this, 
						"Saves the current PTZ position under the given presetNumber.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("presetNumber", Value.Types.Int, "preset number")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class PtzGotoPreset : Function
		{
			/// <summary>
			/// Script name PtzGotoPreset with a Bool result.
			/// </summary>
			public PtzGotoPreset() : base("PtzGotoPreset", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Two arguments: device handle and preset number.
			/// </summary>
			public override int ArgumentCount
			{
				// Both are popped, the preset number first.
				get { return 2; }
			}

			/// <summary>
			/// Same argument handling as PtzSetPreset, queuing PtzGotoPresetTask instead.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				int presetNumber = stack.PopInt().Value;

				// create task
				PtzGotoPresetTask task = new PtzGotoPresetTask(stack.PopInt().Value, presetNumber);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device and presetNumber parameters.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this, 
						"Goto the given presetNumber.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("presetNumber", Value.Types.Int, "preset number")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class PtzClearPreset : Function
		{
			/// <summary>
			/// Script name PtzClearPreset with a Bool result.
			/// </summary>
			public PtzClearPreset() : base("PtzClearPreset", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Two arguments: device handle and preset number.
			/// </summary>
			public override int ArgumentCount
			{
				// Both are popped, the preset number first.
				get { return 2; }
			}

			/// <summary>
			/// Same argument handling as PtzSetPreset, queuing PtzClearPresetTask.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				int presetNumber = stack.PopInt().Value;

				// create task
				PtzClearPresetTask task = new PtzClearPresetTask(stack.PopInt().Value, presetNumber);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device and presetNumber parameters.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this, 
						"Clear the given presetNumber.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("presetNumber", Value.Types.Int, "preset number")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class PtzClearPresets : Function
		{
			/// <summary>
			/// Script name PtzClearPresets with a Bool result.
			/// </summary>
			public PtzClearPresets() : base("PtzClearPresets", Value.Types.Bool)
			{
			}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Clears all presets of the device through one task; the flag is IsOK when ready,
			/// false otherwise.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				PtzClearPresetsTask task = new PtzClearPresetsTask(stack.PopInt().Value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device parameter and the success flag.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this, 
						"Clear the presets.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class PtzGetPresets : Function
		{
			/// <summary>
			/// Returns the preset numbers as one String rather than a list.
			/// </summary>
			public PtzGetPresets() : base("PtzGetPresets", Value.Types.String)
			{
			}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Joins the numbers of all presets that have one into a semicolon-separated string and
			/// skips the rest. For presets numbered 1, (none), 4 the result is "1;4". No presets, a
			/// null list or a timeout all give the empty string.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				PtzGetPresetsTask task = new PtzGetPresetsTask(stack.PopInt().Value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				string result = "";

				// if task is ready
				if (ready)
				{
					// get the result
					List<PtzPreset> presets = task.Presets;
					// Guards against a ready task that left Presets null.
					if (presets != null)
					{
						// The list order is kept in the output.
						foreach (PtzPreset preset in presets)
						{
							// A preset without a number is left out entirely rather than written
							// as an empty field.
							if (preset.HasNumber)
							{
								// A separator is added only once result already holds text, so
								// there is none before the first number or after the last.
								if (!string.IsNullOrEmpty(result))
								{
									// The semicolon matches the separator documented in the help
									// text.
									result += ";";
								}
								// The preset number is appended in its ToString form.
								result += preset.Number.ToString();
							}
						}
					}
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new String(result);
			}

			/// <summary>
			/// Declares the device parameter and the semicolon-separated result.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this, 
						"Get the presets.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("presets", Type, "list of presets, separated by ;")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class PtzGotoHomePosition : Function
		{
			/// <summary>
			/// Script name PtzGotoHomePosition with a Bool result.
			/// </summary>
			public PtzGotoHomePosition() : base("PtzGotoHomePosition", Value.Types.Bool)
      		{
			}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Queues PtzGotoHomePositionTask; the flag is IsOK when ready, false otherwise.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				PtzGotoHomePositionTask task = new PtzGotoHomePositionTask(stack.PopInt().Value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device parameter and the success flag.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this,
						"Moves the camera to its home position",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class PtzSetHomePosition : Function
		{
			/// <summary>
			/// Script name PtzSetHomePosition with a Bool result.
			/// </summary>
			public PtzSetHomePosition() : base("PtzSetHomePosition", Value.Types.Bool)
			{
			}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Queues PtzSetHomePositionTask; the flag is IsOK when ready, false otherwise.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				PtzSetHomePositionTask task = new PtzSetHomePositionTask(stack.PopInt().Value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device parameter and the success flag.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this,
						"Sets the camera home position to its current position",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------
		
		public class PtzControlAux : Function
		{
			/// <summary>
			/// Script name PtzControlAux with a Bool result.
			/// </summary>
			public PtzControlAux() : base("PtzControlAux", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Three arguments: device, aux number and aux control.
			/// </summary>
			public override int ArgumentCount
			{
				// All three are popped, the control string first.
				get { return 3; }
			}

			/// <summary>
			/// Pops auxControl, a string such as "On" or "Off" according to the help text, then
			/// auxNumber, then the device handle. None of them is validated here.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				string auxControl = stack.PopString().Value;
				// The aux number is the second script argument.
				int auxNumber = stack.PopInt().Value;

				// create task
				PtzControlAuxTask task = new PtzControlAuxTask(stack.PopInt().Value, auxNumber, auxControl);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the three parameters and the allowed control strings.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The parameters are listed in script order.
					return new FunctionDescription
					(
						this,
						"Controls the given aux.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),							
							new FunctionDescription.Parameter("auxNumber", Value.Types.Int, "preset number"),
							new FunctionDescription.Parameter("auxControl", Value.Types.String, "{ \"On\", \"Off\" }")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class PtzControlFocus : Function
		{
			/// <summary>
			/// Script name PtzControlFocus with a Bool result.
			/// </summary>
			public PtzControlFocus() : base("PtzControlFocus", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Two arguments: device handle and focus command.
			/// </summary>
			public override int ArgumentCount
			{
				// Both are popped, the command first.
				get { return 2; }
			}

			/// <summary>
			/// The focus command string goes to the task unchecked; the help text lists Auto,
			/// Manual, Near, Far and Stop.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				string focusControl = stack.PopString().Value;

				// create task
				PtzControlFocusTask task = new PtzControlFocusTask(stack.PopInt().Value, focusControl);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device and focusControl parameters.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this,
						"Controls the focus.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("focusControl", Value.Types.String, "{ \"Auto\", \"Manual\", \"Near\", \"Far\", \"Stop\" }")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class PtzControlIris : Function
		{
			/// <summary>
			/// Script name PtzControlIris with a Bool result.
			/// </summary>
			public PtzControlIris() : base("PtzControlIris", Value.Types.Bool)
			{
			}

			/// <summary>
			/// Two arguments: device handle and iris command.
			/// </summary>
			public override int ArgumentCount
			{
				// Both are popped, the command first.
				get { return 2; }
			}

			/// <summary>
			/// The iris command string goes to the task unchecked; the help text lists Auto,
			/// Manual, Open, Close and Stop.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				string irisControl = stack.PopString().Value;

				// create task
				PtzControlIrisTask task = new PtzControlIrisTask(stack.PopInt().Value, irisControl);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device and irisControl parameters.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this,
						"Controls the iris.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device"),
							new FunctionDescription.Parameter("irisControl", Value.Types.String, "{ \"Auto\", \"Manual\", \"Open\", \"Close\", \"Stop\" }")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------
		
		public class PtzStop : Function
		{
			/// <summary>
			/// Script name PtzStop with a Bool result.
			/// </summary>
			public PtzStop() : base("PtzStop", Value.Types.Bool)
			{
			}

			/// <summary>
			/// One Int argument, the device handle.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Queues PtzStopTask for the handle; the flag is IsOK when ready, false otherwise.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				PtzStopTask task = new PtzStopTask(stack.PopInt().Value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the device parameter and the success flag.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this,
						"Sets the camera home position to its current position",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("device", Value.Types.Int, "(handle for) the device")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class ShowSystemLog : Function
		{
			/// <summary>
			/// Script name ShowSystemLog with no result value.
			/// </summary>
			public ShowSystemLog() : base("ShowSystemLog", Value.Types.Void)
			{
			}

			/// <summary>
			/// One Bool argument: show or hide.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Returns Void in every case. The wait's outcome is ignored, so a script cannot tell
			/// whether the window was actually shown or hidden.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				ShowSystemLogTask task = new ShowSystemLogTask(stack.PopBool().Value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Void();
			}

			/// <summary>
			/// Void functions still supply a return entry, here with empty name and text.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The return entry reuses Type, which is Void here.
					return new FunctionDescription
					(
						this,
						"Shows or hides the system log window.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("show", Value.Types.Bool, "flag indicating show or hide")
						},
						new FunctionDescription.Parameter("", Type, "")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class ClearSystemLog : Function
		{
			/// <summary>
			/// Script name ClearSystemLog with no result value.
			/// </summary>
			public ClearSystemLog() : base("ClearSystemLog", Value.Types.Void)
			{
			}

			/// <summary>
			/// No arguments.
			/// </summary>
			public override int ArgumentCount
			{
				// Nothing is popped.
				get { return 0; }
			}

			/// <summary>
			/// Queues the clear task and waits, but the outcome is not reported to the script.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				ClearSystemLogTask task = new ClearSystemLogTask();

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Void();
			}

			/// <summary>
			/// No parameters, so null is passed, and the return entry is empty.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The empty return entry matches the Void type.
					return new FunctionDescription
					(
						this,
						"Clears the system log.",
						null,
						new FunctionDescription.Parameter("", Type, "")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class SaveSystemLog : Function
		{
			/// <summary>
			/// Script name SaveSystemLog with a Bool result.
			/// </summary>
			public SaveSystemLog() : base("SaveSystemLog", Value.Types.Bool)
			{
			}

			/// <summary>
			/// One string argument, the target filename.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// Unlike Show and Clear, this reports success: IsOK when the task is ready, false
			/// otherwise. The filename is passed as it is, empty or not.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				SaveSystemLogTask task = new SaveSystemLogTask(stack.PopString().Value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				bool result = false;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.IsOK();
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Bool(result);
			}

			/// <summary>
			/// Declares the filename parameter and the success flag.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed Bool through Type.
					return new FunctionDescription
					(
						this,
						"Saves the system log information to the given file.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("filename", Value.Types.String, "the filename to save to")
						},
						new FunctionDescription.Parameter("success", Type, "flag indicating success or not")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class SetSystemLogLevelString : Function
		{
			/// <summary>
			/// Script name SetSystemLogLevelString with no result value.
			/// </summary>
			public SetSystemLogLevelString() : base("SetSystemLogLevelString", Value.Types.Void)
			{
			}

			/// <summary>
			/// One string argument, the level name.
			/// </summary>
			public override int ArgumentCount
			{
				// A single value is popped.
				get { return 1; }
			}

			/// <summary>
			/// The level string is passed to SetSystemLogLevelTask unchecked, and no result tells
			/// the script whether it was applied. The help text lists None, Errors, Warnings, Info
			/// and Debug.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				SetSystemLogLevelTask task = new SetSystemLogLevelTask(stack.PopString().Value);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Void();
			}

			/// <summary>
			/// Declares the level parameter and an empty Void return entry.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The return entry is empty because the type is Void.
					return new FunctionDescription
					(
						this,
						"Sets the system log level to the given value.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("LogLevel", Value.Types.String, "None, Errors, Warnings, Info, or Debug")
						},
						new FunctionDescription.Parameter("", Type, "")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class GetSystemLogLevelString : Function
		{
			/// <summary>
			/// Script name GetSystemLogLevelString with a String result.
			/// </summary>
			public GetSystemLogLevelString() : base("GetSystemLogLevelString", Value.Types.String)
			{
			}

			/// <summary>
			/// No arguments.
			/// </summary>
			public override int ArgumentCount
			{
				// Nothing is popped.
				get { return 0; }
			}

			/// <summary>
			/// result starts as null. A timeout, or a null or empty LogLevelString, is replaced
			/// with the Info entry of SystemLog.LogLevelStrings, indexed by the int value of
			/// LogLevels.Info, so scripts always receive a level name.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// create task
				GetSystemLogLevelTask task = new GetSystemLogLevelTask();

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(AppTask.WaitForReadyTimeoutMilliseconds);

				// result 
				string result = null;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.LogLevelString;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result, or default = "Info" string
				return new String(string.IsNullOrEmpty(result) ? SystemLog.LogLevelStrings[(int)SystemLog.LogLevels.Info] : result);
			}

			/// <summary>
			/// Declares no parameters and the level-name result.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The result entry is typed String through Type.
					return new FunctionDescription
					(
						this,
						"Gets the system log level as a string.",
						null,
						new FunctionDescription.Parameter("LogLevel", Type, "the current log level: None, Errors, Warnings, Info, or Debug")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class ShowMessageBox : Function
		{
			/// <summary>
			/// Public, so AddTo can remove an identifier registered under the same name before
			/// adding this one.
			/// </summary>
			public const string FunctionName = "ShowMessageBox";

			/// <summary>
			/// Uses the constant as its script name, which keeps the removal in AddTo and this
			/// registration in step.
			/// </summary>
			public ShowMessageBox() : base(FunctionName, Value.Types.Int)
      		{
      		}

			/// <summary>
			/// Four arguments: text, caption, buttons and icon.
			/// </summary>
			public override int ArgumentCount
			{
				// All four are popped, icon first.
				get { return 4; }
			}

			/// <summary>
			/// Pops icon, buttons, caption and text, last-first. The two ints are cast straight to
			/// the Windows Forms MessageBoxButtons and MessageBoxIcon enums with no range check;
			/// for example, 4 selects YesNo and 64 selects Information. The wait passes -1 instead
			/// of the shared AppTask timeout. The DialogResult is returned as its int value, so a
			/// Yes answer comes back as 6, and Cancel stands in when the task is not ready.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				int icon = stack.PopInt().Value;
				// buttons is the third script argument, popped second.
				int buttons = stack.PopInt().Value;
				// The caption is popped before the message text.
				string caption = stack.PopString().Value;
				// The message text, the first script argument, is popped last.
				string text = stack.PopString().Value;

				// create task
				ShowMessageBoxTask task = new ShowMessageBoxTask(text, caption, (MessageBoxButtons)buttons, (MessageBoxIcon)icon);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(-1);

				// result 
				DialogResult result = DialogResult.Cancel;

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.DialogResult;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new Int((int)result);
			}

			/// <summary>
			/// The help text lists the button, icon and result names that scripts work with.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// The buttons and icon parameters are typed Int, matching the pops and casts
					// in GetValue.
					return new FunctionDescription
					(
						this,
						"Show message box and return user selected button as dialog result.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("text", Value.Types.String, "Message text"),
							new FunctionDescription.Parameter("caption", Value.Types.String, "Message box caption text"),
							new FunctionDescription.Parameter("buttons", Value.Types.Int, "MessageBoxButtons: \n- OKButton \n- OKCancelButton \n- YesNoButton \n- YesNoCancelButton \n- AbortRetryIgnoreButton \n- RetryCancelButton"),
							new FunctionDescription.Parameter("icon", Value.Types.Int, "MessageBoxIcons: \n- NoIcon \n- ErrorIcon \n- QuestionIcon \n- ExclamationIcon \n- InformationIcon")
						},
						new FunctionDescription.Parameter("dialogResult", Type, "DialogResults: \n- OK \n- Cancel \n- Yes \n- No \n- Abort \n- Retry \n- Ignore")
					);
				}
			}
		}

		// ------------------------------------------------------------------------------------------------

		public class ShowOpenFileDialog : Function
		{
			/// <summary>
			/// Public, so AddTo can remove an identifier of the same name before adding this one.
			/// </summary>
			public const string FunctionName = "ShowOpenFileDialog";

			/// <summary>
			/// Registered under FunctionName with a String result.
			/// </summary>
			public ShowOpenFileDialog() : base(FunctionName, Value.Types.String)
			{
			}

			/// <summary>
			/// Four arguments: title, default extension, filter and default filename.
			/// </summary>
			public override int ArgumentCount
			{
				// All four are popped, the default filename first.
				get { return 4; }
			}

			/// <summary>
			/// Empty arguments are replaced with defaults before the task is built. These defaults
			/// repeat the literals in the help text, so changing one means changing both. The wait
			/// passes -1 like ShowMessageBox, and the script receives the task's Filename, or the
			/// empty string when the task is not ready.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				string defaultFilename = stack.PopString().Value;
				// The filter is the third script argument.
				string filter = stack.PopString().Value;
				// The default extension is popped before the title.
				string defaultExt = stack.PopString().Value;
				// The title, the first script argument, is popped last.
				string title = stack.PopString().Value;

				// check for empty
				if (string.IsNullOrEmpty(title)) title = "Open file";
				// Both null and empty fall back to "txt".
				if (string.IsNullOrEmpty(defaultExt)) defaultExt = "txt";
				// The default filter uses the Windows Forms dialog format of description|pattern
				// pairs joined by |.
				if (string.IsNullOrEmpty(filter)) filter = "Txt files (*.txt)|*.txt|All files (*.*)|*.*";
				// Both null and empty fall back to "Untitled".
				if (string.IsNullOrEmpty(defaultFilename)) defaultFilename = "Untitled";

				// create task
				ShowOpenFileDialogTask task = new ShowOpenFileDialogTask(title, defaultExt, filter, defaultFilename);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(-1);

				// result 
				string result = "";

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.Filename;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new String(result);
			}

			/// <summary>
			/// The parameter texts embed the same default literals that GetValue applies.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// string.Format inserts each default into its parameter text.
					return new FunctionDescription
					(
						this,
						"Show an open file dialog to let the user enter a filename, then on OK return this filename.\n"
						+ "If the user cancels the operation, an empty string is returned.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("title", Value.Types.String,
								string.Format("the title for the dialog (if empty string specified, default = {0})", "Open file")),
							new FunctionDescription.Parameter("defaultExt", Value.Types.String,
								string.Format("the default extension (if empty string specified, default = {0})", "txt")),
							new FunctionDescription.Parameter("filter", Value.Types.String,
								string.Format("the filter list (if empty string specified, default = {0})", "Txt files (*.txt)|*.txt|All files (*.*)|*.*")),
							new FunctionDescription.Parameter("defaultFilename", Value.Types.String,
								string.Format("the default filename (if empty string specified, default = {0})", "Untitled"))
						},
						new FunctionDescription.Parameter("filename", Type, "the selected filename, or empty string if canceled")
					);
				}
			}
		}
		
		// ------------------------------------------------------------------------------------------------

		public class ShowSaveFileDialog : Function
		{
			/// <summary>
			/// Public, so AddTo can remove an identifier of the same name before adding this one.
			/// </summary>
			public const string FunctionName = "ShowSaveFileDialog";

			/// <summary>
			/// Registered under FunctionName with a String result.
			/// </summary>
			public ShowSaveFileDialog() : base(FunctionName, Value.Types.String)
			{
			}

			/// <summary>
			/// Four arguments: title, default extension, filter and default filename.
			/// </summary>
			public override int ArgumentCount
			{
				// All four are popped, the default filename first.
				get { return 4; }
			}

			/// <summary>
			/// Same flow as ShowOpenFileDialog, but the title defaults to "Save file" and
			/// ShowSaveFileDialogTask is queued. The empty string is returned when the task is not
			/// ready.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// pop arguments
				string defaultFilename = stack.PopString().Value;
				// The filter is the third script argument.
				string filter = stack.PopString().Value;
				// The default extension is popped before the title.
				string defaultExt = stack.PopString().Value;
				// The title, the first script argument, is popped last.
				string title = stack.PopString().Value;

				// check for empty
				if (string.IsNullOrEmpty(title)) title = "Save file";
				// Same default extension as the open dialog.
				if (string.IsNullOrEmpty(defaultExt)) defaultExt = "txt";
				// Same default filter as the open dialog.
				if (string.IsNullOrEmpty(filter)) filter = "Txt files (*.txt)|*.txt|All files (*.*)|*.*";
				// Same default filename as the open dialog.
				if (string.IsNullOrEmpty(defaultFilename)) defaultFilename = "Untitled";

				// create task
				ShowSaveFileDialogTask task = new ShowSaveFileDialogTask(title, defaultExt, filter, defaultFilename);

				// add to task handler
				AppTask.Handler.AddRequest(task);

				// wait until ready
				bool ready = task.WaitUntilReady(-1);

				// result 
				string result = "";

				// if task is ready
				if (ready)
				{
					// get the result
					result = task.Filename;
				}

				// dispose task
				try { task.Dispose(); } catch (Exception) {	}	

				// return result
				return new String(result);
			}

			/// <summary>
			/// The parameter texts embed the same defaults that GetValue applies.
			/// </summary>
			public override FunctionDescription Description
			{
				// Built on each access.
				get
				{
					// string.Format inserts each default into its parameter text.
					return new FunctionDescription
					(
						this,
						"Show a save file dialog to let the user enter a filename, then on OK return this filename.\n"
						+ "If the user cancels the operation, an empty string is returned.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("title", Value.Types.String,
								string.Format("the title for the dialog (if empty string specified, default = {0})", "Save file")),
							new FunctionDescription.Parameter("defaultExt", Value.Types.String,
								string.Format("the default extension (if empty string specified, default = {0})", "txt")),
							new FunctionDescription.Parameter("filter", Value.Types.String,
								string.Format("the filter list (if empty string specified, default = {0})", "Txt files (*.txt)|*.txt|All files (*.*)|*.*")),
							new FunctionDescription.Parameter("defaultFilename", Value.Types.String,
								string.Format("the default filename (if empty string specified, default = {0})", "Untitled"))
						},
						new FunctionDescription.Parameter("filename", Type, "the selected filename, or empty string if canceled")
					);
				}
			}
		}

		#endregion

		/// <summary>
		/// Flattens a Device.NetworkSettings into the four values the string overload needs. A null
		/// settings object gives dhcp false and empty strings. Each address is taken only when its
		/// Has check passes and is otherwise left empty, so its element is omitted.
		/// </summary>
		public static MyXml EncodeNetworkSettingsXml(Device.NetworkSettings networkSettings)
		{
			// These defaults remain when settings are null or an address is absent.
			bool dhcp = false;
			string ipAddressString = "";
			string subnetMaskString = "";
			string defaultGatewayString = "";

			// A null settings object, for example from a task that never filled it, skips straight
			// to encoding with the defaults.
			if (networkSettings != null)
			{
				// Dhcp is copied without a presence check.
				dhcp = networkSettings.Dhcp;
				// ToString gives the text placed in the IPAddress element.
				if (networkSettings.HasIPAddress()) ipAddressString = networkSettings.IPAddress.ToString();
				// The mask is read only when HasSubnetMask reports one.
				if (networkSettings.HasSubnetMask()) subnetMaskString = networkSettings.SubnetMask.ToString();
				// The gateway is read only when HasDefaultGateway reports one.
				if (networkSettings.HasDefaultGateway()) defaultGatewayString = networkSettings.DefaultGateway.ToString();
			}

			// Delegates to the string overload, so both entry points build the XML the same way.
			return EncodeNetworkSettingsXml(dhcp, ipAddressString, subnetMaskString, defaultGatewayString);
		}

		/// <summary>
		/// Builds the XML with NetworkSettings as the root. It always adds a Dhcp child holding
		/// bool.ToString, "True" or "False", and adds IPAddress, SubnetMask and DefaultGateway
		/// children only for non-empty strings, in that order. With dhcp true and all addresses
		/// empty, the result is a root holding only &lt;Dhcp&gt;True&lt;/Dhcp&gt;.
		/// </summary>
		public static MyXml EncodeNetworkSettingsXml(bool dhcp, string ipAddressString, string subnetMaskString, string defaultGatewayString)
		{
			// the XML structure is encoded like
			// <NetworkSettings>
			// 	<Dhcp>True or False</Dhcp>
			// 	<IPAddress>the dotted IP address</IPAddress>
			// 	<SubnetMask>the subnet mask's dotted IP address</SubnetMask>
			// 	<DefaultGateway>the default gateway's dotted address</DefaultGateway>
			// </NetworkSettings>
			MyXml networkSettingsXml = new MyXml(XmlTag_NetworkSettings.XmlTag);
			// Children are added to the root node that the MyXml constructor created from the root
			// tag.
			MyXmlNode node = networkSettingsXml.Root;
			// Dhcp is written unconditionally, so a reader can rely on it being present.
			node.AddChild(new MyXmlNode(XmlTag_Dhcp.XmlTag, dhcp.ToString()));
			// A null or empty address leaves its element out rather than writing an empty element.
			if (!string.IsNullOrEmpty(ipAddressString))
			{
				// The address text is stored exactly as given; no format check happens here.
				node.AddChild(new MyXmlNode(XmlTag_IPAddress.XmlTag, ipAddressString));
			}
			// The subnet mask follows the same presence rule.
			if (!string.IsNullOrEmpty(subnetMaskString))
			{
				// Added after IPAddress, keeping the documented element order.
				node.AddChild(new MyXmlNode(XmlTag_SubnetMask.XmlTag, subnetMaskString));
			}
			// The default gateway follows the same presence rule.
			if (!string.IsNullOrEmpty(defaultGatewayString))
			{
				// Added last, keeping the documented element order.
				node.AddChild(new MyXmlNode(XmlTag_DefaultGateway.XmlTag, defaultGatewayString));
			}

			// The caller owns the returned XML; GetDeviceNetworkSettings hands it to the script's
			// ResourceManager.
			return networkSettingsXml;
		}

		/// <summary>
		/// Resolves a script's int handle to a Device through the main form's document and returns
		/// whatever that lookup returns. The property getters above treat a null result as an
		/// unknown device. It is called directly from GetValue, without queuing a task on
		/// AppTask.Handler.
		/// </summary>
		static private Device GetDeviceByHandle(int deviceHandle)
		{
			// Program.MainForm.Document is read on each call, so the document current at that
			// moment is the one searched.
			return Program.MainForm.Document.GetDeviceByHandle(deviceHandle);
		}
	}
}
