namespace Horizon.Client.SDK;

/// <summary>
/// Static factory to create all interface objects. 
/// It allows you to overwrite the classes, that are used by the SDK, with your own classes.
/// </summary>
public static class HorizonFactory
{
    /// <summary>
    /// The lambda builds the default HorizonFactoryImpl. SetDefault replaces the factory that
    /// Current returns.
    /// </summary>
    private static readonly OverridableSingleton<IHorizonFactory> holder
        = new OverridableSingleton<IHorizonFactory>(() => new HorizonFactoryImpl());

    /// <summary>
    /// Sets the specified interface factory as the default
    /// </summary>
    /// <param name="factory">Instance of Horizon Factory</param>
    public static void SetDefault(IHorizonFactory factory)
    {
        // Only objects created after this call use the new factory. Objects created earlier keep
        // their types.
        holder.SetOverride(factory);
    }

    /// <summary>
    /// Gets the IHorizonFactory instance associated with the holder.
    /// </summary>
    /// <returns>Instance of Horizon Factory associated with the holder.</returns>
    public static IHorizonFactory Current => holder.Current;

    /// <summary>
    /// Creates an instance of the HorizonServer
    /// </summary>
    /// <param name="uri">URI object based on the host input as string</param>
    /// <returns>An instance of IHorizonServer</returns>
    public static IHorizonServer CreateServer(Uri uri)
    {
        // Current is read on every call, so each Create method below follows the latest
        // SetDefault.
        return Current.CreateServer(uri);
    }

    /// <summary>
    /// Creates an instance of the HorizonEntitlement
    /// </summary>
    /// <param name="handle">Entitlement handle</param>
    /// <returns>Instance of HorizaonEntitlement associated with the entitlement handle.</returns>
    public static IHorizonEntitlement CreateEntitlement(nint handle, bool ownsHandle)
    {
        // With ownsHandle false the default entitlement clones the handle and the caller still
        // frees its own. With ownsHandle true the entitlement takes over the handle.
        return Current.CreateEntitlement(handle, ownsHandle);
    }

    /// <summary>
    /// Creates an instance of the HzEntitlementFolder
    /// </summary>
    /// <param name="handle">Folder handle</param>
    /// <returns>Instance of HzEntitlementFolder associated with the entitlement folder handle.</returns>
    public static IHorizonEntitlementFolder CreateEntitlementFolder(nint handle)
    {
        // HorizonEntitlement.GetEntitlementFolders calls this for every folder handle in a list
        // that it frees afterwards.
        return Current.CreateEntitlementFolder(handle);
    }

    /// <summary>
    /// Creates an instance of the HorizonRemoteContext
    /// </summary>
    /// <param name="handle">Remote Context handle</param>
    /// <returns>Instance of Horizon Remote Context associated with the remote context handle</returns>
    public static IHorizonRemoteContext CreateRemoteContext(nint handle, IHorizonSession session)
    {
        // The session is passed on with the handle, so the remote context can refer to the session
        // it belongs to.
        return Current.CreateRemoteContext(handle, session);
    }

    /// <summary>
    /// Creates an instance of the IHorizonSession
    /// </summary>
    /// <param name="handle">Session Handle</param>
    /// <returns>Instance of Horizon Session associated with the session handle</returns>
    public static IHorizonSession CreateSession(nint handle)
    {
        return Current.CreateSession(handle);
    }

    /// <summary>
    /// Creates an instance of the IHorizonStorageDrive
    /// </summary>
    /// <param name="handle">IHorizonStorageDrive instance handle</param>
    /// <returns>Instance of Horizon Storage Drive associated with the drive handle</returns>
    public static IHorizonStorageDrive CreateStorageDrive(nint handle)
    {
        return Current.CreateStorageDrive(handle);
    }

    /// <summary>
    /// Creates an instance of the IHorizonPluginInfo
    /// </summary>
    /// <param name="handle">IHorizonPluginInfo instance handle</param>
    /// <returns>Instance of Horizon Plugin Info associated with the plugin info handle</returns>
    public static IHorizonPluginInfo CreatePluginInfo(nint handle)
    {
        return Current.CreatePluginInfo(handle);
    }

}
