/*
 * Prism event whose payload is the server affected by a smart card removal.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class SmartCardRemovedEvent : PubSubEvent<IServer>;
