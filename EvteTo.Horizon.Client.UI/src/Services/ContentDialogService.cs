/*
 * Shows ModernWpf content dialogs and tracks at most one dialog per category key, so showing a new
 * dialog in a category hides the one already there. ShowAsync picks the owner window: the given
 * owner if it is visible, otherwise a host window from CreateOwnerWindow. It then registers the
 * dialog through AddDialog and hooks Closed so that RemoveDialog drops the entry when the dialog
 * closes. Hide closes the tracked dialog of a category and runs a callback once it has closed.
 * CreateReadableContentDialog builds dialogs whose title and content templates change when the
 * text is non-empty.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using ModernWpf.Controls;
using System.Windows;
using System.Windows.Controls;
using EvteTo.Horizon.Client.Contracts;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvteTo.Horizon.Client.Controls;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.Infra;
using static EvteTo.Horizon.Client.Controls.Extensions.WindowExtensions;
using System;

namespace EvteTo.Horizon.Client.UI.Services
{
    public class ContentDialogService : IContentDialogService
    {
        private readonly ILogger logger;
        private readonly IApplicationResources applicationResources;
        private readonly IMonitorService monitorService;

        /// <summary>
        /// Maps each category to the dialog currently shown for it. Dialogs shown with a null
        /// category are never stored, so Hide cannot reach them.
        /// </summary>
        private Dictionary<object, ContentDialog> dialogs = new();

        public ContentDialogService(IApplication app,
            IApplicationResources applicationResources,
            IMonitorService monitorService)
        {
            this.logger = app.GetLogger<ContentDialogService>();
            this.applicationResources = applicationResources;
            this.monitorService = monitorService;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "VSTHRD003:Avoid awaiting foreign Tasks", Justification = "<Pending>")]
        public Task<ContentDialogResult> ShowAsync(ContentDialog dialog, Window owner, object category, bool alwaysPopup = false, bool showInTaskbar = true)
        {
            Window ownerWindow = owner;
            // A host window is created when alwaysPopup is set, or when owner is null or not
            // visible. With alwaysPopup the given owner becomes the host's owner; otherwise the
            // host gets no owner.
            if (alwaysPopup || owner?.IsVisible != true)
            {
                ownerWindow = CreateOwnerWindow(dialog, alwaysPopup ? owner : null, showInTaskbar);
            }
            else if (owner != null && owner.Visibility == Visibility.Visible)
            {
                if (owner.WindowState == WindowState.Minimized)
                {
                    owner.RestoreWindow();
                }
                owner.Activate();
            }

            // The handler is declared before it is assigned so the lambda can refer to itself and
            // unsubscribe, which makes it run for a single close of this dialog.
            ModernWpf.TypedEventHandler<ContentDialog, ContentDialogClosedEventArgs> onClosed = null;
            onClosed = (ContentDialog closedDialog, ContentDialogClosedEventArgs e) =>
            {
                closedDialog.Closed -= onClosed;
                RemoveDialog(closedDialog, category);
            };
            dialog.Closed += onClosed;

            // Registering happens before the dialog is shown, so any earlier dialog of the same
            // category is hidden first.
            AddDialog(dialog, category);
            dialog.Owner = ownerWindow;
            return dialog.ShowAsync(ContentDialogPlacement.InPlace);
        }

        public void AddDialog(ContentDialog dialog, object category)
        {
            logger.For().Debug("[{category}] Show new content dialog ({dialog}): {Title}.", category?.GetHashCode(), dialog.GetHashCode(), dialog.Title);

            ContentDialog original;
            if (category == null)
            {
                return;
            }

            // Example: A is shown for category X, then B is shown for X. The map now holds X to B
            // and A is hidden. When A's Closed handler later calls RemoveDialog, it finds B
            // instead of A and leaves X alone.
            dialogs.TryGetValue(category, out original);
            dialogs[category] = dialog;

            original?.Hide();
        }

        private void RemoveDialog(ContentDialog dialog, object category)
        {
            if (dialog == null)
            {
                return;
            }

            logger.For().Debug("[{category}] Content dialog ({dialog}) {Title} closed.", category?.GetHashCode(), dialog.GetHashCode(), dialog.Title);

            ContentDialog original;
            if (category == null)
            {
                return;
            }

            // The entry is removed only while it still points at this dialog, so a replacement
            // registered in the meantime stays tracked.
            if (dialogs.TryGetValue(category, out original) && original == dialog)
            {
                dialogs.Remove(category);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "VSTHRD003:Avoid awaiting foreign Tasks", Justification = "<Pending>")]
        public void Hide(object category, Action closed = null)
        {
            ContentDialog dialog;
            if (category != null && this.dialogs.TryGetValue(category, out dialog) && dialog != null)
            {
                logger.For().Debug("[{category}] Hide content dialog ({dialog}) {Title}.", category?.GetHashCode(), dialog.GetHashCode(), dialog.Title);

                // The callback is attached to Closed, so it runs after the dialog has actually
                // closed rather than when Hide returns.
                if (closed != null)
                {
                    dialog.Closed += (ContentDialog s, ContentDialogClosedEventArgs e) =>
                    {
                        logger.For().Debug("[{category}] Content dialog ({dialog}) closed.", category?.GetHashCode(), dialog.GetHashCode());
                        closed?.Invoke();
                    };
                }

                dialog.Hide();
            }
            else
            {
                // When no dialog is tracked for the category, the callback runs at once, so
                // callers get it in either case.
                closed?.Invoke();
            }
        }

        public ContentDialog CreateReadableContentDialog(object title, object content)
        {
            ContentDialog dialog = new()
            {
                Title = title,
                Content = content,
            };

            // The title may be a plain string or a LocalizedString. Either one with non-empty text
            // selects the automation title template. Any other object keeps the default template.
            string titleStr = title as string;
            if (string.IsNullOrEmpty(titleStr))
            {
                titleStr = (title as LocalizedString)?.Value;
            }
            if (!string.IsNullOrEmpty(titleStr))
            {
                dialog.TitleTemplate = applicationResources.Lookup<DataTemplate>("AutomationContentDialogTitleTemplate");
            }

            string contentStr = content as string;
            if (string.IsNullOrEmpty(contentStr))
            {
                contentStr = (content as LocalizedString)?.Value;
            }
            if (!string.IsNullOrEmpty(contentStr))
            {
                dialog.ContentTemplate = this.applicationResources.Lookup<DataTemplate>("AutomationContentDialogContentTemplate");
            }

            return dialog;
        }

        /// <summary>
        /// If you have to create a windowless ContentDialog you have to show it via
        /// a fake window. ContentDialog's template contain mouse handling like dragging
        /// which doesn't work correctly without a window. So we have to create a new window
        /// to host the ContentDialog.
        /// In order to show it on the containing monitor we center it on the owner's monitor,
        /// or by default on the screen.
        /// </summary>
        private Window CreateOwnerWindow(ContentDialog dialog, Window owner, bool showInTaskbar)
        {
            AlternateOwnerWindow window = new AlternateOwnerWindow(dialog)
            {
                ShowActivated = true,
                ShowInTaskbar = showInTaskbar,
                MaxWidth = applicationResources.Lookup<double>("ContentDialogMaxWidth") + 8,
                MaxHeight = applicationResources.Lookup<double>("ContentDialogMaxHeight") + 8,
            };

            // The owner is attached only once it is loaded.
            if (owner?.IsLoaded == true) {
                window.Owner = owner;
            }

            // A host with no real owner window is centered on the screen by WPF. Otherwise it is
            // centered after Show on the bounds of the monitor that holds the owner.
            bool isWindow = owner?.IsWindow() ?? false;
            if (!isWindow)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            window.Show();

            if (isWindow)
            {
                window.Center(monitorService.GetMonitor(owner.Handle()).Bounds);
            }

            return window;
        }
    }
}
