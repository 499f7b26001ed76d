using Microsoft.Extensions.Logging;
using Prism.Ioc;
using Horizon.Client.Extensions;
using Horizon.Client.Parametrics.Options;

namespace Horizon.Client.Parametrics.Handlers
{
    /// <summary>
    /// Handles the --noMenubar parameter to configure window decorations visibility on Linux.
    /// </summary>
    internal class NoMenubarHandler : IParametricHandler
    {
        private readonly IContainerExtension container;
        private readonly ILogger logger;

        public NoMenubarHandler(IContainerExtension container, ILoggerFactory loggerFactory)
        {
            this.container = container;
            this.logger = loggerFactory.GetLogger<NoMenubarHandler>();
        }

        public bool Handle(ParametricRequest request, ParametricOption options)
        {
            if (!options.NoMenubar.GetValueOrDefault())
            {
                return false;
            }

            logger.For().Info("No menubar option enabled - window decorations will be hidden on Linux");

            // Register no menubar configuration in container for use by platform-specific code
            container.RegisterInstance<INoMenubarConfig>(new NoMenubarConfig(hideMenubar: true));

            return false;
        }
    }

    /// <summary>
    /// Configuration implementation for no-menubar mode on Linux.
    /// </summary>
    internal class NoMenubarConfig : INoMenubarConfig
    {
        public NoMenubarConfig(bool hideMenubar)
        {
            HideMenubar = hideMenubar;
        }

        public bool HideMenubar { get; }
    }
}
