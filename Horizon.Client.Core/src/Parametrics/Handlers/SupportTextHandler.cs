using Horizon.Client.Contracts;
using Horizon.Client.Parametrics.Options;

namespace Horizon.Client.Parametrics.Handlers;

/// <summary>
/// Handles storing support information, e.g. text file for logging, from the command line arguments
/// </summary>
internal class SupportTextHandler : IParametricHandler
{
    private readonly ISupportInformation supportInformation;

    public SupportTextHandler(ISupportInformation supportInformation)
    {
        this.supportInformation = supportInformation;
    }

    /// <summary>
    /// Always overwrites the stored value, even with null when no support text was given, and never
    /// stops the chain.
    /// </summary>
    public bool Handle(ParametricRequest request, ParametricOption options)
    {
        supportInformation.SupportTextFile = options.SupportText;
        return false;
    }
}
