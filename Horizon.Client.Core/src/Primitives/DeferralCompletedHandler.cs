/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace Horizon.Client.Primitives;

public delegate void DeferralCompletedHandler();
