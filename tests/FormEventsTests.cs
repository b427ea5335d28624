using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GARTETRO;
using Xunit;

namespace Tests
{
	[Collection("Network stand-ins")]
	public class FormTests
	{
		/// <summary>
		/// Feeds SPI event stream lines as the window's timer does (each line, then the timeout
		/// check): two parts in one batch, then one part split over two batches.
		/// </summary>
		[Fact]
		public void TwoPartsInOneBatchAndOnePartOverTwoBatchesGiveThreeEvents()
		{
			Obnenex.Device.Manager.Start(4);
			try
			{
				using (FormEvents form = new FormEvents(new Device("Cam A", "10.77.0.2", 80, "admin", "pw", true, "SPI", null)))
				{
					Type type = typeof(FormEvents);
					BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
					FieldInfo state = type.GetField("_receiverState", flags);
					// as StartProcess leaves it, without starting the stream
					state.SetValue(form, Enum.Parse(state.FieldType, "WaitForBoundary"));
					Action<string[]> tick = batch =>
					{
						foreach (string line in batch)
							type.GetMethod("ReceivedLine", flags).Invoke(form, new object[] { line });
						type.GetMethod("HandleReceiverTimeout", flags).Invoke(form, null);
					};
					tick(new[] { "--boundary", "Content-Type: text/xml", "", "<UnitEvents Id=\"1\">", "<Motion/>", "</UnitEvents>",
						"--boundary", "Content-Type: text/xml", "", "<UnitEvents Id=\"2\">", "<Alarm/>", "</UnitEvents>",
						"--boundary", "Content-Type: text/xml", "", "<UnitEvents Id=\"3\">" });
					tick(new[] { "<Tamper/>", "</UnitEvents>" });
					Thread.Sleep(400);
					tick(new string[0]);
					string events = type.GetField("_eventsLog", flags).GetValue(form).ToString();
					Assert.Equal(new[] { "Motion", "Alarm", "Tamper" },
						events.Split('\n').Where(l => l.Contains("EventName=")).Select(l => l.Substring(l.IndexOf("EventName=") + 10).Trim()));
				}
			}
			finally
			{
				Obnenex.Device.Manager.Stop();
			}
		}

		[Fact]
		public void EditingOnlyTheNameKeepsTheDevicesDriverDetails()
		{
			if (!Driver.Manager.HasDriver("SNMP"))
				Driver.Manager.RegisterDriver("SNMP", new SnmpDriverFactory());
			Driver.Details details = new Driver.Details(SnmpDriver.DefaultDetails);
			details.WriteVariable(SnmpDriver.DriverDetail_ReadCommunity, new Obnenex.StringValue("mycomm"));
			using (AddDeviceExForm form = new AddDeviceExForm { EditMode = AddDeviceExForm.EditModes.EditDevice, Address = "10.77.0.5",
				DeviceName = "Switch", DriverName = "SNMP", DriverDetails = details })
			{
				form.Show();
				form.Controls.Find("nameTextBox", true)[0].Text = "Switch 2";
				((Button)form.Controls.Find("okButton", true)[0]).PerformClick();
				Assert.True(form.IsDeviceNameChanged());
				Assert.Equal(Driver.Details.EncodeToString(details), Driver.Details.EncodeToString(form.DriverDetails));
			}
		}

		/// <summary>
		/// Opened on devices without an edit, the form offers nothing to apply, lets the driver
		/// details be opened, and keeps the driver editable for devices that all auto-detect.
		/// </summary>
		[Fact]
		public void AnUneditedFormAppliesNothingAndKeepsTheDriverAndItsDetailsEditable()
		{
			if (!Driver.Manager.HasDriver("SNMP"))
				Driver.Manager.RegisterDriver("SNMP", new SnmpDriverFactory());
			using (AddDeviceExForm form = new AddDeviceExForm { EditMode = AddDeviceExForm.EditModes.EditDevice, Address = "10.77.0.5", DeviceName = "Cam", DriverName = "" })
			{
				form.Show();
				Assert.False(form.Controls.Find("okButton", true)[0].Enabled);
			}
			using (AddDeviceExForm form = new AddDeviceExForm { EditMode = AddDeviceExForm.EditModes.EditDevice, Address = "10.77.0.5",
				DeviceName = "Switch", DriverName = "SNMP", DriverDetails = new Driver.Details(SnmpDriver.DefaultDetails) })
			{
				form.Show();
				Assert.True(form.Controls.Find("buttonDriverDetails", true)[0].Enabled);
			}
			Obnenex.Device.Manager.Start(4);
			try
			{
				using (Device first = new Device("A", "10.77.0.4", 80, "admin", "pw", true, "", null))
				using (Device second = new Device("B", "10.77.0.5", 80, "admin", "pw", true, "", null))
				using (AddDeviceExForm form = new AddDeviceExForm { EditMode = AddDeviceExForm.EditModes.EditDevices, Devices = new System.Collections.Generic.List<Device> { first, second } })
				{
					form.Show();
					Assert.True(form.Controls.Find("comboBoxDriver", true)[0].Enabled);
				}
			}
			finally
			{
				Obnenex.Device.Manager.Stop();
			}
		}
	}
}
