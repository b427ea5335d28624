/*
 * Discovers devices by UDP multicast on a single network interface, with one Sunell instance per
 * interface. Start opens a send socket and a multicast receive socket, then runs a worker thread
 * whose idle callback drives a small state machine. That machine posts the first receive and then
 * sends the same query three times at growing intervals. Each reply is parsed as a 24-byte header
 * plus an XML body and reported to DeviceDetector. The nested Manager singleton creates one
 * instance per usable, enabled adapter and restarts each started instance every RunSeconds, so the
 * query cycle repeats.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GARTETRO
{
	public class Sunell : IDisposable
	{
		public const String DetectionType = "Sunell";
		public const String Name = "Sunell";

		/// <summary>
		/// Gates the verbose Debug log lines of every instance; errors are logged either way.
		/// </summary>
		public static bool Debug = false;

		/// <summary>
		/// The send socket is bound to the interface on TxLocalPort and sends to the multicast
		/// group; the receive socket is bound to RxLocalPort and joins RxMulticastIP on the same
		/// interface.
		/// </summary>
		private const String TxMulticastIP = "234.5.6.7";
		private const int TxLocalPort  = 31001;
		private const int TxMulticastPort = 31001;
		private const String RxMulticastIP = "234.5.6.7";
		private const int RxLocalPort = 31002;

		private NetUtils.Network _network;
		private IPAddress _localIPAddress;
		private Obnenex.MyThread _thread;
		private Socket _txSocket;
		private Socket _rxSocket;
		/// <summary>
		/// Start posts the receive loop, the three Send states each send one query, and Idle means
		/// the cycle is done until the next Restart.
		/// </summary>
		private enum States { Idle, Start, SendFirst, SendSecond, SendThird };
		private States _state;
		private bool _disposed;

		/// <summary>
		/// Reads the interface address once, so a later change to the network's address only takes
		/// effect for a new instance.
		/// </summary>
		public Sunell(NetUtils.Network network)
		{
			_network = network;
			_localIPAddress = _network.InterfaceAddress;
			
			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0} Constructed", this), false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the first call has an effect; on the explicit path it stops the thread and closes
		/// both sockets.
		/// </summary>
		protected virtual void Dispose(bool disposing )
		{
			if (!_disposed)
			{
				if (disposing)
					Stop();
				
				_disposed = true;
			}
		}

		/// <summary>
		/// Only logs an error when Dispose was never called; it releases nothing itself.
		/// </summary>
		~Sunell()
		{
			if (!_disposed)
			{
				const String HEADER = "GARTETRO.~Sunell";
				Obnenex.SystemLog.Error(String.Format(HEADER + ": not disposed!"), false);
			}
		}

		/// <summary>
		/// Returns false without side effects when already started; a second Start never opens a
		/// second pair of sockets.
		/// </summary>
		public Boolean Start()
		{
			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.Start", this), false);
			
			bool success = false;
			// The send socket is opened first; OpenTxSocket leaves it null on failure, so nothing
			// needs closing in that case.
			if (!IsStarted() && OpenTxSocket())
			{
				if (OpenRxSocket())
				{
					// _thread is assigned before the thread starts because IsStarted tests it, and
					// TxSendRequest and RxReceiveReply do nothing unless IsStarted is true; _state
					// is reset to Start so a restart runs the full cycle again.
					_thread = new Obnenex.MyThread(Name, null, new Obnenex.MyThread.Callback(ThreadIdleCallback), null, null);
					_state = States.Start;
					_thread.Start();
					
					success = true;
				}
				else
				{
					// Closes the send socket so a failed Start leaves no socket half-open.
					CloseTxSocket();
				}
			}

			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.Start: Ready, success = {1}", this, success), false);

			return (success);
		}

		/// <summary>
		/// Stops and drops the thread before closing the sockets; closing the receive socket
		/// typically ends the pending receive with OperationAborted, which ends the receive loop.
		/// </summary>
		public void Stop()
		{
			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.Stop", this), false);

			if (IsStarted())
			{
				try
				{
					// Exceptions from stopping or disposing the thread are swallowed so the
					// sockets are still closed.
					_thread.Stop(100);
				}
				catch (Exception)
				{
				}

				try
				{
					_thread.Dispose();
				}
				catch (Exception)
				{
				}

				_thread = null;

				CloseRxSocket();
				CloseTxSocket();
			}
			
			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.Stop: Ready", this), false);
		}

		/// <summary>
		/// Does nothing unless the instance is started; otherwise it runs Stop then Start, which
		/// rebinds both sockets and resets the state machine.
		/// </summary>
		public Boolean Restart()
		{
			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.Start", this), false);
			
			bool success = false;
			if (IsStarted())
			{
				Stop();
				Start();
			}

			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.Start: Ready, success = {1}", this, success), false);

			return (success);
		}

		/// <summary>
		/// A thread that called StopRequest after a failed send or receive still counts as started
		/// here, so the Manager's next Restart will rebuild it.
		/// </summary>
		public bool IsStarted()
		{
			return (_thread != null);
		}

		public override string ToString()
		{
			return String.Format("{0}( {1} )", Name, _localIPAddress);
		}

		/// <summary>
		/// Each delay is measured from the previous step, so with a start at T the sends happen at
		/// about T+0.5 s, T+3.5 s and T+13.5 s, plus up to one 50 ms poll each.
		/// </summary>
		private const int DelayFirst = 500;
		private const int DelaySecond = 3000;
		private const int DelayThird = 10000;
		/// <summary>
		/// Deadline for the next send, written and read only by the worker thread's idle callback.
		/// </summary>
		private DateTime TimeToSend;

		/// <summary>
		/// Polls every 50 ms; each state compares DateTime.Now to TimeToSend, and any failure to
		/// post a receive or a send asks the thread to stop instead of retrying.
		/// </summary>
		private void ThreadIdleCallback(Obnenex.MyThread thread)
		{
			Thread.Sleep(50);

			switch (_state)
			{
				case States.Idle:
					break;
				case States.Start:
					// Posts the first receive only once; later receives are re-posted by
					// RxSocketCompleted itself.
					if (RxReceiveReply())
					{
						TimeToSend = DateTime.Now.Add(TimeSpan.FromMilliseconds(DelayFirst));
						_state = States.SendFirst;
					}
					else
					{
						// On failure the state stays Start, but the thread has been asked to stop,
						// so only a later Restart tries again.
						thread.StopRequest();
					}
					break;
				case States.SendFirst:
					if (DateTime.Now > TimeToSend)
					{
						if (TxSendRequest())
						{
							TimeToSend = DateTime.Now.Add(TimeSpan.FromMilliseconds(DelaySecond));
							_state = States.SendSecond;
						}
						else
						{
							thread.StopRequest();
						}
					}
					break;
				case States.SendSecond:
					if (DateTime.Now > TimeToSend)
					{
						if (TxSendRequest())
						{
							TimeToSend = DateTime.Now.Add(TimeSpan.FromMilliseconds(DelayThird));
							_state = States.SendThird;
						}
						else
						{
							thread.StopRequest();
						}
					}
					break;
				case States.SendThird:
					if (DateTime.Now > TimeToSend)
					{
						if (TxSendRequest())
						{
							// do no more, stay idle
							_state = States.Idle;
						}
						else
						{
							thread.StopRequest();
						}
					}
					break;
				default:
					break;
			}
		}

		private Boolean OpenTxSocket()
		{
			bool success = false;

			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.OpenTxSocket", this), false);

			// The socket is created outside the try block; on a bind or option failure
			// CloseTxSocket nulls it, which is what turns success to false.
			_txSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			
			try
			{
				if (Debug)
					Obnenex.SystemLog.Debug(String.Format("{0}.OpenTxSocket: bind socket to {1}:{2}", this, _localIPAddress, TxLocalPort), false);
				
				_txSocket.Bind(new IPEndPoint(_localIPAddress, TxLocalPort));
				
				if (Debug)
					Obnenex.SystemLog.Debug(String.Format("{0}.OpenTxSocket: enable reuse address", this), false);
				
				_txSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.ReuseAddress, true);
			}
			catch (Exception e)
			{
				if (Debug)
					Obnenex.SystemLog.Debug(String.Format("{0}.OpenTxSocket: Could not bind socket: {1}", this, e.Message), false);

				CloseTxSocket();
			}

			if (_txSocket != null)
			{
				success = true;
			}

			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.OpenTxSocket: Ready, success = {1}", this, success), false);
				
			return (success);
		}
		
		/// <summary>
		/// Safe to call with _txSocket already null because both calls are wrapped in empty
		/// catches; the field always ends null.
		/// </summary>
		private void CloseTxSocket()
		{
			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.CloseTxSocket", this), false);

			try
			{
				_txSocket.Close();
			}
			catch (Exception)
			{
			}

			try
			{
				_txSocket.Dispose();
			}
			catch (Exception)
			{
			}
			
			_txSocket = null;

			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.CloseTxSocket: Ready", this), false);
		}

		/// <summary>
		/// Builds a fresh request and a fresh SocketAsyncEventArgs for each send; the args are
		/// disposed in TxSocketCompleted, or here when setup throws.
		/// </summary>
		private Boolean TxSendRequest()
		{
			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.TxSendRequest", this), false);
			
			bool success = false;
			
			if (IsStarted())
			{
				SocketAsyncEventArgs socketAsyncEventArgs = null;
				
				try
				{
					Byte[] request = GetRequestData();
					
					// Sizes the send buffer to exactly the datagram being sent.
					_txSocket.SendBufferSize = request.Length;

					socketAsyncEventArgs = new SocketAsyncEventArgs();
					socketAsyncEventArgs.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(TxMulticastIP), TxMulticastPort);
					socketAsyncEventArgs.SetBuffer(request, 0, request.Length);
					socketAsyncEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(TxSocketCompleted);

					if (_txSocket.SendToAsync(socketAsyncEventArgs))
					{
						if (Debug)
							Obnenex.SystemLog.Debug(String.Format("{0}.TxSendRequest: SendToAsync operation pending", this), false);
					}
					else
					{
						if (Debug)
							Obnenex.SystemLog.Debug(String.Format("{0}.TxSendRequest: SendToAsync operation completed synchronously", this), false);

						// Completed is not raised when SendToAsync finishes synchronously, so the
						// handler is called directly to log the result and dispose the args.
						TxSocketCompleted(null, socketAsyncEventArgs);
					}
					
					success = true;
				}
				catch (Exception e)
				{
					Obnenex.SystemLog.Error(String.Format("{0}.TxSendRequest: Exception: {1}", this, e.Message), false);

					try
					{
						socketAsyncEventArgs.Dispose();
					}
					catch
					{}
					
					socketAsyncEventArgs = null;
				}
			}

			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.TxSendRequest: Ready, success = {1}", this, success), false);
			
			return (success);
		}

		/// <summary>
		/// Builds the query datagram from the fixed 24-byte header followed by the UTF-8 bytes of
		/// the XML body; HandleResponse strips the same 24-byte length from replies.
		/// </summary>
		private Byte[] GetRequestData()
		{
			Byte[] header =
				new Byte[]
				{
					0xAF, 0xAF, // T1 T2
					0x00, 0x01, // ps_version
					0x00, 0x00, 0x00, 0x00, // reserved[4]
					0x00, 0x00, 0x77, 0x4b, // Mid
					0x00, 0x00, 0x00, 0x00, // Mp
					0x00, 0x00, 0x00, 0x43, // length
					0x00, 0x00, 0x7e, 0x23  // dwBackupVersion
				};

			String requestString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n"
				+ "<Parameters Version=\"1\" />\n";

			Byte[] requestData = Encoding.UTF8.GetBytes(requestString);

			// The buffer holds the header length plus the body length, with the body copied in
			// right after the header.
			Byte[] buffer = new Byte[header.Length + requestData.Length];
			Array.Copy(header, 0, buffer, 0, header.Length);
			Array.Copy(requestData, 0, buffer, header.Length, requestData.Length);

			return (buffer);
		}

		/// <summary>
		/// Only logs; a failed send does not change the state machine, which already moved on when
		/// the send was posted.
		/// </summary>
		private void TxSocketCompleted(object sender, SocketAsyncEventArgs e)
		{
			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.TxSocketCompleted", this), false);

			// Disposes the args whichever path is taken, since every send creates its own.
			using (e)
			{
				if (e.SocketError == SocketError.Success)
				{
				}
				else if (e.SocketError == SocketError.OperationAborted)
				{
					if (Debug)
						Obnenex.SystemLog.Debug(String.Format("{0}: Aborted", this), false);
				}
				else
				{
					Obnenex.SystemLog.Error(String.Format("{0}.TxSocketCompleted: Failed: SocketError={1}", this, e.SocketError), false);
				}
			}

			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.TxSocketCompleted: Ready", this), false);
		}

		/// <summary>
		/// On a bind failure the socket is closed and nulled, so the join below is skipped and
		/// success stays false.
		/// </summary>
		private Boolean OpenRxSocket()
		{
			bool success = false;

			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.OpenRxSocket", this), false);

			_rxSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			
			try
			{
				if (Debug)
					Obnenex.SystemLog.Debug(String.Format("{0}.OpenRxSocket: bind socket to {1}:{2}", this, _localIPAddress, RxLocalPort), false);

				_rxSocket.Bind(new IPEndPoint(_localIPAddress, RxLocalPort));
				
				if (Debug)
					Obnenex.SystemLog.Debug(String.Format("{0}.OpenRxSocket: enable reuse address", this), false);
				
				_rxSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.ReuseAddress, true);
			}
			catch (Exception e)
			{
				if (Debug)
					Obnenex.SystemLog.Debug(String.Format("{0}.OpenRxSocket: Could not bind socket: {1}", this, e.Message), false);
				
				CloseRxSocket();
			}

			if (_rxSocket != null)
			{
				try
				{
					if (Debug)
						Obnenex.SystemLog.Debug(String.Format("{0}.OpenRxSocket: join {1}", this, RxMulticastIP), false);

					// Joins the group on the local interface address, so replies arriving on other
					// adapters are not received by this instance.
					_rxSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(IPAddress.Parse(RxMulticastIP), _localIPAddress));
				}
				catch (Exception e)
				{
					if (Debug)
						Obnenex.SystemLog.Debug(String.Format("{0}.OpenRxSocket: Could not join multicast: {1}", this, e.Message), false);
					
					CloseRxSocket();
				}
			}

			if (_rxSocket != null)
			{
				success = true;
			}

			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.OpenRxSocket: Ready, success = {1}", this, success), false);
				
			return (success);
		}

		private void CloseRxSocket()
		{
			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.CloseRxSocket", this), false);

			try
			{
				_rxSocket.Close();
			}
			catch (Exception)
			{
			}

			try
			{
				_rxSocket.Dispose();
			}
			catch (Exception)
			{
			}
			
			_rxSocket = null;

			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.CloseRxSocket: Ready", this), false);
		}

		/// <summary>
		/// Posts one 32 KiB receive; together with RxSocketCompleted this forms a loop with at most
		/// one receive outstanding, each with its own buffer and args.
		/// </summary>
		private Boolean RxReceiveReply()
		{
			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.RxReceiveReply", this), false);

			bool success = false;

			if (IsStarted())
			{
				SocketAsyncEventArgs socketAsyncEventArgs = null;

				try
				{
					socketAsyncEventArgs = new SocketAsyncEventArgs();
					socketAsyncEventArgs.RemoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
					_rxSocket.ReceiveBufferSize = 32 * 1024;
					Byte[] buffer = new Byte[32 * 1024];
					socketAsyncEventArgs.SetBuffer(buffer, 0, 32 * 1024);
					socketAsyncEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(RxSocketCompleted);

					if (_rxSocket.ReceiveAsync(socketAsyncEventArgs))
					{
						if (Debug)
							Obnenex.SystemLog.Debug(String.Format("{0}.RxReceiveReply: ReceiveAsync operation pending", this), false);
					}
					else
					{
						if (Debug)
							Obnenex.SystemLog.Debug(String.Format("{0}.RxReceiveReply: ReceiveAsync operation completed synchronously", this), false);

						// Completed is not raised for a synchronous completion, so the handler is
						// run on a thread-pool thread; it then posts the next receive itself without
						// nesting.
						SocketAsyncEventArgs completedArgs = socketAsyncEventArgs;
						ThreadPool.QueueUserWorkItem(state => RxSocketCompleted(null, completedArgs));
					}
					
					success = true;
				}
				catch (Exception e)
				{
					Obnenex.SystemLog.Error(String.Format("{0}.RxReceiveReply: Exception: {1}", this, e.Message), false);

					try
					{
						socketAsyncEventArgs.Dispose();
					}
					catch
					{
					}

					socketAsyncEventArgs = null;
				}
			}

			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.RxReceiveReply: Ready, success = {1}", this, success), false);
			
			return (success);
		}

		/// <summary>
		/// On success the reply is handled before the next receive is posted; on abort or any other
		/// error nothing is re-posted, so the loop ends until a restart.
		/// </summary>
		private void RxSocketCompleted(object sender, SocketAsyncEventArgs e)
		{
			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.RxSocketCompleted", this), false);

			using (e)
			{
				if (e.SocketError == SocketError.Success)
				{
					HandleResponse(e.Buffer, e.BytesTransferred, e.RemoteEndPoint as IPEndPoint);

					// Re-posts the receive; after Stop clears _thread, IsStarted is false, and the
					// loop ends there.
					RxReceiveReply();
				}
				else if (e.SocketError == SocketError.OperationAborted)
				{
					if (Debug)
						Obnenex.SystemLog.Debug(String.Format("{0}: Aborted", this), false);
				}
				else
				{
					Obnenex.SystemLog.Error(String.Format("{0}.RxSocketCompleted: Failed: SocketError={1}", this, e.SocketError), false);
				}
			}
			
			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.RxSocketCompleted: Ready", this), false);
		}

		/// <summary>
		/// Datagrams of 24 bytes or less are ignored; for a 100-byte datagram the first 24 bytes
		/// are split off and the remaining 76 are decoded as UTF-8 text.
		/// </summary>
		private void HandleResponse(Byte[] buffer, int count, IPEndPoint endPoint)
		{
			if (count > 24)
			{
				Byte[] header = new Byte[24];
				Array.Copy(buffer, 0, header, 0, 24);

				Byte[] body = new Byte[count - 24];
				Array.Copy(buffer, 24, body, 0, count - 24);
				String bodyString = Encoding.UTF8.GetString(body, 0, body.Length);

				HandleResponse(bodyString, endPoint);
			}
		}

		/// <summary>
		/// Accepts only an XML reply whose root is Parameters, whose Result child has Code "0" and
		/// which has a DeviceSummaryInfo child; any other reply is dropped silently unless Debug is
		/// set.
		/// </summary>
		private void HandleResponse(String response, IPEndPoint endPoint)
		{
			if (endPoint == null)
			{
				if (Debug)
					Obnenex.SystemLog.Error(String.Format("{0}.HandleResponse: invalid remote endpoint", this), false);
				
				return;
			}

			if (Debug)
				Obnenex.SystemLog.Debug(String.Format("{0}.HandleResponse: from {1}, response = {2}", this, endPoint.Address, response), false);
			
			Obnenex.MyXml xml = new Obnenex.MyXml();
			
			if (!xml.ReadText(response))
			{
				if (Debug)
					Obnenex.SystemLog.Error(String.Format("{0}.HandleResponse: invalid xml", this), false);
				
				return;
			}

			Obnenex.MyXmlNode rootNode = xml.Root;
			if (rootNode.Name != "Parameters")
			{
				if (Debug)
					Obnenex.SystemLog.Error(String.Format("{0}.HandleResponse: (rootNode.Name != Parameters)", this), false);
				
				return;
			}

			Obnenex.MyXmlNode resultNode = rootNode.GetChild("Result");
			if (resultNode == null)
			{
				if (Debug)
					Obnenex.SystemLog.Error(String.Format("{0}.HandleResponse: (resultNode == null)", this), false);
				
				return;
			}


			String resultCode = null;
			try
			{
				resultCode = resultNode.GetAttribute("Code");
			}
			catch (Exception)
			{}
			// A missing attribute leaves resultCode null, so it fails this check like any code
			// other than "0".
			if (resultCode == null || resultCode != "0")
			{
				if (Debug)
					Obnenex.SystemLog.Error(String.Format("{0}.HandleResponse: (resultCode == null || resultCode != \"0\")", this), false);
				
				return;
			}

			Obnenex.MyXmlNode summaryInfoNode = rootNode.GetChild("DeviceSummaryInfo");
			if (summaryInfoNode == null)
			{
				if (Debug)
					Obnenex.SystemLog.Error(String.Format("{0}.HandleResponse: (deviceSummaryInfoNode == null)", this), false);
				
				return;
			}

			String deviceId = null;
			try
			{
				deviceId = summaryInfoNode.GetAttribute("DeviceId");
			}
			catch (Exception)
			{}

			String deviceType = null;
			try
			{
				deviceType = summaryInfoNode.GetAttribute("DeviceType");
			}
			catch (Exception)
			{}

			String deviceName = null;
			try
			{
				deviceName = summaryInfoNode.GetAttribute("DeviceName");
			}
			catch (Exception)
			{}

			String deviceIP = null;
			try
			{
				deviceIP = summaryInfoNode.GetAttribute("DeviceIP");
			}
			catch (Exception)
			{}
			IPAddress deviceIPAddress;
			// A missing or unparsable DeviceIP drops the reply, because the address is the only
			// attribute that is required.
			if (!IPAddress.TryParse(deviceIP, out deviceIPAddress))
				return;
			
			// Stays -1 when DevicePort is missing or not an integer; the device is still reported.
			int devicePort = -1;
			try
			{
				devicePort = int.Parse(summaryInfoNode.GetAttribute("DevicePort"));
			}
			catch (Exception)
			{}

			String macAddr = null;
			try
			{
				macAddr = summaryInfoNode.GetAttribute("MACAddr");
			}
			catch (Exception)
			{}

			String manufacturerName = null;
			try
			{
				manufacturerName = summaryInfoNode.GetAttribute("ManufacturerName");
			}
			catch (Exception)
			{}

			String manufacturerId = null;
			try
			{
				manufacturerId = summaryInfoNode.GetAttribute("ManufacturerId");
			}
			catch (Exception)
			{}

			String productModel = null;
			try
			{
				productModel = summaryInfoNode.GetAttribute("ProductModel");
			}
			catch (Exception)
			{}

			String sn = null;
			try
			{
				sn = summaryInfoNode.GetAttribute("SN");
			}
			catch (Exception)
			{}

			String softwareInfo = null;
			try
			{
				softwareInfo = summaryInfoNode.GetAttribute("SoftWareInfo");
			}
			catch (Exception)
			{}

			String hardWareInfo = null;
			try
			{
				hardWareInfo = summaryInfoNode.GetAttribute("HardWareInfo");
			}
			catch (Exception)
			{}

			// Each reply that passes the checks is reported, so repeated replies from the same
			// device are reported again on each query cycle.
			DeviceDetector.DeviceDetected(new DeviceDetector.DetectedDevice(Name, _network, deviceIPAddress, null, null, false, false, devicePort, 80, null, null, deviceName, manufacturerName, productModel, null, sn, macAddr, softwareInfo, null));
		}

		/// <summary>
		/// Static Start and Stop forward to the single instance TheOne; its worker thread restarts
		/// every started Sunell every RunSeconds.
		/// </summary>
		public class Manager : IDisposable
		{
			public const int DefaultRunSeconds = 60;

			/// <summary>
			/// Read each time the next deadline is computed, so a change takes effect after the
			/// current interval ends.
			/// </summary>
			public static int RunSeconds = DefaultRunSeconds;

			public static Manager TheOne = new Manager();
			public static bool Debug = false;

			private bool _started = false;
			private List<Sunell> _sunells;
			private Obnenex.MyThread _thread;
			private DateTime _nextRestartTime;
			private bool _disposed = false;

			private Manager()
			{
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			protected virtual void Dispose(bool disposing )
			{
				if (!_disposed)
				{
					if (disposing)
						Stop();
					
					_disposed = true;
				}
			}

			~Manager()
			{
				if (!_disposed)
				{
					const string HEADER = "GARTETRO.Sunell.~Manager";
					Obnenex.SystemLog.Error(String.Format(HEADER + ": not disposed!"), false);
				}
			}

			public static bool Start()
			{
				return (TheOne._Start());
			}
			
			/// <summary>
			/// Builds the instance list from the adapters present at this call; adapters added
			/// later are only picked up after Stop and Start. A Sunell whose Start fails stays in
			/// the list but is never restarted, because Restart requires it to be started.
			/// </summary>
			private bool _Start()
			{
				bool success = false;
				
				if (!IsStarted())
				{
					_sunells = new List<Sunell>();

					foreach (NetUtils.Network network in NetUtils.Network.Adapters.Networks)
					{
						if (network.IsUsable())
						{	
							if (network.Enabled)
							{	
								Sunell sunell = new Sunell(network);
								
								_sunells.Add(sunell);
							}
						}
					}

					// Set before the Sunells are started, so IsStarted reports true while they
					// start.
					_started = true;

					StartSunells();
					
					// The started callback sets the first restart deadline, and the idle callback
					// polls it every 50 ms.
					_thread = new Obnenex.MyThread(String.Format("{0}.Manager", Name), new Obnenex.MyThread.Callback(ThreadStartedCallback), new Obnenex.MyThread.Callback(ThreadIdleCallback), null, null);
					_thread.Start();
					success = true;
				}

				return (success);
			}

			public static void Stop()
			{
				TheOne._Stop();
			}
			
			/// <summary>
			/// Clears _started first and stops the manager thread before touching the Sunells, so
			/// no restart runs while they are being stopped.
			/// </summary>
			private void _Stop()
			{
				if (IsStarted())
				{
					Obnenex.SystemLog.Debug(String.Format("{0}.Stop: Begin", this), false);

					_started = false;

					try
					{
						_thread.Stop(-1);
					}
					catch (Exception)
					{
					}

					try
					{
						_thread.Dispose();
					}
					catch (Exception)
					{
					}
					
					_thread = null;

					// Each Sunell is stopped and disposed inside its own try, so one failure does
					// not leave the rest running; the Stop inside Dispose does nothing because the
					// instance is already stopped.
					foreach(Sunell sunell in _sunells)
					{
						try
						{
							sunell.Stop();
						}
						catch (Exception)
						{
						}

						try
						{
							sunell.Dispose();
						}
						catch (Exception)
						{
						}
					}
					
					_sunells = null;

					Obnenex.SystemLog.Debug(String.Format("{0}.Stop: End", this), false);
				}
			}

			public static bool IsStarted()
			{
				return (TheOne._IsStarted());
			}

			private bool _IsStarted()
			{
				return (_started);
			}

			/// <summary>
			/// Runs on the worker thread before its idle callbacks, so the deadline is set before
			/// it is first compared.
			/// </summary>
			private void ThreadStartedCallback(Obnenex.MyThread thread)
			{
				_nextRestartTime = DateTime.Now + TimeSpan.FromSeconds(RunSeconds);
			}

			private void ThreadIdleCallback(Obnenex.MyThread thread)
			{
				Thread.Sleep(50);

				// With the default of 60 the first restart comes about 60 s after start, and the
				// next deadline is counted from when the restarts finish.
				if (DateTime.Now > _nextRestartTime)
				{
					RestartSunells();

					_nextRestartTime = DateTime.Now + TimeSpan.FromSeconds(RunSeconds);
				}
			}

			private void StartSunells()
			{
				foreach (Sunell sunell in _sunells)
				{
					if (Debug)
						Obnenex.SystemLog.Debug(String.Format("Start {0}", sunell), false);
						
					sunell.Start();
				}
			}

			/// <summary>
			/// Restarts run one after another on the manager thread; each rebinds that instance's
			/// sockets and resets its state machine to Start.
			/// </summary>
			private void RestartSunells()
			{
				foreach (Sunell sunell in _sunells)
				{
					if (Debug)
						Obnenex.SystemLog.Debug(String.Format("Restart {0}", sunell), false);

					sunell.Restart();
				}
			}

			public override string ToString()
			{
				return (String.Format("{0}.Manager", Name));
			}
		}
	}
}
