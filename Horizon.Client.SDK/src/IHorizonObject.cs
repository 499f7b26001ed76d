/*
 * Base for wrapper objects that expose a native Handle and implement IDisposable.
 */
using System;

namespace Horizon.Client.SDK;

public interface IHorizonObject : IDisposable
{
    IntPtr Handle { get; }
}
