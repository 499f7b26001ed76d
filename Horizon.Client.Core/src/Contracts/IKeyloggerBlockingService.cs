/*
 * Groups several contracts: loading acknowledgements, an anti-keylogger toggle exposed through an
 * ICommand, a disposable authentication endpoint with asynchronous HTTP context calls, a service
 * that starts and cancels authentication against an IServer, and a keylogger-blocking state with a
 * change event.
 */
using System;

namespace Horizon.Client.Contracts
{
   public interface IAcknowledgementsService
   {
      void LoadAcknowledgements();
   }

   public interface IAntiKeyLoggerService
   {
      void Enable();

      void Disable();

      System.Windows.Input.ICommand Command { get; }
   }

   public interface IAuthenticationEndpoint : IDisposable
   {
      string State { get; }

      Uri Callback { get; }

      IServer Server { get; }

      /// <summary>
      /// BeginGetContext and EndGetContext follow the .NET Begin/End asynchronous pattern: the
      /// IAsyncResult returned by Begin must be passed to End, which yields the
      /// System.Net.HttpListenerContext.
      /// </summary>
      IAsyncResult BeginGetContext(AsyncCallback callback, object state);

      System.Net.HttpListenerContext EndGetContext(IAsyncResult asyncResult);

      void OnAuthCallback(string code, string domain, int version);

      void QuitClientGracefully();

      void OnAuthDone();

      /// <summary>
      /// The port is supplied by the caller, and the bool result reports whether starting
      /// succeeded.
      /// </summary>
      bool TryStart(int port);

      void Stop();
   }

   public interface IAuthenticationEndpointService
   {
      object Authenticate(
         IServer server,
         string tenantDomain,
         string prompt,
         string loginHint,
         bool domainLocked,
         string ota,
         string codeChallenge,
         string codeChallengeMethod);

      void CancelAuthentication(IAuthenticationEndpoint endpointToken);
   }

   public interface IKeyloggerBlockingService
   {
      KeyloggerBlockingState State { get; }

      /// <summary>
      /// StateChanged is a plain EventHandler that carries no state value, so handlers must read
      /// State to learn the new value.
      /// </summary>
      event EventHandler StateChanged;

      void TurnOn();

      void TurnOff();
   }
}
