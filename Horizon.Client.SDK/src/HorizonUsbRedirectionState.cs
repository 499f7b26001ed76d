using System.ComponentModel.DataAnnotations;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// Usb redirection state.
    /// </summary>
    public enum HorizonUsbRedirectionState
    {
        /// <summary>
        /// The session is initializing.
        /// </summary>
        [Display(Name = "UsbSessionState.Initializing")]
        Initializing,
        /// <summary>
        /// In state_agent_connected.
        /// </summary>
        [Display(Name = "UsbSessionState.Ready")]
        Ready,
        /// <summary>
        /// USB redirection is not available.
        /// </summary>
        [Display(Name = "UsbSessionState.NotAvailable")]
        NotAvailable,
        /// <summary>
        /// USB redirection is disabled.
        /// </summary>
        [Display(Name = "UsbSessionState.Disabled")]
        Disabled
    }
}
