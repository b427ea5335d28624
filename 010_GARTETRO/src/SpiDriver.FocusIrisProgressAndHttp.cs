/*
 * Sends focus and iris commands to a camera's PTZ unit as HTTP GET requests, and holds the shared
 * HTTP helpers and progress value the driver uses. Each PTZ handler checks three things in order:
 * the device is started, the command has the right type and the PTZ count is nonzero. It then
 * builds a relative URI and passes it to HttpGet, which uses the shared client from GetHttpClient.
 * HttpPost uses the same client and turns a missing or unreadable body into an error returned
 * through its out parameter. GetProgress reports whatever SetProgress last stored in _progress.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GARTETRO
{
    //Obnenex SPI camera
    public partial class SpiDriver : Driver
    {
        /// <summary>
        /// Turns a focus command into one request to PTZ unit 1 and maps the outcome to a response.
        /// Refusals are logged and answered with code 2, an exception from the request gives code 1
        /// with its message, a null result gives code 10, and anything else is OK.
        /// </summary>
        private Obnenex.Response PtzControlFocus(Obnenex.Command command)
        {
            if (!IsStarted())
            {
                string error = "Device is Offline";
                Obnenex.SystemLog.Warning(string.Format("{0}.PtzControlFocus: Refused: {1}", this, error));
                return NewResponse(command, 2, error);
            }

            DeviceIO.PtzControlFocusCommand pc = command as DeviceIO.PtzControlFocusCommand;
            if (pc == null)
            {
                string error = "Invalid command";
                Obnenex.SystemLog.Warning(string.Format("{0}.PtzControlFocus: Refused: {1}", this, error));
                return NewResponse(command, 2, error);
            }

            // This is checked before the focus value, so a camera whose PTZ count is zero refuses
            // every focus command, valid or not.
            if ((ParamIntValue(ParamPath_PtzCount, 0, true)) == 0)
            {
                string error = "PTZ is not supported";
                Obnenex.SystemLog.Warning(string.Format("{0}.PtzControlFocus: Refused: {1}", this, error));
                return NewResponse(command, 2, error);
            }

            var focus = pc.FocusControl;
            // The unit number is fixed at 1, so only the first PTZ unit is driven even when the
            // count is higher.
            var ptzNum = 1;
            var serial = new StringBuilder();

            serial.AppendFormat("/api/ptz.cgi?PTZNumber={0}", ptzNum);

            // The sign of the speed sets the direction. Far builds
            // "/api/ptz.cgi?PTZNumber=1&FocusSpeed=-100", Near uses +100, and Stop sends 0.
            switch (focus)
            {
                case DeviceIO.FocusControls.Near:
                    serial.AppendFormat("&FocusSpeed={0}", 100);
                    break;
                case DeviceIO.FocusControls.Far:
                    serial.AppendFormat("&FocusSpeed={0}", -100);
                    break;
                case DeviceIO.FocusControls.Stop:
                    serial.AppendFormat("&FocusSpeed={0}", 0);
                    break;
                // Any other enum value is refused before a request is sent, so the camera never
                // gets a URI without a speed.
                default:
                    {
                        string error = string.Format("Invalid focus control {0}", focus);
                        Obnenex.SystemLog.Warning(string.Format("{0}.PtzControlFocus: Refused: {1}", this, error));
                        return NewResponse(command, 2, error);
                    }
            }

            Exception e;

            List<string> res = HttpGet("PtzControlFocus", serial.ToString(), out e);
            // The exception is checked first, and the list is only looked at when no exception was
            // reported. Unlike refusals, transport failures are not logged here.
            if (e != null)
            {
                string error = string.Format("Exception: {0}", e.Message);
                return command.NewResponse(1, error);
            }

            if (res == null)
            {
                string error = "No response";
                return command.NewResponse(10, error);
            }

            // The reply body is not inspected; any non-null list counts as success.
            return NewOkResponse(command);
        }

        /// <summary>
        /// Same checks, flow and response codes as PtzControlFocus, but sets IrisSpeed instead of
        /// FocusSpeed.
        /// </summary>
        private Obnenex.Response PtzControlIris(Obnenex.Command command)
        {
            if (!IsStarted())
            {
                string error = "Device is Offline";
                Obnenex.SystemLog.Warning(string.Format("{0}.PtzControlIris: Refused: {1}", this, error));
                return NewResponse(command, 2, error);
            }

            DeviceIO.PtzControlIrisCommand pc = command as DeviceIO.PtzControlIrisCommand;
            if (pc == null)
            {
                string error = "Invalid command";
                Obnenex.SystemLog.Warning(string.Format("{0}.PtzControlIris: Refused: {1}", this, error));
                return NewResponse(command, 2, error);
            }

            if ((ParamIntValue(ParamPath_PtzCount, 0, true)) == 0)
            {
                string error = "PTZ is not supported";
                Obnenex.SystemLog.Warning(string.Format("{0}.PtzControlIris: Refused: {1}", this, error));
                return NewResponse(command, 2, error);
            }

            var iris = pc.IrisControl;
            var ptzNum = 1;
            var serial = new StringBuilder();

            serial.AppendFormat("/api/ptz.cgi?PTZNumber={0}", ptzNum);

            // Open maps to +100, Close to -100 and Stop to 0. For example, Close yields
            // "/api/ptz.cgi?PTZNumber=1&IrisSpeed=-100".
            switch (iris)
            {
                case DeviceIO.IrisControls.Open:
                    serial.AppendFormat("&IrisSpeed={0}", 100);
                    break;
                case DeviceIO.IrisControls.Close:
                    serial.AppendFormat("&IrisSpeed={0}", -100);
                    break;
                case DeviceIO.IrisControls.Stop:
                    serial.AppendFormat("&IrisSpeed={0}", 0);
                    break;
                default:
                    {
                        string error = string.Format("Invalid iris control {0}", iris);
                        Obnenex.SystemLog.Warning(string.Format("{0}.PtzControlIris: Refused: {1}", this, error));
                        return NewResponse(command, 2, error);
                    }
            }

            Exception e;

            List<string> res = HttpGet("PtzControlIris", serial.ToString(), out e);
            if (e != null)
            {
                string error = string.Format("Exception: {0}", e.Message);
                return command.NewResponse(1, error);
            }

            if (res == null)
            {
                string error = "No response";
                return command.NewResponse(10, error);
            }

            return NewOkResponse(command);
        }

        #region GetProgress

        private Obnenex.Response GetProgress(Obnenex.Command command)
        {
            // Answers with the last value stored by SetProgress, without checking whether the
            // device is started.
            return new DeviceIO.SystemGetProgressResponse(_progress);
        }

        private void SetProgress(int progress)
        {
            _progress = progress;
        }

        #endregion GetProgress

        #region  HTTPGET

        /// <summary>
        /// Delegates to HttpGetRequest with the shared client. It passes the function name along
        /// and forwards the timeout unchanged, including the int.MinValue default.
        /// </summary>
        private List<string> HttpGet(string function, string uri, out Exception catchedException, int timeout = int.MinValue)
        {
            HttpGetRequest request = new HttpGetRequest(this, function, GetHttpClient(), uri, timeout);
            return request.GetResponse(out catchedException);
        }
        #endregion

        #region  HTTPPOST

        /// <summary>
        /// Returns the response body as a list of strings, or null. Failures are reported only
        /// through catchedException, which stays null on success. Client exceptions pass through
        /// unchanged, while a null response or an unreadable body is logged and turned into a
        /// NO_RESPONSE or INVALID_RESPONSE error.
        /// </summary>
        private List<string> HttpPost(string function, string uri, string content, out Exception catchedException, int timeout = int.MinValue)
        {
            catchedException = null;
            List<string> response = null;
            Obnenex.Http.Response httpResponse = null;

            httpResponse = GetHttpClient().Post(uri, content, out catchedException, timeout);

            if (catchedException == null)
            {
                if (httpResponse == null)
                {
                    Obnenex.SystemLog.Error(string.Format("SpiDriver( {0} ).{1}: No response", Device, function));
                    catchedException = new Obnenex.Error.Exception(new Obnenex.Error(Obnenex.Error.Codes.NO_RESPONSE));
                }
                else
                {
                    response = httpResponse.AsStringList();

                    if (response == null)
                    {
                        Obnenex.SystemLog.Error(string.Format("SpiDriver( {0} ).{1}: Invalid response", Device, function));
                        catchedException = new Obnenex.Error.Exception(new Obnenex.Error(Obnenex.Error.Codes.INVALID_RESPONSE));
                    }
                }
            }

            // Exceptions raised while disposing are swallowed, so the result and error found above
            // are still returned.
            try
            {
                httpResponse.Dispose();
            }
            catch (Exception)
            {
                // nop
            }

            return response;
        }

        /// <summary>
        /// Creates the client on first use from the device's host, port and credentials, then
        /// reuses it. Later changes to Device are not seen by this client.
        /// </summary>
        private Obnenex.Http.Client GetHttpClient()
        {
            if (_httpClient == null)
            {
                _httpClient = new Obnenex.Http.Client(Device.Hostname, Device.Port, Device.Username, Device.Password);
            }
            return _httpClient;
        }

        #endregion
    }
}
