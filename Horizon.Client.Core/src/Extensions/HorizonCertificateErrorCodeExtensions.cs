/*
 * Maps each certificate error code to a message from the localized resources, inserting the
 * application name into three of them.
 */
using Horizon.Client.Assets;
using Horizon.Client.SDK;

namespace Horizon.Client.Extensions;

public static class HorizonCertificateErrorCodeExtensions
{
    /// <summary>
    /// Unlisted codes give an empty string, and callers should check for it.
    /// </summary>
    public static string GetDescription(this HorizonCertificateErrorCode @this)
    {
        switch (@this)
        {
            case HorizonCertificateErrorCode.ServerCertError:
                return Resources.ServerCertErrorMessage_Text;
            case HorizonCertificateErrorCode.WarnButProceed:
                // The resource text gets the application name as its only argument, so any
                // placeholder above {0} makes string.Format throw a FormatException.
                return string.Format(Resources.CertWarnButProceed_Text, Resources.ApplicationName);
            case HorizonCertificateErrorCode.ServerCertMismatch:
                return string.Format(Resources.ServerCertMismatch_Text, Resources.ApplicationName);
            case HorizonCertificateErrorCode.TunnelCertMismatch:
                // The two tunnel messages below are returned as stored, without the application
                // name.
                return Resources.TunnelCertMismatch_Text;
            case HorizonCertificateErrorCode.TunnelThumbPrintIsEmpty:
                return Resources.EmptyTunnelThumbPrintError_Text;
            case HorizonCertificateErrorCode.EmptyTunnelThumbPrintConfirm:
                return string.Format(Resources.EmptyTunnelThumbPrintConfirm_Text, Resources.ApplicationName);
            default:
                return "";
        }
    }
}
