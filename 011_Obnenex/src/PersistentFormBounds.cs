using System.Drawing;
using System.Windows.Forms;

namespace Obnenex {
  // PersistentFormBounds
  public class PersistentFormBounds {
    #region Data members
    /// <summary>
    /// Each key is stored under the form's Name, e.g. "MainForm/Top", so forms with equal names
    /// share one set of settings.
    /// </summary>
    public const string Path_BoundsDefined  = "/Defined";
    public const string Path_Top            = "/Top";
    public const string Path_Left           = "/Left";
    public const string Path_Width          = "/Width";
    public const string Path_Height         = "/Height";
    public const string Path_WindowState    = "/WindowState";
    public const string Path_FullScreen     = "/Fullscreen";

    private PersistentSettings _settings;
    private Form               _form;
    private FormWindowState    _normalWindowState;
    private FormBorderStyle    _normalBorderStyle;
    private bool               _boundsDefined         = false;
    private Rectangle          _bounds                = new Rectangle();
    private FormWindowState    _windowState           = FormWindowState.Normal;
    private bool               _fullscreen            = false;
    private bool               _shown                 = false;
    #endregion

    public PersistentFormBounds(PersistentSettings settings, Form form) {
      _settings = settings;
      _form = form;
      // The state and border style from before loading are kept so they can be restored when full
      // screen is turned off.
      _normalWindowState = _form.WindowState;
      _normalBorderStyle = _form.FormBorderStyle;
      LoadSettings();
    }

    #region Public properties
    public bool Fullscreen {
      get {return _fullscreen;}
      set {
        // Entering full screen: the window must be Normal before its bounds are set, otherwise
        // setting the bounds has no effect on a maximized window.
        if (!_fullscreen && value) {
          _fullscreen = true;
          _form.WindowState = FormWindowState.Normal;
          _form.FormBorderStyle = FormBorderStyle.None;
          // Full screen covers the monitor under the mouse pointer, not necessarily the one the
          // form is on.
          _form.Bounds = Screen.GetBounds(Cursor.Position);
        }
        else if (_fullscreen && !value) {
          // Leaving full screen: the saved normal bounds are restored before the original window
          // state, so that un-maximizing later returns to those bounds.
          _form.WindowState = FormWindowState.Normal;
          _form.FormBorderStyle = _normalBorderStyle;
          _form.Bounds = _bounds;
          _form.WindowState = _normalWindowState;
          _fullscreen = false;
        }
        // The settings are saved even when the value did not change.
        SaveSettings();
      }
    }
    #endregion

    #region Public methods
    public void OnLoad() {
    }

    public void OnShown() {
      // Bounds are applied in OnShown and not in the constructor; a maximized state is set only
      // after the normal bounds, so that restoring the window goes back to them.
      if (_boundsDefined) {
        _form.Bounds = _bounds;
        if (_windowState == FormWindowState.Maximized) {
          _form.WindowState = FormWindowState.Maximized;
        }
      }
      if (_fullscreen) {
        _fullscreen = false;
        Fullscreen = true;
      }
      _shown = true;
    }

    /// <summary>
    /// The current geometry is captured only when the form is neither full screen nor maximized
    /// or minimized, so the saved bounds stay the normal ones.
    /// </summary>
    public void OnClosing() {
      if (!_fullscreen) {
        if (_form.WindowState == FormWindowState.Normal) {
          _bounds = new Rectangle(_form.Left, _form.Top, _form.Width, _form.Height);
          _boundsDefined = true;
        }
      }
      SaveSettings();
      _shown = false;
    }

    public void OnSizeChanged() {
      // Size changes before OnShown are ignored, so layout while the form is loading cannot
      // overwrite the loaded bounds.
      if (_shown) {
        if (!_fullscreen) {
          if (_form.WindowState != FormWindowState.Minimized) {
            _windowState = _form.WindowState;
          }
          if (_form.WindowState == FormWindowState.Normal) {
            _bounds = new Rectangle(_form.Left, _form.Top, _form.Width, _form.Height);
            _boundsDefined = true;
          }
        }
        SaveSettings();
      }
    }

    private void LoadSettings() {
      _boundsDefined = _settings.GetBool(_form.Name + Path_BoundsDefined, false);
      // A missing key falls back to the form's current value, so a first run keeps the designer
      // layout.
      int top = _settings.GetInt(_form.Name + Path_Top, _form.Top);
      int left = _settings.GetInt(_form.Name + Path_Left, _form.Left);
      int width = _settings.GetInt(_form.Name + Path_Width, _form.Width);
      int height = _settings.GetInt(_form.Name + Path_Height, _form.Height);
      _bounds = new Rectangle(left, top, width, height);
      _windowState = GetWindowStateFromString(_settings.GetString(_form.Name + Path_WindowState, _form.WindowState.ToString()));
      _fullscreen = _settings.GetBool(_form.Name + Path_FullScreen, false);
    }

    private void SaveSettings() {
      _settings.WriteBool(_form.Name + Path_BoundsDefined, _boundsDefined);
      _settings.WriteInt(_form.Name + Path_Top, _bounds.Top);
      _settings.WriteInt(_form.Name + Path_Left, _bounds.Left);
      _settings.WriteInt(_form.Name + Path_Width, _bounds.Width);
      _settings.WriteInt(_form.Name + Path_Height, _bounds.Height);
      _settings.WriteString(_form.Name + Path_WindowState, _windowState.ToString());
      _settings.WriteBool(_form.Name + Path_FullScreen, _fullscreen);
    }
    #endregion

    #region Static methods
    /// <summary>
    /// Any unrecognised or empty string maps to Normal.
    /// </summary>
    private static FormWindowState GetWindowStateFromString(string windowStateString) {
      if (windowStateString == FormWindowState.Normal.ToString()) {
        return FormWindowState.Normal;
      }
      else if (windowStateString == FormWindowState.Maximized.ToString()) {
        return FormWindowState.Maximized;
      }
      else if (windowStateString == FormWindowState.Minimized.ToString()) {
        return FormWindowState.Minimized;
      }
      return FormWindowState.Normal;
    }
    #endregion
  }

}
