/*
 * Prism event whose payload is the server on which app resumption starts.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class StartAppResumptionEvent : PubSubEvent<IServer>;
