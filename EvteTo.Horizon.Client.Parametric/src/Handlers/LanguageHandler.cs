/*
 * Applies a numeric language id from the options as the UI culture. It never produces an exit
 * code, even when the id is rejected.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Globalization;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    internal class LanguageHandler : ParametricHandler<ParametricPreference>
    {
        private readonly IApplication app;
        private readonly ILogger logger;

        public LanguageHandler(IApplication app, ILogger logger)
        {
            this.app = app;
            this.logger = logger;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            if (options.LanguageId != null)
            {
                var langNum = options.LanguageId.Value;
                try
                {
                    // The id is read as a culture identifier (LCID); an id unknown to .NET throws
                    // here and is caught below, leaving the culture unchanged.
                    var culture = new CultureInfo(langNum);
                    // CurrentUICulture is per thread, so it is set on the UI thread where the
                    // interface is rendered.
                    app.RunOnUIThread(() => CultureInfo.CurrentUICulture = culture, true);
                    logger.For().Info("Set UI culture to {Culture}", culture);
                }
                catch (Exception ex)
                {
                    logger.For().Exception(ex, "Failed to set language to {LanguageId}", langNum);
                }
            }
            return null;
        }
    }
}
