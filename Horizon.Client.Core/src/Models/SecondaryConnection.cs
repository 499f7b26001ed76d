/*
 * Wraps a connection so that Proceed can be called through the ISecondaryConnection interface.
 */
using Horizon.Client.SDK;
using Horizon.Client.Contracts;

namespace Horizon.Client.Models
{
    class SecondaryConnection : ISecondaryConnection
    {
        private IHorizonInsecureConnection connection;

        public SecondaryConnection(IHorizonInsecureConnection connection)
        {
            this.connection = connection;
        }

        public bool Proceed()
        {
            // Returns false when no connection was given; otherwise returns the connection's own
            // result.
            return connection?.Proceed() ?? false;
        }
    }
}
