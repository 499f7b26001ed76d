using System;
using Horizon.Client;

namespace Horizon.Client.Contracts
{
   /// <summary>
   /// Creates a listening pipe server that can receive the request message.
   /// </summary>
   /// <remarks>
   /// The server uses anonymous pipe to create bits stream communication,
   /// which is one-way.
   /// </remarks>
   public interface IInterProcessServer : IDisposable
   {
      /// <summary>
      /// Starts the inter-process server to listen compatible connections.
      /// </summary>
      /// <param name="pipeName">The name of pipe server.</param>
      void StartAsync(String pipeName);

      /// <summary>
      /// Stops the inter-process server.
      /// </summary>
      void Stop();
   }
}
