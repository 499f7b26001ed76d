/*
 * Delivers user notifications through two channels: a tray icon host that shows balloon tips, and
 * Windows toast notifications. The tray host is created lazily by ShowIcon and stays null until
 * then, so balloon-based sends only work after a successful ShowIcon call; otherwise they log a
 * warning. SendToastNotification first checks the group policy, then prefers a toast when the OS
 * is Windows 10 or later and the app's toast setting is enabled, and falls back to a plain
 * balloon. The OS check is read once in the constructor and cached.
 */
using System;
using System.Drawing;
using System.Windows;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Ioc;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.UI.Contracts;
using EvteTo.Horizon.Client.UI.Views;

namespace EvteTo.Horizon.Client.UI.Services
{
   internal class NotificationService : INotificationService
   {
      #region Private Members
      
      private readonly IApplication     app;
      private readonly IGroupPolicies   groupPolicies;
      private readonly ISystemEnvironment systemEnvironment;
      private readonly ILogger          logger;
      /// <summary>
      /// Created once by ShowIcon and reused afterwards; a context passed to a later ShowIcon call
      /// is not applied to an existing host.
      /// </summary>
      private          NotifyIconHost   notifyIcon;
      private readonly bool             isWindows10OrGreater;

      #endregion

      #region Public Properties

      /// <summary>
      /// Passed as the display timeout to both balloon calls; defaults to 10000 and can be changed
      /// between sends.
      /// </summary>
      public Int32 Timeout { get; set; } = 10000;

      #endregion

      #region Constructor

      public NotificationService(IApplication app, ISystemEnvironment systemEnvironment)
      {
         this.app          = app;
         this.groupPolicies = app.Policies;
         this.systemEnvironment = systemEnvironment;
         this.isWindows10OrGreater = systemEnvironment.IsWindows10OrGreater;
         this.logger       = app.GetLogger<NotificationService>();
      }

      #endregion

      #region Public Methods

      // Shows the notification icon
      public void ShowIcon(Object context)
      {
         // No host is created while the main window is missing or no longer a live window, which
         // leaves every balloon send in the warning branch.
         if (app.MainWindow == null || !app.MainWindow.IsWindow())
         {
            this.logger.For().Debug("The main window has been closed.");
            return;
         }

         if (notifyIcon == null)
         {
            notifyIcon = new NotifyIconHost
            {
               DataContext = context
            };
         }

         notifyIcon.Visibility = Visibility.Visible;
      }

      // Hides the notification icon
      public void HideIcon()
      {
         if (notifyIcon != null)
         {
            notifyIcon.Visibility = Visibility.Hidden;
         }
      }

      // Shows a text-only notification
      public void SendNotification(String title, String message)
      {
         this.logger.For().Info("Notification: {Title}\r\n{Message}", title, message);

         this.SendNotificationWithButton(title, message, null, () => {});
      }

      // Shows a notification with an optional button
      // The action will invoke a callback when pressing the button on the notification message
      public void SendNotificationWithButton(String title, String message, String buttonLabelText, Action onButtonClick)
      {
         this.logger.For().Info("Notification: {Title}\r\n{Message}", title, message);

         if (notifyIcon != null)
         {
            // A null label marks the balloon as text-only and is replaced by an empty string, so
            // the label is never null; for example SendNotification passes null and an empty
            // action, giving IsTextOnly true and IconButtonLabel "".
            notifyIcon.BalloonContent = new
            {
               Title           = title,
               Content         = message,
               IsTextOnly      = buttonLabelText == null,
               IconButtonLabel = buttonLabelText ?? "",
               IconClicked     = onButtonClick
            };

            notifyIcon.ShowCustomBalloonTip(Timeout);
         }
         else
         {
            this.logger.For().Warn("The notification is not supported.");
         }
      }

      // Shows a toast notification
      public void SendToastNotification(String title, String message)
      {
         this.logger.For().Info("\r\n{Title}\r\n{Message}", title, message);

         IGroupPolicies groupPolicies = this.groupPolicies;
         // The policy gates both the toast and the balloon fallback; a null policy object counts
         // as not disabled.
         if (groupPolicies?.DisableToast == true)
         {
            this.logger.For().Debug("The notification is disabled.");
            return;
         }

         if (IsToastNotifierAvailable())
         {
            SendToast(title, message);
         }
         else if (notifyIcon != null)
         {
            notifyIcon.ShowBalloonTip(Timeout, title, message, (Icon)null, false);
         }
         else
         {
            this.logger.For().Warn("The notification is not supported.");
         }
      }

      #endregion

      #region Private Methods

      // Retrieves whether toast notification is available
      private Boolean IsToastNotifierAvailable()
      {
         // Before Windows 10 the toast API is not touched at all.
         if (!this.isWindows10OrGreater)
         {
            return false;
         }

         var     toastNotifier = ToastNotificationManager.CreateToastNotifier(app.UserModelId);
         Boolean result        = toastNotifier != null;
         if (!result)
         {
            return result;
         }

         // Reading Setting can throw, so any failure is treated as unavailable and the caller
         // falls back to the balloon.
         try
         {
            this.logger.For().Info("The toast notification is {ToastSetting}", toastNotifier.Setting);
            result = toastNotifier.Setting == NotificationSetting.Enabled;
         }
         catch
         {
            this.logger.For().Warn("The toast notification setting couldn't be retrieved.");
            result = false;
         }

         this.logger.For().Debug("The toast notification available state: {Available}.", result);
         return result;
      }

      // Sends the toast notification
      private void SendToast(String title, String message)
      {
         //
         // Text elements are defined in the following template
         //
         // ToastTemplateType.ToastText02 -> <text id="1">%%Title%%</text>, <text id="2">%%Message%%</text>
         //
         var     toastTemplateType = ToastTemplateType.ToastText02;
         XmlDocument toastXml      = ToastNotificationManager.GetTemplateContent(toastTemplateType);

         // The template holds two text elements in order; the first receives the title and the
         // second the message, each as an appended text node.
         var            toastNodes   = toastXml.GetElementsByTagName("text");
         IXmlNode titleNode   = toastNodes[0];
         IXmlNode messageNode = toastNodes[1];

         titleNode.AppendChild(toastXml.CreateTextNode(title));
         messageNode.AppendChild(toastXml.CreateTextNode(message));

         var toastNotification = new ToastNotification(toastXml);
         // A fresh notifier for the same app id is created here rather than reusing the one from
         // the availability check.
         var toastNotifier     = ToastNotificationManager.CreateToastNotifier(app.UserModelId);
         toastNotifier.Show(toastNotification);
      }

      #endregion
   }
}
