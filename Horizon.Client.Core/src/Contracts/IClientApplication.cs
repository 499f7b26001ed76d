/*
 * Application lifecycle contract whose defaults report success from Startup and Run and turn close
 * and shutdown requests into no-ops.
 */
namespace Horizon.Client.Contracts
{
    public interface IClientApplication
    {
        public bool Startup() => true;

        public bool Run() => true;

        public void RequestClose() { }

        public void RequestShutdown(bool isForce) { }
        public void Shutdown(ExitCode? code) { }
    }
}
