/*
 * Backs a dialog that asks the user to allow a screen capture. The allow and cancel commands
 * record the choice in UserAccepted and close the prompt window resolved from the container. The
 * suppress flag is not stored here; it is read and written straight through the injected
 * preference object.
 */
using Prism.Commands;
using Prism.Mvvm;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Controls.Mvvm;
using EvteTo.Horizon.Client.Remote.Services;

namespace EvteTo.Horizon.Client.Remote.ViewModels;

public class ScreenCapturePromptDialogViewModel : BindableBase, IServiceClient
{
    private readonly IScreenCaptureService screenCapture;
    private readonly IPreference preference;

    public bool UserAccepted { get; private set; }

    public IServiceContainer Container { get; private init; }

    /// <summary>
    /// Resolved from the container again on every read, and the null-conditional close calls below
    /// tolerate a null result.
    /// </summary>
    public IWindowService PromptWindow => Container.Resolve<IWindowService>();
    
    public bool ScreenCapturePromptSuppressed
    {
        get { return preference.ScreenCapturePromptSuppressed; }

        set
        {
            preference.ScreenCapturePromptSuppressed = value;
            RaisePropertyChanged(nameof(ScreenCapturePromptSuppressed));
        }
    }

    private DelegateCommand allowScreenCaptureCommand;

    /// <summary>
    /// Commands are created lazily on first access and then cached, so every binding gets the same
    /// instance.
    /// </summary>
    public DelegateCommand AllowScreenCaptureCommand => allowScreenCaptureCommand ??= new DelegateCommand(() =>
    {
        Accept();
    });

    private DelegateCommand cancelScreenCaptureCommand;

    public DelegateCommand CancelScreenCaptureCommand => cancelScreenCaptureCommand ??= new DelegateCommand(() =>
    {
        Reject();
    });

    /// <summary>
    /// Sends the screen capture and closes the prompt window.
    /// </summary>
    private void SendScreenCapture()
    {
        screenCapture.SendScreenCapture();
        PromptWindow?.Close();
    }

    public void Accept()
    {
        UserAccepted = true;
        CloseWindow();
    }

    public void Reject()
    {
        UserAccepted = false;
        // Rejecting also clears the suppress preference through the property, so bindings are
        // notified; Accept leaves that setting as it was.
        ScreenCapturePromptSuppressed = false;
        CloseWindow();        
    }

    private void CloseWindow()
    {
        PromptWindow?.Close();
    }

    public ScreenCapturePromptDialogViewModel(
        IServiceContainer container,
        IPreference preference,
        IScreenCaptureService screenCapture
    )
    {
        Container = container;
        this.preference = preference;
        this.screenCapture = screenCapture;
    }
}
