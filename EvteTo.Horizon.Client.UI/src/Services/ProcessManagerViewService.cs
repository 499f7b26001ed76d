/*
 * Keeps at most one modeless process manager dialog open and holds a single replaceable callback
 * for action warnings. ShowDialog reuses the live dialog, or opens a new one and subscribes to its
 * Closed event, whose handler drops the reference so the next call opens a fresh window. Warning
 * handling is delegated to whichever handler was registered last.
 */
using System;
using System.Collections.Generic;
using Prism.Common;
using Prism.Services.Dialogs;
using EvteTo.Horizon.Client.Contracts; // ErrorTypes
using EvteTo.Horizon.Client.UI.Contracts;

namespace EvteTo.Horizon.Client.UI.Services
{
    public class ProcessManagerViewService : IProcessManagerViewService
    {
        private readonly IDialogServiceEx dialogService;
        private Func<IServer?, ErrorTypes, string, bool> actionWarningHandler;

        private IDialogWindowEx currentDialog;

        public ProcessManagerViewService(IDialogServiceEx dialogService)
        {
            this.dialogService = dialogService;
        }

        private IEnumerable<KeyValuePair<string, object>> CreateParameters(IServer server)
        {
            return new Dictionary<string, object>
                   {
                      { "server", server }
                   };
        }

        public IDialogWindowEx ShowDialog(IServer server)
        {
            // While the previous dialog is still a window it is brought forward and returned as
            // is; the new server argument is not applied to it.
            if (this.currentDialog?.IsWindow == true)
            {
                var dialog = this.currentDialog;
                dialog.Activate();
                return dialog;
            }

            var parameters = new DialogParameters();
            parameters.FromParameters(this.CreateParameters(server));

            this.currentDialog = this.dialogService.ShowModaless("ProcessManagerView", parameters, null, "ProcessManagerDialog");
            this.currentDialog.Closed += OnDialogClosed;
            return this.currentDialog;
        }

        public void Close()
        {
            if (this.currentDialog?.IsWindow == true)
            {
                this.currentDialog.Close();
            }
        }


        private void OnDialogClosed(object sender, EventArgs e)
        {
            if (this.currentDialog != null)
            {
                // Unsubscribing before clearing the field detaches this service from the closed
                // window's event.
                this.currentDialog.Closed -= OnDialogClosed;
                this.currentDialog = null;
            }
        }

        public void RegisterActionWarningHandler(Func<IServer?, ErrorTypes, string, bool> handler)
        {
            this.actionWarningHandler = handler;
        }

        public void UnregisterActionWarningHandler(Func<IServer?, ErrorTypes, string, bool> handler)
        {
            // Only the currently registered delegate is cleared, so unregistering an older handler
            // does not remove a newer one.
            if (this.actionWarningHandler == handler)
            {
                this.actionWarningHandler = null;
            }
        }

        public bool TryHandleActionWarning(IServer? server, ErrorTypes kind, string message)
        {
            // Returns false when no handler is registered.
            return this.actionWarningHandler?.Invoke(server, kind, message) ?? false;
        }
    }
}
