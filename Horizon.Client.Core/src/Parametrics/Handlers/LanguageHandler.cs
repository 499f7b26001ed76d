/*
 * Applies a LanguageId option by setting the current UI culture through the application's
 * InvokeAsync, and always returns false.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Parametrics.Options;
using Microsoft.Extensions.Logging;
using System;
using System.Globalization;
using Horizon.Client.Events;
using Horizon.Client.SDK;

namespace Horizon.Client.Parametrics.Handlers
{
    internal class LanguageHandler : IParametricHandler
    {
        private readonly IApplication app;
        private readonly ILogger logger;

        public LanguageHandler(IApplication app, ILoggerFactory loggerFactory)
        {
            this.app = app;
            logger = loggerFactory.GetLogger<LanguageHandler>();
        }

        public bool Handle(ParametricRequest request, ParametricOption options)
        {

            if (options.LanguageId != null)
            {
                // InvokeAsync is not awaited, so Handle can return before the culture changes;
                // CurrentUICulture is per thread, so it is set inside the callback on the thread
                // that runs it.
                app.InvokeAsync(() =>
                {
                    try
                    {
                        CultureInfo.CurrentUICulture=new CultureInfo(options.LanguageId.Value);
                        logger.For().Info("Set UI culture to {Culture}", CultureInfo.CurrentUICulture);
                    }
                    catch (Exception ex)
                    {
                        // An unknown LanguageId makes the CultureInfo constructor throw; the error
                        // is logged and the culture stays as it was.
                        logger.For().Exception(ex, "Failed to set language to {LanguageId}", options.LanguageId);
                    }
                });
            }
           
            return false;
        }
    }
}
