/*
 * Clears the NeverRememberUsernameDomain preference when the Save option is explicitly true; null
 * options or any other value leave it alone, and it always returns false.
 */
using Horizon.Client.Contracts;
using Microsoft.Extensions.Logging;
using Horizon.Client.Extensions;
using Horizon.Client.Parametrics.Options;

namespace Horizon.Client.Parametrics.Handlers
{
    internal class SaveHandler : IParametricHandler
    {
        private readonly IPreference preference;
        private readonly ILogger logger;

        public SaveHandler(IPreference preference, ILoggerFactory loggerFactory)
        {
            this.preference = preference;
            this.logger = loggerFactory.GetLogger<SaveHandler>();
        }

        public bool Handle(ParametricRequest request, ParametricOption options)
        {
            if(options?.Save == true)
            {
                logger.For().Debug("Setting NeverRememberUsernameDomain to false due to --save parameter.");
                // Setting this to false lets the user name and domain be remembered after this
                // run.
                preference.NeverRememberUsernameDomain = false;
            }

            return false;
        }
    }
}
