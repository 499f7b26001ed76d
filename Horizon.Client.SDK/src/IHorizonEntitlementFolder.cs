using System;

namespace Horizon.Client.SDK
{
    ///<summary>
    /// Represents the resource folder interface.
    ///</summary>
    public interface IHorizonEntitlementFolder : IHorizonObject, IDisposable
    {
        ///<summary>Get the name of folder.</summary>
        string Name { get; }

        ///<summary>Get the color of folder.</summary>
        uint ColorType { get; }

        ///<summary>
        /// Get whether is Favorite folder.
        ///</summary>
        bool IsFavorite { get; }
    }
}
