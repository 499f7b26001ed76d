using Horizon.Client.Parametrics.Options;

namespace Horizon.Client.Parametrics
{
    /// <summary>
    /// One step of the launch-option chain; returns true when it has handled the request and the
    /// chain stops.
    /// </summary>
    internal interface IParametricHandler
    {
        bool Handle(ParametricRequest request, ParametricOption options);
    }
}
