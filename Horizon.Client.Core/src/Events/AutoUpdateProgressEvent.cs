/*
 * Prism event whose payload holds an auto-update action and an integer percent as public mutable
 * fields.
 */
using Horizon.Client.SDK;
using Prism.Events;

namespace Horizon.Client.Events
{

    public class AutoUpdateProgressEvent : PubSubEvent<AutoUpdateProgressEventArgs> { }

    public class AutoUpdateProgressEventArgs
    {
        public HorizonAutoUpdateAction Action;
        public int Percent;
    }
}
