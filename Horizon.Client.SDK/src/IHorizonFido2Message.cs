/*
 * A FIDO2 request as read-only data: request type, RpIdentifier, user name, whether the last PIN
 * was wrong, and credential strings.
 */
using System.Collections.Generic;

namespace Horizon.Client.SDK;

public interface IHorizonFido2Message : IHorizonObject
{
    string RequestType { get; }

    string RpIdentifier { get; }

    string UserName { get; }

    bool LastPinWrong { get; }

    IEnumerable<string> Credentials { get; }
}
