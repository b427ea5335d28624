//##########################################################################
using System.Windows.Forms;
using Obnenex;
//--------------------------------------------------------------------------
namespace GARTETRO
{
	/// <summary>
	/// Wraps one Windows Forms Form. Close tears the form down in three guarded steps and forgets
	/// it, so a later Close does nothing.
	/// </summary>
	public class View
	{
		// members
		private System.Windows.Forms.Form _form;

		// constructor
		//--------------------------------------------------------------------------
		public View(Form form)
		{
			// The form may be null; HasForm reports whether one is attached.
			_form = form;
		}
		//--------------------------------------------------------------------------
		

		// virtual functions
		public class Control
		{
			/// <summary>
			/// Hook run by View.Close just before the form closes, when the form's Tag holds a
			/// View.Control.
			/// </summary>
			public virtual void PrepareForClose()
			{
			}
		}
		//--------------------------------------------------------------------------
		public Form Form { get { return _form; } }
		//--------------------------------------------------------------------------
		public bool HasForm()
		{
			return _form != null;
		}
		//--------------------------------------------------------------------------
		public void Close()
		{
			if (_form != null)
			{
				// When Tag is not a View.Control, the cast gives null and the call throws. The
				// empty catch lets closing carry on.
				try
				{
					(_form.Tag as View.Control).PrepareForClose();
				}
				catch
				{
				}

				// Each step has its own try block, so a failure in one step does not skip the
				// steps after it.
				try
				{
					_form.Close();
				}
				catch
				{
				}

				try
				{
					_form.Dispose();
				}
				catch
				{
				}

				// Cleared so HasForm returns false and a repeated Close does nothing.
				_form = null;
			}
		}
		//--------------------------------------------------------------------------
		public virtual void Update() // called to update the view
		{
		}
	}
	//--------------------------------------------------------------------------
	public class DeviceView : View
	{
		// members
		private Device _device;
		//--------------------------------------------------------------------------
		public DeviceView(Form form, Device device) : base(form)
		{
			_device = device;
		}
		//--------------------------------------------------------------------------
		public Device Device { get { return _device; } }
		//--------------------------------------------------------------------------
		public bool HasDevice()
		{
			// A device counts only when it exists and its Handle is non-zero.
			return _device != null && _device.Handle != 0;
		}
		//--------------------------------------------------------------------------
		public bool HasDevice(Device device)
		{
			// Compares the stored device with == and ignores Handle, unlike the parameterless
			// overload.
			return _device == device;
		}
	}
	//--------------------------------------------------------------------------
	public class ConnectedDeviceView : DeviceView
	{
		//---------------------------------------------------------------------------
		public ConnectedDeviceView(Form form, Device device) : base(form, device)
		{
		}
		//---------------------------------------------------------------------------
	}
}
//--------------------------------------------------------------------------
