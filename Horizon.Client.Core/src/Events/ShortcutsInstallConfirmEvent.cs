/*
 * Prism event whose payload is the server for confirming shortcut installation.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ShortcutsInstallConfirmEvent: PubSubEvent<IServer>;
