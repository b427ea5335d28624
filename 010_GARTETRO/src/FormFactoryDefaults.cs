using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GARTETRO
{
    /// <summary>
    /// Lists the devices to reset to factory defaults and asks whether their network settings
    /// are kept. After an OK result the caller reads KeepNetworkSettings.
    /// </summary>
    public partial class FormFactoryDefaults : Form
    {
        private List<Device> _devices;
        private bool _keepNetworkSettings;

        public FormFactoryDefaults(List<Device> devices, bool keepNetworkSettings)
        {
            // A null list is treated as empty, so the form shows 0 devices with OK disabled.
            _devices = devices ?? new List<Device>();
            _keepNetworkSettings = keepNetworkSettings;
            InitializeComponent();
        }

        public bool KeepNetworkSettings
        {
            get { return _keepNetworkSettings; }
        }

        private void FormFactoryDefaults_Load(object sender, EventArgs e)
        {
            listBoxDevices.BeginUpdate();
            listBoxDevices.Items.Clear();
            foreach (Device device in _devices)
            {
                listBoxDevices.Items.Add(device.GetNameAndIPAddress());
            }
            listBoxDevices.EndUpdate();

            // Only exactly one device gets singular wording. Zero reads "The following 0 devices".
            labelDevices.Text = (_devices.Count == 1)
                ? "The following device will be reset to factory defaults:"
                : string.Format("The following {0} devices will be reset to factory defaults:", _devices.Count);
            checkBoxKeepNetworkSettings.Checked = _keepNetworkSettings;
            okButton.Enabled = _devices.Count > 0;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The check box is read only on OK, so Cancel keeps the value passed in.
            _keepNetworkSettings = checkBoxKeepNetworkSettings.Checked;
            DialogResult = DialogResult.OK;
        }
    }
}
