using System;
using System.Runtime.InteropServices;

namespace Horizon.Client.SDK.NativeApi;

public enum HzNetworkQuality
{
    /// <summary>
    /// No session
    /// </summary>
    None = 0,

    /// <summary>
    /// Good network state
    /// </summary>
    Good = 1,

    /// <summary>
    /// Ok network state
    /// </summary>
    Ok = 2,

    /// <summary>
    /// Bad network state
    /// </summary>
    Bad = 3,
}

/// <summary>
/// Bits are combined, so 0x5 means that RTT and Jitter are both available.
/// </summary>
[Flags]
public enum HzNetworkQualityIndicator
{
    /// <summary>
    /// BIT-0 for Round Trip Time.
    /// </summary>
    RTT = 0x00000001,

    /// <summary>
    /// BIT-1 for Packet Loss.
    /// </summary>
    PacketLoss = 0x00000002,

    /// <summary>
    /// BIT-2 for Jitter.
    /// </summary>
    Jitter = 0x00000004
}

/// <summary>
/// Pack = 4 must match the native layout; each double field then sits at a 4-byte boundary.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
public struct HzNetworkQualityState
{
    /// <summary>
    /// The last reported network quality state.
    /// </summary>
    public HzNetworkQuality QualityState;

    /// <summary>
    /// Round Trip Time in millisecond. Reported by the protocol stack every 1 second.
    /// Not available when QualityState is HzNetworkQuality.None.
    /// </summary>
    public double RTT;

    /// <summary>
    /// Packet loss rate, persentage between 0 and 100. Reported by the protocol stack every 3 seconds.
    /// Not available when QualityState is HzNetworkQuality.None or PCoIP not in use.
    /// </summary>
    public double PacketLoss;

    /// <summary>
    /// Jitter in millisecond. Reported by the protocol stack every 3 seconds.
    /// Not available when QualityState is HzNetworkQuality.None or PCoIP not in use.
    /// </summary>
    public double Jitter;

    /// <summary>
    /// Flag recording the network quality indicators available or not.
    /// </summary>
    public HzNetworkQualityIndicator ParameterIndicators;
}
