namespace EvteTo.Horizon.Client.Parametric
{
    internal interface IParametricResolver
    {
        /// <summary>
        /// Fills the given result from the raw arguments instead of returning a new preference
        /// object.
        /// </summary>
        void Resolve(string[] args, ParametricPreference result);
    }
}
