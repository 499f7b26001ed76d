/*
 * Presents one ISession to the UI with its number, name, drives and running applications, plus
 * paired activation and deactivation hooks.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Horizon.Client.SDK;

namespace Horizon.Client.Contracts
{
    public interface ISessionView
    {
        string Name { get; }

        int SessionNumber { get; }

        bool IsDesktopSession { get; }

        bool HasStorageDrives { get; }

        ObservableCollection<IStorageDriveView> StorageDrives { get; }

        IList<IHorizonRunningApplication> RunningApps { get; }

        ISession Session { get; }

        void OnActivated();

        void OnDeactivated();
    }
}
