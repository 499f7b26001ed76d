/*
 * Lists sessions for exclusive drive sharing, building each session view through the factory. When
 * the selection changes, the previous session view is deactivated before the new one is activated.
 */
using Horizon.Client.Assets;
using Horizon.Client.Contracts;

using Prism.DryIoc;

namespace Horizon.Client.ViewModels.Settings;

public class StorageDriveRedirectionSettingViewModel : SessionsViewModel
{
    public string Title { get; } = Resources.StorageDriveSetting_ExclusiveSharing;

    public StorageDriveRedirectionSettingViewModel(ISessionViewFactory sessionViewFactory) : base(sessionViewFactory)
    {
    }

    protected override ISessionView CreateSessionView(ISession session, int sessionSeqNo)
    {
        return sessionViewFactory.CreateSessionView(session, sessionSeqNo);
    }

    /// <summary>
    /// Either value can be null, for example on the first selection, when there is no old view to
    /// deactivate.
    /// </summary>
    protected override void OnSelectedSessionChanged(ISessionView oldValue, ISessionView newValue)
    {
        if (oldValue != null)
        {
            oldValue.OnDeactivated();
        }
        if (newValue != null)
        {
            newValue.OnActivated();
        }
    }
}
