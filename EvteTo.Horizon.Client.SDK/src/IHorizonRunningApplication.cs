/*
 * Presents a running application as read-only text fields plus the unsigned ids of its windows.
 */
using System;
using System.Collections.Generic;

namespace EvteTo.Horizon.Client.SDK
{
    public interface IHorizonRunningApplication
    {
        string Name { get; }
        string Icon { get; }
        string Status { get; }
        string ApplicationId { get; }
        IList<uint> AppWindowIds { get; }
    }
}
