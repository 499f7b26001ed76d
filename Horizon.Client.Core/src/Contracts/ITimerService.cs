using System;
using System.Threading;

namespace Horizon.Client.Contracts
{
    /// <summary>
    /// TimerService provides system times and create timers
    /// </summary>
    public interface ITimerService
    {
        /// <summary>
        /// Arguments follow System.Threading.Timer: a first due time, then a repeat period.
        /// </summary>
        ITimer CreateTimer(TimerCallback callback, object state, TimeSpan dueTime, TimeSpan period);
    }

}
