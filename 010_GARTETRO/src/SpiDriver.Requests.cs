using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Obnenex;
using MxSocket;
using Isapi;
using Response = Obnenex.Response;
using System.Text;
using System.Net.NetworkInformation;

namespace GARTETRO
{
    public partial class SpiDriver : Driver
    {
        /// <summary>
        /// Sends one batch parameter read: the names become a param.cgi query, HttpGetRequest
        /// fetches it, and the driver's HandleParamResponseLines fills the caller's results.
        /// _request is set only while GetResponse is waiting on the HTTP call. Abort swallows any
        /// exception from cancelling, so it can be called whether or not a request is in flight.
        /// </summary>
        private class GetParamsRequest
        {
            SpiDriver _driver;
            string _caller;
            List<string> _paramNames;
            bool _includeDefinitions;
            HttpGetRequest _request;

            public GetParamsRequest(SpiDriver driver, string caller, List<string> paramNames, bool includeDefinitions)
            {
                _driver = driver;
                _caller = caller;
                _paramNames = paramNames;
                _includeDefinitions = includeDefinitions;
            }

            public Error GetResponse(List<Variable> results, out Exception catchedException)
            {
                StringBuilder uri = new StringBuilder();
                uri.Append("/api/param.cgi?");
                // Keeps the first pair from getting a leading '&'. For names [a, b] the URI is
                // "/api/param.cgi?req=a&req=b". An empty list leaves "/api/param.cgi?". Names are
                // appended without escaping.
                bool moreThanOne = false;
                foreach (string name in _paramNames)
                {
                    if (moreThanOne)
                    {
                        uri.Append("&");
                    }
                    uri.AppendFormat("req={0}", name);
                    moreThanOne = true;
                }
                _request = new HttpGetRequest(_driver, _caller, _driver.GetHttpClient(), uri.ToString());
                // A set exception means the transport failed and respLines is null, so it is
                // turned into an Error before the lines are used.
                List<string> respLines = _request.GetResponse(out catchedException);
                _request = null;
                if (catchedException != null)
                {
                    return Error.GetExceptionError(catchedException);
                }

                // Parsing and the includeDefinitions choice are left to the driver; its Error is
                // returned unchanged.
                return _driver.HandleParamResponseLines(respLines, results, _includeDefinitions);
            }
            public void Abort()
            {
                try
                {
                    _request.Abort();
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Test-connection command body. It refuses to run on a stopped driver, reads nine identity
        /// and capability parameters in one request, and reports success only if the reply holds
        /// both the device name and the MAC address. The other seven parameters are requested but
        /// not checked here.
        /// </summary>
        private class TestConnectionCaller : AsyncCommand.Caller
        {
            SpiDriver _driver;
            GetParamsRequest _request;
            public TestConnectionCaller(SpiDriver driver) : base(null)
            {
                _driver = driver;
            }
            public override Response Call(Command command)
            {
                // A stopped driver gives an INTERNAL_ERROR that is logged and wrapped by
                // GetTestConnectionError, like request failures below.
                if (!_driver.IsStarted())
                {
                    string log = string.Format("SpiDriver.TestConnection: driver is not started");
                    SystemLog.Error(log);
                    return _driver.NewResponse(command, _driver.GetTestConnectionError(new Error(Error.Codes.INTERNAL_ERROR, log, null)));
                }

                List<string> names = new List<string>();
                names.Add(ParamPath_DeviceName);
                names.Add(ParamPath_ProductType);
                names.Add(ParamPath_DeviceModel);
                names.Add(ParamPath_DeviceBrand);
                names.Add(ParamPath_MacAddress);
                names.Add(ParamPath_RebootSupported);
                names.Add(ParamPath_IdentifySupported);
                names.Add(ParamPath_VideoInputCount);
                names.Add(ParamPath_PtzCount);
                List<Variable> results = new List<Variable>();
                Exception catchedException;
                // includeDefinitions is false, so only values are requested. Keeping the request
                // in a field lets Abort reach it from another call.
                _request = new GetParamsRequest(_driver, "TestConnection", names, false);
                Error error = _request.GetResponse(results, out catchedException);
                _request = null;
                if (Error.IsError(error))
                {
                    return _driver.NewResponse(command, _driver.GetTestConnectionError(error));
                }

                // Check response data
                bool foundDeviceName = false;
                bool foundMacAddress = false;
                foreach (Variable result in results)
                {
                    // Both sides are lowered, so the match ignores case; a returned path
                    // "Device.Name" would match a constant "device.name".
                    string path = result.GetPath().ToLower();
                    if (path == ParamPath_DeviceName.ToLower())
                    {
                        foundDeviceName = true;
                    } else if (path == ParamPath_MacAddress.ToLower())
                    {
                        foundMacAddress = true;
                    }
                }
                // A reply that parsed without error but lacks either key counts as
                // UNEXPECTED_RESPONSE, not success.
                if (!foundDeviceName || !foundMacAddress)
                {
                    return _driver.NewResponse(command, new Error(Error.Codes.UNEXPECTED_RESPONSE, null, null));
                }
                return _driver.NewOkResponse(command);
            }

            public override void Abort()
            {
                // Unlike the nested Abort methods, this has no try/catch; _request is null before
                // and after the call, so it is checked first.
                GetParamsRequest request = _request;
                if (request != null)
                {
                    request.Abort();
                }
            }
        }
        /// <summary>
        /// Wraps a single GET on the driver's HTTP client and turns the body into lines. Failures
        /// come back through the out exception rather than being thrown. The returned list is
        /// non-null exactly when catchedException is null.
        /// </summary>
        private class HttpGetRequest
        {
            SpiDriver _driver;
            string _function;
            Obnenex.Http.Request _request;

            public HttpGetRequest(SpiDriver driver, string function, Obnenex.Http.Client client, string uri, int timeout=Int32.MinValue)
            {
                _driver = driver;
                _function = function;
                // The request is created in the constructor, so Abort has a target before
                // GetResponse runs. The timeout default of Int32.MinValue is passed to NewRequest
                // unchanged.
                _request = client.NewRequest(Obnenex.Http.Methods.GET, uri, null, timeout);
            }
            public List<string> GetResponse(out Exception catchedException)
            {
                List<string> lines = null;
                // The using block disposes the response on every return path, including the early
                // ones.
                using (Obnenex.Http.Response response = _request.GetResponse(out catchedException))
                {
                    if (catchedException != null)
                    {
                        return lines;
                    }
                    // A null response with no exception is logged with the device and function
                    // name and reported as TIMEOUT.
                    if (response == null)
                    {
                        SystemLog.Error(string.Format("SpiDriver( {0} ).{1}: No response", _driver.Device, _function));
                        catchedException = new Error.Exception(new Error(Error.Codes.TIMEOUT, null, null));
                        return lines;
                    }

                    lines = response.AsStringList();
                    // A body that cannot be split into lines gives INVALID_RESPONSE, and lines
                    // stays null for the caller.
                    if (lines == null)
                    {
                        SystemLog.Error(string.Format("SpiDriver( {0} ).{1}: Invalid response", _driver.Device, _function));
                        catchedException = new Error.Exception(new Error(Error.Codes.INVALID_RESPONSE, null, null));
                    }
                }

                return lines;
            }
            public void Abort()
            {
                try
                {
                    _request.Abort();
                }
                catch
                {
                }
            }
        }
    }
}
