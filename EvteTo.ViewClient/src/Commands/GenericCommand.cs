/*
 * Implements the installer window's button commands as ICommand objects whose CanExecute returns
 * true in every case. Each Execute works through the shared static ViewClientBA state: it changes
 * view model state, shuts down the dispatcher, or sets the Model's ClientTypeOnlyRepair flag and
 * engine variables and then asks the Model to plan an action. The modify-client-type command
 * prepares a later install: it sets the flag and enables the client type controls, and the install
 * command takes either signal as a request to plan a Modify with a REINSTALL feature list instead
 * of a fresh Install.
 */
using System;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using EvteTo.ViewClient.ViewModels;
using Microsoft.Tools.WindowsInstallerXml;
using Microsoft.Deployment.WindowsInstaller;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Documents;

using File = System.IO.File;
using Path = System.IO.Path;
using LaunchAction = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction;

namespace EvteTo.ViewClient.Commands
{
    class ExecuteCancelCommand : ICommand
    {
        #region ICommand Members

        #pragma warning disable 67
        public event EventHandler CanExecuteChanged;
        #pragma warning restore 67

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // The button means cancel only while an apply is running: the state becomes Cancelled
            // and the dispatcher keeps running. In any other state the same button closes the
            // application.
            if (ViewClientBA.InstallViewModel.State == InstallViewModel.InstallState.Applying)
            {
                ViewClientBA.LogMessage("Cancelling...",ViewClientBA.GetMethodName());
                ViewClientBA.InstallViewModel.State = InstallViewModel.InstallState.Cancelled;
            }
            else
            {
                // RestartRequired is cleared first, so closing from a non-applying state leaves no
                // pending restart flag on the view model.
                ViewClientBA.InstallViewModel.RestartRequired = false;
                ViewClientBA.BootstrapperDispatcher.InvokeShutdown();
            }
        }
        #endregion
    }

    class ExecuteModifyClientTypeCommand : ICommand
    {
        #region ICommand Members

        #pragma warning disable 67
        public event EventHandler CanExecuteChanged;
        #pragma warning restore 67

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // This flag makes the next ExecuteInstallCommand plan a Modify with the installed
            // feature list instead of an Install.
            ViewClientBA.Model.ClientTypeOnlyRepair = true;
            // Pre-select the opposite of the currently configured client type so the user
            // can see that the modify option lets them switch between Classic and Next.
            bool currentIsNext = string.Equals(ViewClientBA.Model.ClientType, "Next",
                StringComparison.OrdinalIgnoreCase);
            ViewClientBA.LogMessage(string.Format("ModifyClientType: CLIENT_TYPE=\"{0}\", pre-selecting {1}",
                ViewClientBA.Model.ClientType, currentIsNext ? "Classic" : "Next"),
                "ExecuteModifyClientTypeCommand");
            // Example: ClientType "next" in any casing makes currentIsNext true, so Classic is
            // selected and Next cleared. "Classic" or any other value selects Next, and exactly
            // one of the two flags ends up true.
            ViewClientBA.InstallViewModel.ClientTypeNextSelected = !currentIsNext;
            ViewClientBA.InstallViewModel.ClientTypeClassicSelected = currentIsNext;
            ViewClientBA.InstallViewModel.InstallButtonText = Properties.Resources.ModifyClientType_Button;
            // Enabling the controls is itself a signal, because ExecuteInstallCommand treats
            // ClientTypeEnabled as a modify request.
            ViewClientBA.InstallViewModel.ClientTypeEnabled = true;
        }
        #endregion
    }

    class ExecuteInstallCommand : ICommand
    {
        /// <summary>
        /// Used to look up installed related products. The two names below then keep only the
        /// matching products whose features feed REINSTALL.
        /// </summary>
        private const string ClientUpgradeCode = "{5BCBA8F7-2FC0-417E-9574-2C2AC26AB7CE}";
        private const string EvteToClientProductName = "EvteTo Horizon Client";
        private const string RenvivanClientProductName = "Renvivan Horizon Client";

        #region ICommand Members

        #pragma warning disable 67
        public event EventHandler CanExecuteChanged;
        #pragma warning restore 67

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Either signal is enough: the model flag set by the modify command, or the client
            // type controls being enabled.
            bool isClientTypeOnlyRepair = ViewClientBA.Model.ClientTypeOnlyRepair || ViewClientBA.InstallViewModel.ClientTypeEnabled;

            if (isClientTypeOnlyRepair)
            {
                // Writing the combined value back keeps the model flag true when only
                // ClientTypeEnabled triggered this branch.
                ViewClientBA.Model.ClientTypeOnlyRepair = isClientTypeOnlyRepair;
                // REINSTALL is set before PlanAction so the plan sees the feature list.
                // REINSTALLMODE is left as it stands in this branch.
                ViewClientBA.Model.Bootstrapper.Engine.StringVariables["REINSTALL"] = GetInstalledFeatureListForReinstall();
                ViewClientBA.Model.PlanAction(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Modify);
            }
            else
            {
                ViewClientBA.Model.ClientTypeOnlyRepair = false;
                // Clear any leftover REINSTALL state so future installs are unaffected
                ViewClientBA.Model.Bootstrapper.Engine.StringVariables["REINSTALL"] = "";
                ViewClientBA.Model.Bootstrapper.Engine.StringVariables["REINSTALLMODE"] = "";
                ViewClientBA.Model.PlanAction(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Install);
            }
        }

        /// <summary>
        /// Builds the REINSTALL value from the first related product whose name matches either
        /// constant: the distinct names of its features in any state other than Absent, joined by
        /// commas. Example: features A Local, B Absent and C Source give "A,C". If that product has
        /// no such features, or no related product matches, the result is "ALL", which Windows
        /// Installer reads as every feature. Later matching products are not examined.
        /// </summary>
        private static string GetInstalledFeatureListForReinstall()
        {
            foreach (ProductInstallation productInstallation in ProductInstallation.GetRelatedProducts(ClientUpgradeCode))
            {
                if (productInstallation.ProductName != EvteToClientProductName && productInstallation.ProductName != RenvivanClientProductName)
                    continue;

                List<string> featureNames = new List<string>();

                foreach (FeatureInstallation featureInstallation in productInstallation.Features)
                {
                    if (featureInstallation.State == InstallState.Absent)
                        continue;

                    featureNames.Add(featureInstallation.FeatureName);
                }

                if (featureNames.Count == 0)
                {
                    return "ALL";
                }

                string installedFeatureList = string.Join(",", featureNames.Distinct());
                return installedFeatureList;
            }

            return "ALL";
        }
        #endregion
    }

    class ExecuteLaunchCommand : ICommand
    {
        #region ICommand Members

        #pragma warning disable 67
        public event EventHandler CanExecuteChanged;
        #pragma warning restore 67

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            try
            {
                Process proc = new Process();
                // Example: "C:\App" and "app.exe" give "C:\App\app.exe". Any exception from
                // building or starting the process is caught and reported in a message box.
                proc.StartInfo.FileName = ViewClientBA.Model.InstallDirectory + "\\" + ViewClientBA.Model.ProgramName;
                proc.Start();
            }
            catch
            {
                System.Windows.MessageBox.Show(Properties.Resources.LaunchError);
            }

            // Runs whether or not the launch succeeded, so the installer closes once any error
            // message is dismissed.
            ViewClientBA.BootstrapperDispatcher.InvokeShutdown();
        }
        #endregion
    }

    class ExecuteRepairCommand : ICommand
    {
        #region ICommand Members

        #pragma warning disable 67
        public event EventHandler CanExecuteChanged;
        #pragma warning restore 67

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            ViewClientBA.Model.ClientTypeOnlyRepair = false;
            // Clear REINSTALL so the standard repair path is used.
            ViewClientBA.Model.Bootstrapper.Engine.StringVariables["REINSTALL"] = "";
            ViewClientBA.Model.Bootstrapper.Engine.StringVariables["REINSTALLMODE"] = "";
            // Clearing happens before PlanAction, so the reset values are already in place when
            // the engine is asked to plan.
            ViewClientBA.Model.PlanAction(LaunchAction.Repair);
        }
        #endregion
    }

    public class ExecuteUninstallCommand : ICommand
    {
        #region ICommand Members

        #pragma warning disable 67
        public event EventHandler CanExecuteChanged;
        #pragma warning restore 67

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Always fully uninstall, regardless of any ClientType-only repair flag
            ViewClientBA.Model.ClientTypeOnlyRepair = false;
            ViewClientBA.Model.Bootstrapper.Engine.StringVariables["REINSTALL"] = "";
            ViewClientBA.Model.Bootstrapper.Engine.StringVariables["REINSTALLMODE"] = "";
            ViewClientBA.Model.PlanAction(LaunchAction.Uninstall);
        }
        #endregion
    }
}
