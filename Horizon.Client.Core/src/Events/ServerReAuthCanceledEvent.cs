/*
 * Prism event whose payload is the server whose re-authentication was canceled.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServerReAuthCanceledEvent : PubSubEvent<IServer>;
