/*
 * Adapts an insecure connection to the secondary-connection contract and passes each proceed
 * request straight through to it.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models
{
    internal class SecondaryConnection : ISecondaryConnection
    {
        private HorizonInsecureConnection connection;

        public SecondaryConnection(HorizonInsecureConnection connection)
        {
            this.connection = connection;
        }

        public bool Proceed()
        {
            // With no connection held, nothing is called and the result is false.
            return connection?.Proceed() ?? false;
        }
    }
}
