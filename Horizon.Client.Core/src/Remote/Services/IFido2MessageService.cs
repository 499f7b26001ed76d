using System.Security;
using Horizon.Client.SDK;

namespace Horizon.Client.Remote.Services;

/// <summary>
/// Answers the security-key requests of a remote session.
/// </summary>
public interface IFido2MessageService
{
    void SubmitPinCode(IHorizonFido2Message message, SecureString pinCode);

    void SubmitSetPinCode(IHorizonFido2Message message, SecureString pinCode, SecureString confirmPinCode);

    void SubmitCredentialSelection(IHorizonFido2Message message, int index);

    void CancelFido2Operation(IHorizonFido2Message message);
}
