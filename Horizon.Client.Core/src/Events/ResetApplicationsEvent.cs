/*
 * Prism pub-sub event that carries an IServer payload for resetting applications.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ResetApplicationsEvent : PubSubEvent<IServer>;
