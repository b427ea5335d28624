/*
 * Parses the ResponseStatus XML that the device sends back and turns it into readable text and
 * Obnenex errors. Decode fills the public fields from the reply, and StatusCodeString and
 * SubStatusCodeString render the numeric codes. The static checks take an Isapi response, look for
 * a StatusResponse in it and inspect its status code. CheckResponseStatus returns null for success
 * and an error otherwise, while IsRebootRequired reports only the reboot-required code.
 */
namespace Isapi {
    public class ResponseStatus {

public const int StatusCode_OK                      = 1;
public const int StatusCode_DeviceBusy              = 2;
public const int StatusCode_DeviceError             = 3;
public const int StatusCode_InvalidOperation        = 4;
public const int StatusCode_InvalidXmlFormat        = 5;
public const int StatusCode_InvalidXmlContent       = 6;
public const int StatusCode_RebootRequired          = 7;
public const string UnknownStatusCodeString	        = "?";
      
/// <summary>
/// Several sub-status names share one value, e.g. NoMemory, DeviceBusy and Upgrading are all 2, so
/// the number alone cannot tell them apart.
/// </summary>
public const int SubStatusCode_OK                   = 1;
public const int SubStatusCode_NoMemory             = 2;
public const int SubStatusCode_ServiceUnavailable   = 2;
public const int SubStatusCode_Upgrading            = 2;
public const int SubStatusCode_DeviceBusy           = 2;
public const int SubStatusCode_ReconnectIpc         = 2;
public const int SubStatusCode_DeviceError          = 3;
public const int SubStatusCode_BadFlash             = 3;
public const int SubStatusCode_28181Uninitialized   = 3;
public const int SubStatusCode_ResourceNotSupported = 4;
public const int SubStatusCode_LowPrivilege         = 4;
public const int SubStatusCode_BadAuthorization     = 4;
public const int SubStatusCode_MethodNotAllowed     = 4;
public const int SubStatusCode_NotSetHdiskRedund    = 4;
public const int SubStatusCode_InvalidOperation     = 4;
public const int SubStatusCode_BadXmlFormat         = 5;
public const int SubStatusCode_BadParameters        = 6;
public const int SubStatusCode_BadHostAddress       = 6;
public const int SubStatusCode_BadXmlContent        = 6;
public const int SubStatusCode_BadIPv4Address       = 6;
public const int SubStatusCode_BadIPv6Address       = 6;
public const int SubStatusCode_ConflictIPv4Address  = 6;
public const int SubStatusCode_ConflictIPv6Address  = 6;
public const int SubStatusCode_BadDomainName        = 6;
public const int SubStatusCode_ConnectServerFail    = 6;
public const int SubStatusCode_ConflictDomainName   = 6;
public const int SubStatusCode_BadPort              = 6;
public const int SubStatusCode_PortError            = 6;
public const int SubStatusCode_ImportErrorData      = 6;
public const int SubStatusCode_BadNetMask           = 6;
public const int SubStatusCode_BadVersion           = 6;
public const int SubStatusCode_BadDevType           = 6;
public const int SubStatusCode_BadLanguage          = 6;
public const int SubStatusCode_RebootRequired       = 7;
public const string UnknownSubStatusCodeString      = "?";

public static string StatusCodeString(int statusCode) {
    string statusString;

    // Example: 3 gives 3_DeviceError, and an unlisted code such as 42 gives 42_?.
    switch (statusCode) {
        case StatusCode_OK              : statusString = "OK";                  break;
        case StatusCode_DeviceBusy      : statusString = "DeviceBusy";          break;
        case StatusCode_DeviceError     : statusString = "DeviceError";         break;
        case StatusCode_InvalidOperation: statusString = "InvalidOperation";    break;
        case StatusCode_InvalidXmlFormat: statusString = "InvalidXmlFormat";    break;
        case StatusCode_InvalidXmlContent:statusString = "InvalidXmlContent";   break;
        case StatusCode_RebootRequired  : statusString = "RebootRequired";      break;
        default                         : statusString = UnknownStatusCodeString; break;
        }

    return string.Format("{0}_{1}", statusCode, statusString);
    }

public static string SubStatusCodeString(string subStatusCode) {
    int subStatusCodeValue;

    // The sub-status arrives as text; anything that is not an integer is returned as it is.
    if (!int.TryParse(subStatusCode, out subStatusCodeValue)) {
        return subStatusCode;
        }
    else {
        string statusString;

        // Case labels must differ, so only one name per shared value appears: 2 always reads
        // NoMemory, 6 reads BadParameters, and 7 is unlisted and gives 7_?.
        switch (subStatusCodeValue) {
            case SubStatusCode_OK               : statusString = "OK";                      break;
            case SubStatusCode_NoMemory         : statusString = "NoMemory";                break;
            case SubStatusCode_DeviceError      : statusString = "DeviceError";             break;
            case SubStatusCode_ResourceNotSupported: statusString = "ResourceNotSupported"; break;
            case SubStatusCode_BadXmlFormat     : statusString = "BadXmlFormat";            break;
            case SubStatusCode_BadParameters    : statusString = "BadParameters";           break;
            default                             : statusString = UnknownSubStatusCodeString;break;
            }

        return string.Format("{0}_{1}", subStatusCodeValue, statusString);
        }
    }

public bool IsOK() {
    // Only code 1 counts as OK; the default 0 left by a failed parse does not.
    return statusCode == StatusCode_OK;
    }

public string GetErrorString() {
    return string.Format("StatusCode={0}, SubStatusCode={1}, StatusString={2}", StatusCodeString(statusCode), SubStatusCodeString(subStatusCode), statusString);
    }

public static string GetErrorString(ResponseStatus responseStatus) {
    return responseStatus == null? "(null)": responseStatus.GetErrorString();
    }

public bool IsEmpty() {
    // True only when none of the four parsed fields has changed from its default; the raw response
    // text is not checked.
    return  requestURL == "" && statusCode == 0 && statusString == "" && subStatusCode == "";
    }

public override string ToString() { return GetErrorString(); }

//-- Encoding/Decoding ----------------------------------------------------------------------------

public string response = "";
public string requestURL = "";
public int    statusCode = 0;
public string statusString = "";
public string subStatusCode = "";

public static ResponseStatus Decode(string response) {
    // Always returns an object, never null. On unreadable XML a warning is logged and the fields
    // keep their defaults, so statusCode stays 0 and IsOK is false.
    ResponseStatus responseStatus = new ResponseStatus();

    responseStatus.response = response;

    Obnenex.MyXml xml = new Obnenex.MyXml();

    if (xml.ReadText(response)) {
        // Each element is read on its own, so a reply missing one element still fills the others.
        xml.TryGetString("ResponseStatus/requestURL", out responseStatus.requestURL);
        xml.TryGetInt   ("ResponseStatus/statusCode", out responseStatus.statusCode);
        xml.TryGetString("ResponseStatus/statusString", out responseStatus.statusString);
        xml.TryGetString("ResponseStatus/subStatusCode", out responseStatus.subStatusCode);
        }
    else {
        Obnenex.SystemLog.Warning(string.Format("Isapi.ResponseStatus.Decode: invalid response format"));
        }

    return responseStatus;
    }

/// <summary>
/// Returns null for success. The error cases, in order: no response gives NoDeviceResponse. A
/// response that is not a StatusResponse, such as a transport failure, or one without data, gives
/// DeviceMalfunction. A status code other than 1 gives DeviceRequestFailed with text such as
/// StatusCode=4_InvalidOperation, SubStatusCode=4_ResourceNotSupported.
/// </summary>
public static Obnenex.Error CheckResponseStatus(Response response) {
    if (response == null) {
        return new Obnenex.Error(Obnenex.Error.Codes.NoDeviceResponse, string.Format("No response received"));
        }
    else {
        StatusResponse statusResponse = response as StatusResponse;

        if (statusResponse == null) {
            // The wrapped error message is included so the underlying failure stays visible.
            return new Obnenex.Error(Obnenex.Error.Codes.DeviceMalfunction, string.Format("Received invalid status response: {0}", response.Error.GetMessageEx()));
            }
        else {
            ResponseStatus responseStatus = statusResponse.Data;

            if (responseStatus == null) {
                return new Obnenex.Error(Obnenex.Error.Codes.DeviceMalfunction, string.Format("No response status received: {0}", response.Error.GetMessageEx()));
                }
            else if (responseStatus.statusCode != ResponseStatus.StatusCode_OK) {
                return new Obnenex.Error(Obnenex.Error.Codes.DeviceRequestFailed, responseStatus.GetErrorString());
                }
            else {
                return null;
                }
            }
        }
    }

/// <summary>
/// True only for a StatusResponse whose data has status code 7; every other case, null included,
/// gives false.
/// </summary>
public static bool IsRebootRequired(Response response) {
    if (response == null) {
        return false;
        }
    else {
        StatusResponse statusResponse = response as StatusResponse;

        if (statusResponse == null) {
            return false;
            }
        else {
            ResponseStatus responseStatus = statusResponse.Data;

            if (responseStatus == null) {
                return false;
                }
            else {
                return responseStatus.statusCode == ResponseStatus.StatusCode_RebootRequired;
                }
            }
        }
    }
  }
}
