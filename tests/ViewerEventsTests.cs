using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GARTETRO;
using PtzVector = Obnenex.PtzVector;
using StringValue = Obnenex.StringValue;
using Variable = Obnenex.Variable;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The viewer (ViewerControl with the video control of the Mono build) and the SPI event stream
	/// against stubs/camera.py --proto spi --ptz on 10.77.0.2:18103 (RTSP on 554).
	/// </summary>
	[Collection("Network stand-ins")]
	public class ViewerEventsTests : IDisposable
	{
		private readonly SpiMapiCameraStandIn _camera = new SpiMapiCameraStandIn("spi", 18103, "SPI", "Viewer Cam", "SPI-300");

		public void Dispose() => _camera.Dispose();

		[Fact]
		public void TheViewerConnectsToTheCamerasRtspUriAndItsPresetIsSavedAndRecalled()
		{
			Device device = _camera.NewDevice("secret");
			Assert.True(device.IsConnected());
			List<string> uris = device.GetVideoRtspUris(-1, null);
			Assert.Contains("rtsp://10.77.0.2:554/stream/1/h264/1", uris);

			// FormViewer's parts: header and footer panels with their labels, the picture's panel and the control
			Label footer = new Label();
			Panel picture = new Panel { Width = 320, Height = 240 };
			ViewerControl viewer = new ViewerControl(device, uris[0], new Panel(), new Label(), new Panel(), footer, picture, new AxObnenex.AxAudioVideoReceiver());
			// FormViewer polls every 10 ms; PTZ capabilities are asked once connected
			DateTime end = DateTime.UtcNow.AddSeconds(15);
			while (!(footer.Text.StartsWith("Connected with " + uris[0]) && viewer.IsPtzPresetsSupported()) && DateTime.UtcNow < end)
			{
				viewer.TimerPoll();
				Thread.Sleep(10);
			}
			Assert.StartsWith("Connected with " + uris[0], footer.Text);
			Assert.True(viewer.IsPtzPresetsSupported());

			PtzVector saved, home, recalled;
			Assert.True(device.PtzAbsoluteMove(new PtzVector(true, 0.5, 0.25, true, 0.5), null));
			Assert.True(device.PtzGetStatus(true, out saved));
			viewer.SavePreset(4);
			Assert.True(device.PtzGotoHomePosition());
			Assert.True(device.PtzGetStatus(true, out home));
			Assert.NotEqual(saved.ToString(), home.ToString());
			viewer.GotoPreset(4);
			Assert.True(device.PtzGetStatus(true, out recalled));
			Assert.Equal(saved.ToString(), recalled.ToString());
			viewer.StopViewing();
		}

		[Fact]
		public void TheEventStreamCarriesAPartForAParameterWritten()
		{
			Device device = _camera.NewDevice("secret");
			Assert.True(device.IsConnected());
			using (SpiEvents events = new SpiEvents(device))
			{
				Assert.True(events.Start());
				// the stream may open after the first writes: write until a part comes, then once more
				List<string> lines = new List<string>();
				for (int i = 0; i < 20 && !lines.Any(l => l.Contains("<ParameterChanged")); i++)
					lines = WriteAndRead(device, events, 100 + i);
				Assert.Contains(lines, l => l.Contains("<ParameterChanged"));
				lines = WriteAndRead(device, events, 321);
				Assert.Equal(1, lines.Count(l => l.StartsWith("--")));
				Assert.Contains(lines, l => l.StartsWith("<UnitEvents Id="));
				Assert.Contains("<ParameterChanged Name=\"Network.Services.Ntp.PollInterval\" Value=\"321\"/>", lines);
			}
		}

		private static List<string> WriteAndRead(Device device, SpiEvents events, int value)
		{
			device.WriteParameters(new List<Variable> { new Variable("Network.Services.Ntp.PollInterval", new StringValue(value.ToString())) });
			Thread.Sleep(500);
			return events.GetMessages();
		}
	}
}
