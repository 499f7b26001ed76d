/*
 * Forwards each security-key answer, with the message it answers, to the remote context unchanged;
 * the message ties the answer to its request. PIN codes stay SecureString and are neither read nor
 * disposed here. The credential index is passed on unchecked.
 */
using System.Security;
using Horizon.Client.SDK;

namespace Horizon.Client.Remote.Services;

/// <summary>
/// Sends the user's security-key answers to the remote session that asked.
/// </summary>
public class Fido2MessageService(IHorizonRemoteContext remoteContext) : IFido2MessageService
{
    public void SubmitPinCode(IHorizonFido2Message message, SecureString pinCode) => remoteContext.SubmitFido2PinCode(message, pinCode);

    public void SubmitSetPinCode(IHorizonFido2Message message, SecureString pinCode, SecureString confirmPinCode) =>
        remoteContext.SubmitFido2SetPinCode(message, pinCode, confirmPinCode);

    public void SubmitCredentialSelection(IHorizonFido2Message message, int index) => remoteContext.SubmitFido2CredentialSelection(message, index);

    public void CancelFido2Operation(IHorizonFido2Message message) => remoteContext.CancelFido2Operation(message);
}
