/*
 * Contract for reading, replacing and removing a saved credential that is keyed by server Uri.
 */
using System;

namespace Horizon.Client.Platforms.Macos.Contracts
{
    public interface IKeyChainHelper
    {
        ISavePasswordInfo GetSavedCredential(Uri server);

        void UpdateCredential(Uri server, ISavePasswordInfo authInfo);

        void RemoveCredential(Uri server);
    }
}
