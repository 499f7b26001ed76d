/*
 * Lists sessions for USB redirection settings, building each entry as a USB view through the
 * factory. Only the selected session's view is kept active, and it is deactivated when this view
 * model becomes inactive.
 */
using EvteTo.Horizon.Client.UI.Contracts;
using ISession = EvteTo.Horizon.Client.Contracts.ISession;

namespace EvteTo.Horizon.Client.UI.ViewModels.Settings;

internal class UsbRedirectionSettingViewModel : SessionsViewModel
{
    protected override ISessionView CreateSessionView(ISession session)
    {
        return sessionViewFactory.CreateSessionUsbView(session);
    }

    protected override void OnSelectedSessionChanged(ISessionView? oldValue, ISessionView? newValue)
    {
        // The old view is deactivated before the new one is activated, so the two are not active
        // at the same time.
        oldValue?.OnDeactivated();
        newValue?.OnActivated();
    }

    public UsbRedirectionSettingViewModel(ISessionViewFactory sessionViewFactory) : base(sessionViewFactory)
    {
        IsActiveChanged += (_, _) =>
                           {
                               // Only the loss of activity is handled here, so becoming active
                               // again does not reactivate the selected view.
                               if (!IsActive)
                               {
                                   SelectedSession?.OnDeactivated();
                               }
                           };
    }
}
