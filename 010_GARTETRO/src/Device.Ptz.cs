using System;
using System.Collections.Generic;
using DeviceIO;
using Obnenex;

namespace GARTETRO
{
	/// <summary>
	/// Pan-tilt-zoom: each action is sent to the driver as the Ptz command of that action. Server
	/// side tours are played by the program itself, as a background process of the device.
	/// </summary>
	public partial class Device
	{
		#region Moves

		public bool CanPtzContinuousMove()
		{
			return CanExecute(PtzMessage.Service, PtzContinuousMoveCommand.Function);
		}

		/// <summary>
		/// Moves at the speed until the next command (a zero speed stops).
		/// </summary>
		public bool PtzContinuousMove(PtzSpeed speed)
		{
			return ExecuteOK(new PtzContinuousMoveCommand(speed));
		}

		public bool CanPtzAbsoluteMove()
		{
			return CanExecute(PtzMessage.Service, PtzAbsoluteMoveCommand.Function);
		}

		public bool PtzAbsoluteMove(PtzVector position, PtzSpeed speed)
		{
			return ExecuteOK(new PtzAbsoluteMoveCommand(position, speed));
		}

		public bool CanPtzRelativeMove()
		{
			return CanExecute(PtzMessage.Service, PtzRelativeMoveCommand.Function);
		}

		public bool PtzRelativeMove(PtzVector translation, PtzSpeed speed)
		{
			return ExecuteOK(new PtzRelativeMoveCommand(translation, speed));
		}

		public bool CanPtzStop()
		{
			return CanExecute(PtzMessage.Service, PtzStopCommand.Function);
		}

		public bool PtzStop()
		{
			return ExecuteOK(new PtzStopCommand());
		}

		#endregion

		#region Positions and capabilities

		public bool CanPtzGetStatus()
		{
			return CanExecute(PtzMessage.Service, PtzGetStatusCommand.Function);
		}

		/// <summary>
		/// The current position; with forcedUpdate it is read from the device rather than from
		/// what the driver last knew.
		/// </summary>
		public bool PtzGetStatus(bool forcedUpdate, out PtzVector position)
		{
			position = null;
			PtzGetStatusResponse response = Execute(new PtzGetStatusCommand(forcedUpdate)) as PtzGetStatusResponse;
			if (response == null || !response.IsOK())
			{
				return false;
			}
			position = response.Position;
			return true;
		}

		public bool CanPtzGetPanPosition()
		{
			return CanExecute(PtzMessage.Service, PtzGetPanPositionCommand.Function);
		}

		public bool PtzGetPanPosition(bool forcedUpdate, out Vector1D panPosition)
		{
			panPosition = null;
			PtzGetPanPositionResponse response = Execute(new PtzGetPanPositionCommand(forcedUpdate)) as PtzGetPanPositionResponse;
			if (response == null || !response.IsOK())
			{
				return false;
			}
			panPosition = response.PanPosition;
			return true;
		}

		public bool CanPtzGetTiltPosition()
		{
			return CanExecute(PtzMessage.Service, PtzGetTiltPositionCommand.Function);
		}

		public bool PtzGetTiltPosition(bool forcedUpdate, out Vector1D tiltPosition)
		{
			tiltPosition = null;
			PtzGetTiltPositionResponse response = Execute(new PtzGetTiltPositionCommand(forcedUpdate)) as PtzGetTiltPositionResponse;
			if (response == null || !response.IsOK())
			{
				return false;
			}
			tiltPosition = response.TiltPosition;
			return true;
		}

		public bool CanPtzGetZoomPosition()
		{
			return CanExecute(PtzMessage.Service, PtzGetZoomPositionCommand.Function);
		}

		public bool PtzGetZoomPosition(bool forcedUpdate, out Vector1D zoomPosition)
		{
			zoomPosition = null;
			PtzGetZoomPositionResponse response = Execute(new PtzGetZoomPositionCommand(forcedUpdate)) as PtzGetZoomPositionResponse;
			if (response == null || !response.IsOK())
			{
				return false;
			}
			zoomPosition = response.ZoomPosition;
			return true;
		}

