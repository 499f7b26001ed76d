/*
 * Builds a new window for each dialog and returns a task that completes when that window closes.
 * The task carries the button or close request that ended the dialog. Both public entry points
 * first turn their content into a body control. Show then docks a button row under that body and
 * routes every way of closing through one local function. A view model that implements
 * IDialogAware gets OnDialogOpened after its window is shown, can veto any close, and gets
 * OnDialogClosed with the result.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Horizon.Client.UI;
using IDialogParameters = Prism.Services.Dialogs.IDialogParameters;

namespace Horizon.Client.Services;

/// <summary>
/// Shows each dialog in its own window: a registered view (a window itself, or put in one) with
/// its view model, a view model in its registered view, or a title and text, above a row of the
/// buttons asked for.
/// </summary>
public class DialogService(IContainerExtension container) : IDialogService
{
    public Task<DialogResult> ShowContentAsync(string? title, string content, IDialogParameters? parameters,
        string? primaryButtonContent, string? secondaryButtonContent, string? closeButtonContent, DialogButton defaultButton,
        IWindow? owner, Action<DialogResult>? onClose = null, string? closeButtonTooltipText = null, IDialogCloseToken? closeToken = null)
    {
        // Content names a view registered in the container under the object type.
        var view = container.Resolve(typeof(object), content);
        // A view that is itself a Window is shown as it is; any other view goes into an auto-sized
        // window that cannot be resized.
        var window = view as Window ?? new Window { SizeToContent = SizeToContent.WidthAndHeight, CanResize = false };
        // The view's own type is tried first. For a non-Window view the new window has no content
        // yet, so the inner lookup only helps Window views. The view model is resolved fresh from
        // the container.
        var viewModel = ViewModelOf(view) ?? (window.Content is { } inner ? ViewModelOf(inner) : null);
        if (viewModel is not null)
        {
            window.DataContext = viewModel;
        }

        if (title is not null)
        {
            window.Title = title;
        }

        // A Window view already holds its content, so Show gives it no body and no button row.
        var body = view is Window ? null : (Control)view;
        return Show(window, body, primaryButtonContent, secondaryButtonContent, closeButtonContent, defaultButton, owner,
            viewModel as IDialogAware, parameters ?? new DialogParameters(), onClose, closeToken);
    }

    public Task<DialogResult> ShowContentAsync(object? title, object? content, string? primaryButtonText, string? secondaryButtonText,
        string? closeButtonText, DialogButton defaultButton, IWindow? owner, object? primaryCommandParameter = null,
        string[]? additionalClassNames = null, IDialogCloseToken? dialogCloseToken = null, bool highlightUnsupportedByGPOSettings = false,
        Action<Action<bool>>? configure = null, string? metadataText = null)
    {
        var window = new Window { SizeToContent = SizeToContent.WidthAndHeight, CanResize = false, Title = title as string };
        // Content that is not a control is shown through the view registered for its type, or else
        // as wrapping text at most 480 wide. A title that is not a string leaves the window
        // untitled.
        var body = content as Control ?? ViewOf(content) ?? new TextBlock { Text = content?.ToString(), TextWrapping = Avalonia.Media.TextWrapping.Wrap, MaxWidth = 480 };
        // This path passes no IDialogAware, parameters or close callback, so no view model
        // lifecycle calls are made.
        return Show(window, body, primaryButtonText, secondaryButtonText, closeButtonText, defaultButton, owner, null, null, null, dialogCloseToken);
    }

    public Task<DialogResult> ShowAlertAsyncWithOwner(string? title, string messageView, IDialogParameters? dialogParameters,
        string? primaryActionTitle = null, string? secondaryActionTitle = null, string? okActionTitle = null,
        DialogButton closeButton = DialogButton.Close, IWindow? owner = null, Action<DialogResult>? onClose = null,
        string? closeButtonTooltipText = null, IDialogCloseToken? closeTokenHolder = null) =>
        ShowContentAsync(title, messageView, dialogParameters, primaryActionTitle, secondaryActionTitle, okActionTitle, closeButton,
            owner, onClose, closeButtonTooltipText, closeTokenHolder);

    /// <summary>
    /// The view model that the view's type maps to, built by the container; null when none does.
    /// </summary>
    private object? ViewModelOf(object view)
    {
        // For example, Horizon.Client.Views.NewServerView becomes
        // Horizon.Client.ViewModels.NewServerView; it ends in View, so Model is appended, giving
        // NewServerViewModel, which is looked up in Horizon.Client.Core.
        var name = view.GetType().FullName!.Replace(".Views.", ".ViewModels.");
        var type = Type.GetType($"{name}{(name.EndsWith("View") ? "Model" : "ViewModel")}, Horizon.Client.Core");
        return type is null ? null : container.Resolve(type);
    }

    /// <summary>
    /// The view registered under the name the view model's type maps to, showing it; null when none is.
    /// </summary>
    private Control? ViewOf(object? viewModel)
    {
        // For example, a LaunchingViewModel looks up the view registered as LaunchingView. An
        // unregistered name returns null, and the caller then falls back to plain text.
        var name = viewModel?.GetType().Name.Replace("ViewModel", "View");
        if (name is null || !container.IsRegistered(typeof(object), name))
        {
            return null;
        }

        var view = (Control)container.Resolve(typeof(object), name);
        view.DataContext = viewModel;
        return view;
    }

    private static Task<DialogResult> Show(Window window, Control? body, string? primary, string? secondary, string? close,
        DialogButton defaultButton, IWindow? owner, IDialogAware? aware, IDialogParameters? parameters,
        Action<DialogResult>? onClose, IDialogCloseToken? closeToken)
    {
        // Stays None unless a button or a close request sets it, so closing from the title bar
        // reports None.
        var result = DialogResult.None;
        var done = new TaskCompletionSource<DialogResult>();
        // Every close path records its result here before closing, so the Closed handler reports
        // the right value.
        void CloseWith(DialogResult value)
        {
            result = value;
            window.Close();
        }

        if (body is not null)
        {
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right, Margin = new(0, 16, 0, 0) };
            // The order gives primary, secondary, close from left to right. The secondary entry
            // pairs with DialogButton.None, so it can never be the default button, and the close
            // button reports None.
            foreach (var (text, value, button) in new[] { (primary, DialogResult.Primary, DialogButton.Primary), (secondary, DialogResult.Secondary, DialogButton.None), (close, DialogResult.None, DialogButton.Close) })
            {
                if (text is not null)
                {
                    var control = new Button { Content = text, IsDefault = button != DialogButton.None && button == defaultButton };
                    control.Click += (_, _) => CloseWith(value);
                    buttons.Children.Add(control);
                }
            }

            var panel = new DockPanel { Margin = new(24) };
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(body);
            window.Content = panel;
        }

        if (aware is not null)
        {
            // The view model can close the dialog with a result. The Closing handler lets it
            // cancel any close, including one started by a button.
            aware.RequestClose += CloseWith;
            window.Closing += (_, e) => e.Cancel = !aware.CanCloseDialog();
        }

        if (closeToken is not null)
        {
            closeToken.RequestClose += CloseWith;
        }

        // The handler unsubscribes the view model before telling it the result, then runs the
        // callback and completes the task.
        window.Closed += (_, _) =>
        {
            if (aware is not null)
            {
                aware.RequestClose -= CloseWith;
                aware.OnDialogClosed(result);
            }

            onClose?.Invoke(result);
            done.TrySetResult(result);
        };

        // The dialog is owned and centred on the owner only when the owner is a visible Avalonia
        // window; otherwise it is centred on the screen with no owner.
        if (owner is AvaloniaWindow { Window.IsVisible: true } parent)
        {
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.Show(parent.Window);
        }
        else
        {
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Show();
        }

        window.Activate();
        // Called after the window is shown. parameters is non-null whenever aware is, because only
        // the first overload supplies aware, and it defaults parameters.
        aware?.OnDialogOpened(parameters!);
        return done.Task;
    }
}
