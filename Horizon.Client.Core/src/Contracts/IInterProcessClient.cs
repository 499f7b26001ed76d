using System;
using Horizon.Client;

namespace Horizon.Client.Contracts
{
   /// <summary>
   /// Interface of inter-process client.
   /// </summary>
   public interface IInterProcessClient : IDisposable
   {
      /// <summary>
      /// Sends the messages to the server pipe.
      /// Each message will be translated into one line.
      /// </summary>
      /// <param name="pipeName">The name of the server pipe.</param>
      /// <param name="messages">The messages.</param>
      /// <returns>A value indicates whether all messages are delivered.</returns>
      bool SendMessage(String pipeName, String[] messages);
   }
}
