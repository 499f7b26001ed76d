using System;
using Horizon.Client;

namespace Horizon.Client.Contracts
{
   /// <summary>
   /// Interface of notification.
   /// </summary>
   /// <remarks>
   /// The service provides a uniformed interface to handle notification
   /// arrived from horizon servers.
   /// </remarks>
   public interface INotificationHandler
   {
      /// <summary>
      /// Excutes a notification action when receive a notification from horizon server.
      /// </summary>
      /// <param name="uri">The URIs encapsulates the notification title, message and action.</param>
      void Execute(Uri uri);
   }

   /// <summary>
   /// Interface of horizon notification handler service.
   /// </summary>
   public interface INotificationHandlerService
   {
      /// <summary>
      /// Excutes a notification action when receive a notification from horizon server.
      /// </summary>
      /// <param name="uri">The URIs encapsulates the notification title, message and action.</param>
      void HandlerExecute(Uri uri);
   }

   /// <summary>
   /// Interface of desktop notification service.
   /// </summary>
   public interface INotificationService
   {
      /// <summary>
      /// Sends a notification to desktop notification service.
      /// </summary>
      /// <param name="title">The title of notification.</param>
      /// <param name="message">The message to be displayed.</param>
      /// <param name="uri">The uri encapsulates the notification info.</param>
      void SendNotification(String title, String message, Uri uri);
   }
}
