/*
 * Adds a modeless show path to Prism's DialogService that returns a handle for later control of
 * the shown window. Both public overloads funnel into one routine that creates the window, wires
 * its events, loads its content and shows it non-modally. That routine then wraps the window in a
 * DialogWindowEx.
 */
using System;
using Prism.Ioc;
using Prism.Services.Dialogs;
using EvteTo.Horizon.Client.UI.Contracts;
using EvteTo.Horizon.Client.UI.Core;

namespace EvteTo.Horizon.Client.UI.Services
{
    public class DialogServiceEx : DialogService, IDialogServiceEx
    {
        public DialogServiceEx(IContainerExtension containerExtension)
            : base(containerExtension)
        {
        }

        public IDialogWindowEx ShowModaless(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            return ShowModalessInternal(name, parameters, callback, null);
        }

        public IDialogWindowEx ShowModaless(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName)
        {
            return ShowModalessInternal(name, parameters, callback, windowName);
        }

        private IDialogWindowEx ShowModalessInternal(
            string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName = null)
        {
            // A null parameters argument becomes an empty DialogParameters, so content setup
            // always receives an instance.
            if (parameters == null)
            {
                parameters = new DialogParameters();
            }

            // A null windowName is passed through unchanged, and CreateDialogWindow picks the
            // window type from it.
            IDialogWindow window = CreateDialogWindow(windowName);

            // Events are wired before content is loaded and the window is shown, so the callback
            // is already attached when the dialog can first close.
            ConfigureDialogWindowEvents(window, callback);
            ConfigureDialogWindowContent(name, window, parameters);
            ShowDialogWindow(window, isModal: false);

            return new DialogWindowEx(window);
        }
    }
}
