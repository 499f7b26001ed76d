/*
 * Declares argument resolution; the synchronous Resolve throws NotSupportedException unless an
 * implementation supplies it.
 */
namespace Horizon.Client.Parametrics
{
    internal interface IParametricResolver
    {
        void Resolve(string[] args, ParametricPreference result) => throw new NotSupportedException();

        Task<bool> ResolveAsync(ParametricRequest request);
    }
}
