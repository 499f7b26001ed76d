/*
 * Callback signature that receives a single opaque userData pointer and returns nothing.
 */
using System;

namespace Horizon.Client.SDK.NativeApi;

public delegate void HorizonInvokable(IntPtr userData);
