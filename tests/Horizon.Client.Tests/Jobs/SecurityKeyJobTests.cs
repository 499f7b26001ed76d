/*
 * Drives a security-key request raised inside a connected desktop's remote window. Each prompt is
 * found through the data contexts of the window's logical tree and answered through its commands:
 * a wrong PIN, the right one, the touch prompt, then the credential choice, which is cancelled.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Horizon.Client.Assets;
using Horizon.Client.ViewModels.Authentications;
using Xunit;
using static Horizon.Client.Tests.AppRun;

namespace Horizon.Client.Tests.Jobs;

public class SecurityKeyJobTests
{
    /// <summary>
    /// erin's Finance Desktop asks for a security key once connected: a wrong PIN is refused and asked again, the right
    /// one leads to the touch prompt, then to a choice between the key's two credentials, whose Cancel ends the request.
    /// </summary>
    [AvaloniaFact]
    public void ASecurityKeyRequestAsksThePinAgainAfterAWrongOneThenForATouchAndACredentialUntilCancelled()
    {
        var app = SessionJobTests.Start();
        try
        {
            SessionJobTests.SignIn(app, "broker.example.test", "erin");
            var session = SessionJobTests.Launch(app, "Finance Desktop");
            var ended = false;
            // The request counts as ended only when the remote context raises its cancel event;
            // the final wait needs this as well as the prompts being gone.
            session.RemoteContext.Fido2CancelOperation += _ => ended = true;
            var remote = SessionJobTests.Remote();
            // This local Shown hides the session helper of the same name: it lists the DataContext
            // of every control in the remote window, not the main region's view.
            IEnumerable<object?> Shown() => remote.GetLogicalDescendants().OfType<Control>().Select(view => view.DataContext);
            T Prompt<T>(Func<T, bool> ready)
            {
                T? prompt = default;
                // The match is assigned inside the polled condition, so the prompt returned is the
                // one that satisfied it.
                Until(() => (prompt = Shown().OfType<T>().FirstOrDefault(ready)) is not null);
                return prompt!;
            }

            var pin = Prompt<Fido2GetPinCodeViewModel>(_ => true);
            Assert.Contains(remote.GetLogicalDescendants().OfType<TextBlock>(), text => text.Text == "finance.example.test");
            pin.PinCode = Secure("1357");
            pin.SubmitPinCodeCommand.Execute(null);
            // A PIN prompt is already shown, so the wait requires the incorrect-PIN error; an
            // any-prompt match would succeed before the refusal is handled.
            pin = Prompt<Fido2GetPinCodeViewModel>(model => model.Error == Resources.Fido2IncorrectPin_Text);
            pin.PinCode = Secure("2468");
            pin.SubmitPinCodeCommand.Execute(null);
            Prompt<Fido2OperateSecurityKeyViewModel>(model => model.PromptText == string.Format(Resources.Fido2UseSecurityKey_Text, "finance.example.test"));
            var choice = Prompt<Fido2SelectCredentialViewModel>(_ => true);
            // The credentials must appear in exactly this order.
            Assert.Equal(["erin@finance.example.test", "erin.admin@finance.example.test"], choice.Credentials.Select(item => item.DisplayName));
            choice.CancelCommand.Execute(null);
            Until(() => ended && !Shown().Any(model => model is Fido2GetPinCodeViewModel or Fido2OperateSecurityKeyViewModel or Fido2SelectCredentialViewModel));
        }
        finally
        {
            Stop(app);
        }
    }
}
