/*
 * Templated WPF control holding a server URI, a certificate trust state and icon dimensions as
 * dependency properties for its default style. Whenever the URI or the certificate state changes,
 * a callback rebuilds the UI Automation name from the URI's scheme and authority plus a localized
 * text for the trust state. A custom automation peer reports an empty localized control type.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.UI.Properties;

namespace EvteTo.Horizon.Client.UI.Controls
{
   public class ServerAddressControl : Control
   {
      /// <summary>
      /// Both the URI and certificate callbacks recompute the automation name, so it is right
      /// whichever of the two is set last.
      /// </summary>
      public static readonly DependencyProperty ServerUriProperty =
         DependencyProperty.Register("ServerUri", typeof(Uri), typeof(ServerAddressControl), new PropertyMetadata(null, (d, e) =>
         {
            ((ServerAddressControl)d).UpdateAutomationName();
         }));

      /// <summary>
      /// Defaults to Untrust. Change callbacks do not fire for a default, so no name is built until
      /// one of the two properties is set.
      /// </summary>
      public static readonly DependencyProperty CertificateStateProperty =
         DependencyProperty.Register("CertificateState", typeof(CertificateState), typeof(ServerAddressControl), new PropertyMetadata(CertificateState.Untrust, (d, e) =>
         {
            ((ServerAddressControl)d).UpdateAutomationName();
         }));

      /// <summary>
      /// Icon sizes default to 20 device-independent units and have no change callback.
      /// </summary>
      public static readonly DependencyProperty IconWidthProperty =
         DependencyProperty.Register("IconWidth", typeof(double), typeof(ServerAddressControl), new FrameworkPropertyMetadata(20d));

      public static readonly DependencyProperty IconHeightProperty =
          DependencyProperty.Register("IconHeight", typeof(double), typeof(ServerAddressControl), new FrameworkPropertyMetadata(20d));

      static ServerAddressControl()
      {
         // Points the default style key at this type, so the theme style keyed by
         // ServerAddressControl is applied.
         DefaultStyleKeyProperty.OverrideMetadata(
            typeof(ServerAddressControl),
            new FrameworkPropertyMetadata(typeof(ServerAddressControl)));
      }

      public Uri ServerUri
      {
         get => (Uri)GetValue(ServerUriProperty);
         set => SetValue(ServerUriProperty, value);
      }

      public CertificateState CertificateState
      {
         get => (CertificateState)GetValue(CertificateStateProperty);
         set => SetValue(CertificateStateProperty, value);
      }

      public double IconWidth
      {
         get => (double)GetValue(IconWidthProperty);
         set => SetValue(IconWidthProperty, value);
      }

      public double IconHeight
      {
          get => (double)GetValue(IconHeightProperty);
          set => SetValue(IconHeightProperty, value);
      }

      protected override AutomationPeer OnCreateAutomationPeer()
      {
         return new ServerAddressControlAutomationPeer(this);
      }

      private void UpdateAutomationName()
      {
         var automationName = string.Empty;
         // With no URI the name is cleared to an empty string and the certificate state is
         // ignored.
         if (ServerUri != null)
         {
            automationName = ServerUri.Scheme + "://" + ServerUri.Authority;

            // A state with no case here adds no suffix.
            switch (CertificateState)
            {
               case CertificateState.Trust:
                  automationName += " " + global::EvteTo.Horizon.Client.UI.Properties.Resources.TrustCertificate_Tooltip;
                  break;
               case CertificateState.Untrust:
                  automationName += " " + global::EvteTo.Horizon.Client.UI.Properties.Resources.UntrustCertificate_Tooltip;
                  break;
               case CertificateState.Intermediate:
                  automationName += " " + global::EvteTo.Horizon.Client.UI.Properties.Resources.IntermediateCertificate_Tooltip;
                  break;
               default:
                  break;
            }
         }

         System.Windows.Automation.AutomationProperties.SetName(this, automationName);
      }
   }

   class ServerAddressControlAutomationPeer : UIElementAutomationPeer
   {
      public ServerAddressControlAutomationPeer(ServerAddressControl control)
         : base(control)
      {
      }

      /// <summary>
      /// Returns an empty localized control type instead of the base peer's value.
      /// </summary>
      protected override string GetLocalizedControlTypeCore()
      {
         return "";
      }
   }
}