		public bool CanPtzGetCapabilities()
		{
			return CanExecute(PtzMessage.Service, PtzGetCapabilitiesCommand.Function);
		}

		/// <summary>
		/// What the device can do; null capabilities when it cannot tell.
		/// </summary>
		public bool PtzGetCapabilities(out PtzCapabilities capabilities)
		{
			capabilities = null;
			if (!CanPtzGetCapabilities())
			{
				return false;
			}
			PtzGetCapabilitiesResponse response = Execute(new PtzGetCapabilitiesCommand()) as PtzGetCapabilitiesResponse;
			if (response == null || !response.IsOK())
			{
				return false;
			}
			capabilities = response.PtzCapabilities;
			return true;
		}

		#endregion

		#region Presets and home position

		public bool CanPtzSetPreset()
		{
			return CanExecute(PtzMessage.Service, PtzSetPresetCommand.Function);
		}

		public bool PtzSetPreset(int presetNumber)
		{
			return PtzSetPreset(new PtzPreset(presetNumber));
		}

		public bool PtzSetPreset(PtzPreset preset)
		{
			return ExecuteOK(new PtzSetPresetCommand(preset));
		}

		public bool CanPtzGotoPreset()
		{
			return CanExecute(PtzMessage.Service, PtzGotoPresetCommand.Function);
		}

		public bool PtzGotoPreset(int presetNumber)
		{
			return PtzGotoPreset(new PtzPreset(presetNumber));
		}

		public bool PtzGotoPreset(PtzPreset preset)
		{
			return ExecuteOK(new PtzGotoPresetCommand(preset));
		}

		public bool CanPtzClearPreset()
		{
			return CanExecute(PtzMessage.Service, PtzClearPresetCommand.Function);
		}

		public bool PtzClearPreset(int presetNumber)
		{
			return PtzClearPreset(new PtzPreset(presetNumber));
		}

		public bool PtzClearPreset(PtzPreset preset)
		{
			return ExecuteOK(new PtzClearPresetCommand(preset));
		}

		public bool CanPtzClearPresets()
		{
			return CanExecute(PtzMessage.Service, PtzClearPresetsCommand.Function);
		}

		public bool PtzClearPresets()
		{
			return ExecuteOK(new PtzClearPresetsCommand());
		}

		public bool CanPtzGetPresets()
		{
			return CanExecute(PtzMessage.Service, PtzGetPresetsCommand.Function);
		}

		public bool PtzGetPresets(out List<PtzPreset> presets)
		{
			presets = null;
			PtzGetPresetsResponse response = Execute(new PtzGetPresetsCommand()) as PtzGetPresetsResponse;
			if (response == null || !response.IsOK())
			{
				return false;
			}
			presets = response.Presets;
			return true;
		}

		public bool CanPtzGotoHomePosition()
		{
			return CanExecute(PtzMessage.Service, PtzGotoHomePositionCommand.Function);
		}

		public bool PtzGotoHomePosition()
		{
			return ExecuteOK(new PtzGotoHomePositionCommand());
		}

		public bool CanPtzSetHomePosition()
		{
			return CanExecute(PtzMessage.Service, PtzSetHomePositionCommand.Function);
		}

		public bool PtzSetHomePosition()
		{
			return ExecuteOK(new PtzSetHomePositionCommand());
		}

		#endregion

		#region Aux, focus, iris

		public bool CanPtzControlAux()
		{
			return CanExecute(PtzMessage.Service, PtzControlAuxCommand.Function);
		}

		public bool PtzControlAux(int auxNumber, AuxControls auxControl)
		{
			return ExecuteOK(new PtzControlAuxCommand(auxNumber, auxControl));
		}

		public bool CanPtzControlFocus()
		{
			return CanExecute(PtzMessage.Service, PtzControlFocusCommand.Function);
		}

		public bool PtzControlFocus(FocusControls focusControl)
		{
			return ExecuteOK(new PtzControlFocusCommand(focusControl));
		}

		public bool CanPtzControlIris()
		{
			return CanExecute(PtzMessage.Service, PtzControlIrisCommand.Function);
		}

		public bool PtzControlIris(IrisControls irisControl)
		{
			return ExecuteOK(new PtzControlIrisCommand(irisControl));
		}

