/*
 * Replaces a password of "-" with one read from standard input. If policy forbids command-line
 * credentials, the password is cleared instead. Redirected input or a supplied reader yields one
 * line; otherwise keys are read without echo until Enter. Handle always returns false.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Parametrics.Options;
using System.Text;

namespace Horizon.Client.Parametrics.Handlers;

/// <summary>
/// Handles capturing password from stdin instead of CLI arguments when password is set to '-'
/// </summary>
internal class StdinPasswordHandler : IParametricHandler
{
    private readonly IGroupPolicies groupPolicies;
    private readonly TextReader? stdinOverride;

    public StdinPasswordHandler(IGroupPolicies groupPolicies)
        : this(groupPolicies, null)
    {
    }

    internal StdinPasswordHandler(IGroupPolicies groupPolicies, TextReader? stdinOverride)
    {
        this.groupPolicies = groupPolicies;
        this.stdinOverride = stdinOverride;
    }

    public bool Handle(ParametricRequest request, ParametricOption options)
    {
        // Only process if password is set to "-" indicating stdin input
        if (options.Password != "-")
        {
            return false;
        }

        // Only an explicit false clears the password; a null policy value still allows reading.
        if (groupPolicies.AllowCmdLineCredentials is false)
        {
            options.Password = null;
            return false;
        }

        Console.Write("Password: ");

        if (stdinOverride != null || Console.IsInputRedirected)
        {
            var input = stdinOverride ?? Console.In;
            string? line = input.ReadLine();
            // End of input gives an empty password, and NUL characters are removed.
            options.Password = (line ?? string.Empty).Replace("\0", string.Empty);
            return false;
        }

        var sb = new StringBuilder();
        while (true)
        {
            var key = Console.ReadKey(intercept: true);
            if (key.Key == ConsoleKey.Enter)
            {
                break;
            }

            // Backspace removes the last character if there is one, and keys with no character,
            // such as arrows, are skipped: typing a, b, Backspace, c gives "ac".
            if (key.Key == ConsoleKey.Backspace)
            {
                if (sb.Length > 0)
                {
                    sb.Length -= 1;
                }
            }
            else if (key.KeyChar != '\0')
            {
                sb.Append(key.KeyChar);
            }
        }

        Console.WriteLine();
        options.Password = sb.ToString();

        return false;
    }
}
