/*
 * Backs a consent dialog for WebRTC sharing, built around one sharing response given at
 * construction. The response picks the localized prompt text. Either command stores the user's
 * choice and the suppress setting in preferences, hands the same response to the sharing service
 * and closes the dialog window resolved from the container.
 */
using EvteTo.Horizon.Client.Models.Contracts;
using Microsoft.Extensions.Localization;
using Prism.Commands;
using Prism.Mvvm;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Controls.Mvvm;
using EvteTo.Horizon.Client.Remote.Services;

namespace EvteTo.Horizon.Client.Remote.ViewModels;

public class WebrtcSharingConsentDialogViewModel : BindableBase, IServiceClient
{
    private readonly IWebrtcSharingService webrtcSharingService;
    private WebrtcSharingResponse response;
    private readonly IStringLocalizer localizer;
    private readonly IPreference preference;

    public IServiceContainer Container { get; private init; }

    public IWindowService WebrtcSharingConsentDialog => Container.Resolve<IWindowService>();

    /// <summary>
    /// Starts true, so unless it is changed before a button is pressed, the suppress preference is
    /// saved as true.
    /// </summary>
    private bool suppressPrompt = true;

    public bool SuppressPrompt
    { 
        get => suppressPrompt; 
        set => SetProperty(ref suppressPrompt, value); 
    }
    
    /// <summary>
    /// A response with RequireReconnect set gets the resource that mentions reconnecting. No change
    /// notification is raised, since response is only assigned in the constructor.
    /// </summary>
    public string ConsentText => response.RequireReconnect ? 
        localizer.GetString("WebrtcSharingPromptWithReconnect.Text") : 
        localizer.GetString("WebrtcSharingPrompt.Text");

    private DelegateCommand allowWebrtcSharingCommand;

    public DelegateCommand AllowWebrtcSharingCommand => allowWebrtcSharingCommand ??= new DelegateCommand(() =>
    {
        ConfirmWebrtcSharing(true);
    });

    private DelegateCommand denyWebrtcSharingCommand;

    public DelegateCommand DenyWebrtcSharingCommand => denyWebrtcSharingCommand ??= new DelegateCommand(() =>
    {
        ConfirmWebrtcSharing(false);
    });

    private void ConfirmWebrtcSharing(bool allowed)
    {
        // Preferences are written before the response is passed on. Allow and deny both call
        // PermitWebrtcSharing with the same response, so the choice is carried only by the
        // WebrtcSharingAllowed preference.
        preference.WebrctSuppressSharingPrompt = SuppressPrompt;
        preference.WebrtcSharingAllowed = allowed;
        webrtcSharingService.PermitWebrtcSharing(response);
        WebrtcSharingConsentDialog?.Close();       
    }

    public WebrtcSharingConsentDialogViewModel(IServiceContainer container, IPreference preference, IStringLocalizer localizer, IWebrtcSharingService webrtcSharingService, WebrtcSharingResponse response)
    {
        Container = container;
        this.preference = preference;
        this.localizer = localizer;
        this.webrtcSharingService = webrtcSharingService;
        this.response = response;
    }
}