		#endregion

		#region Server side tours

		/// <summary>
		/// The device's server side tours. The getter gives a copy and the setter keeps a copy;
		/// setting them stops the tour that is playing.
		/// </summary>
		public ServerSideTours ServerSideTours
		{
			get
			{
				lock (_lock)
				{
					return _serverSideTours.Clone() as ServerSideTours;
				}
			}
			set
			{
				ServerSideTours oldTours;
				lock (_lock)
				{
					oldTours = _serverSideTours;
					_serverSideTours = (value != null) ? value.Clone() as ServerSideTours : new ServerSideTours();
					_startedServerSideTour = null;
				}
				try { oldTours.Dispose(); }
				catch (Exception) { }
				NotifyUpdated();
			}
		}

		/// <summary>
		/// Tours are played with the device's PTZ commands, so a connected PTZ device can play them.
		/// </summary>
		public bool CanPtzGetStartedServerSideTour()
		{
			Driver driver = GetConnectedDriver();
			return driver != null && driver.HasService(PtzMessage.Service);
		}

		/// <summary>
		/// The key of the tour that is playing, null when none is.
		/// </summary>
		public bool PtzGetStartedServerSideTour(out PtzTour tour)
		{
			lock (_lock)
			{
				tour = (_startedServerSideTour != null) ? _startedServerSideTour.Key.Clone() as PtzTour : null;
			}
			return true;
		}

		/// <summary>
		/// Plays the tour with the key; a tour that was playing is stopped first.
		/// </summary>
		public bool PtzStartServerSideTour(PtzTour key)
		{
			ServerSideTour tour;
			lock (_lock)
			{
				tour = _serverSideTours.Find(key);
			}
			if (tour == null || !CanPtzGetStartedServerSideTour())
			{
				return false;
			}

			PtzStopServerSideTours();

			bool result = tour.Start(this);
			if (result)
			{
				lock (_lock)
				{
					_startedServerSideTour = tour;
				}
				NotifyUpdated();
			}
			return result;
		}

		public bool PtzStopServerSideTours()
		{
			ServerSideTours tours;
			lock (_lock)
			{
				tours = _serverSideTours;
				_startedServerSideTour = null;
			}
			tours.Stop();
			return true;
		}

		/// <summary>
		/// Carries out one item of a tour once, e.g. to try it while editing the tour.
		/// </summary>
		public bool PtzActivateServerSideTourItem(PtzTour key, int itemIndex)
		{
			ServerSideTour tour;
			lock (_lock)
			{
				tour = _serverSideTours.Find(key);
			}
			if (tour == null || tour.Items == null || itemIndex < 0 || itemIndex >= tour.Items.Count || !IsConnected())
			{
				return false;
			}
			try
			{
				tour.Items[itemIndex].Run(this);
			}
			catch (Exception x)
			{
				SystemLog.Error(string.Format("Device( {0} ).PtzActivateServerSideTourItem( {1}, {2} ): Exception: {3}", this, key, itemIndex, x.Message), false);
				return false;
			}
			return true;
		}

		#endregion

		#region Background processes

		/// <summary>
		/// Adds a process that the device calls on every idle call (about every 100 ms) while it is
		/// connected, e.g. a server side tour that is playing.
		/// </summary>
		public void AddBackgroundProcess(Action process)
		{
			if (process == null)
			{
				return;
			}
			lock (_lock)
			{
				_backgroundProcesses.Add(process);
			}
		}

		public void RemoveBackgroundProcess(Action process)
		{
			lock (_lock)
			{
				_backgroundProcesses.Remove(process);
			}
		}

		private void RunBackgroundProcesses()
		{
			List<Action> processes;
			lock (_lock)
			{
				if (_backgroundProcesses.Count == 0)
				{
					return;
				}
				processes = new List<Action>(_backgroundProcesses);
			}
			foreach (Action process in processes)
			{
				try
				{
					process();
				}
				catch (Exception x)
				{
					SystemLog.Error(string.Format("Device( {0} ): background process: Exception: {1}", this, x.Message), false);
				}
			}
		}

		#endregion
	}
}
