/*
 * Prism event whose payload is the server instance itself, with no wrapper.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class CancelAppResumptionEvent: PubSubEvent<IServer> { }
