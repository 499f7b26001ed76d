/*
 * Copies the support text file setting from the parsed options onto the shared support information
 * service, and produces no exit code.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    internal class SupportTextHandler : ParametricHandler<ParametricPreference>
    {
        private readonly ISupportInformation supportInformation;

        public SupportTextHandler(ISupportInformation supportInformation)
        {
            this.supportInformation = supportInformation;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            // Returning null gives no exit code, so this handler only records the setting.
            supportInformation.SupportTextFile = options.SupportTextFile;
            return null;
        }
    }
}
