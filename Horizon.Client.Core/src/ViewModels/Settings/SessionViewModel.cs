/*
 * Presents one remote session on a settings page: its display name, its number, the icons of its
 * running applications and a list of storage drive views. The drive list is built only in
 * OnActivated, which disposes and discards the previous views, asks the factory for one view per
 * drive the session's remote context enumerates, and then signals HasStorageDrives. OnDeactivated
 * does nothing, so the drive views stay in place until the next activation. The name is worked out
 * on first read and then cached.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Microsoft.Extensions.Logging;
using Prism.DryIoc;
using Prism.Mvvm;

namespace Horizon.Client.ViewModels.Settings;

public class SessionViewModel : BindableBase, ISessionView
{
    /// <summary>
    /// A new collection is built on every read, so a bound view sees later icon changes only when
    /// this property is read again.
    /// </summary>
    public ObservableCollection<string> RunningAppsImages
    {
        get
        {
            ObservableCollection<string> images = new ObservableCollection<string>();
            // Desktop sessions show no app icons, so the running-application list is not consulted
            // for them.
            if (session.IsDesktop)
            {
                return images;
            }

            foreach (var app in RunningApps)
            {
                // Check if image exists
                if (!string.IsNullOrEmpty(app.Icon) && File.Exists(app.Icon))
                {
                    images.Add(app.Icon);
                }
            }

            return images;
        }
    }

    private readonly ObservableCollection<IStorageDriveView> storageDrives = [];

    public ObservableCollection<IStorageDriveView> StorageDrives => storageDrives;
    public ISession Session { get { return session;} }

    protected readonly ISession session;

    protected readonly ISessionViewFactory sessionViewFactory;

    protected ISessionPreference Preference
    {
        get
        {
            return session?.Preference;
        }
    }

    private string name;
    public virtual string Name
    {
        get
        {
            // Cached on first read, so later changes to the session name or number are not shown.
            return name ??= GetSessionName();
        }
    }

    private string image;

    private int sessionNumber;
    public virtual int SessionNumber
    {
        get
        {
            return sessionNumber;
        }
    }

    public bool IsDesktopSession { get { return session.IsDesktop;} }

    public bool HasStorageDrives
    {
        get
        {
            return StorageDrives.Count() > 0;
        }
    }

    public SessionViewModel(ISession session, ISessionViewFactory sessionViewFactory, int sessionNumber)
    {
        this.session = session;
        this.sessionViewFactory = sessionViewFactory;
        this.sessionNumber = sessionNumber;
    }

    private string GetSessionName()
    {
        // For a non-desktop session numbered 2 this yields the resource text followed directly by
        // "2", with no separator added.
        return session.IsDesktop ? session.Name : Resources.UsbAppSetting_Session + sessionNumber.ToString();
    }

    public virtual IList<IHorizonRunningApplication> RunningApps
    {
        get
        {
            return session.RemoteContext.RunningApplications;
        }
    }

    /// <summary>
    /// Old views that implement IDisposable are disposed before the collection is cleared, so
    /// nothing still references them afterwards.
    /// </summary>
    public virtual void OnActivated()
    {
        foreach (var storageDrive in StorageDrives)
        {
            (storageDrive as IDisposable)?.Dispose();
        }

        StorageDrives.Clear();
        foreach (var storageDrive in session.RemoteContext.EnumerateStorageDrives())
        {
            StorageDrives.Add(sessionViewFactory.CreateStorageDriveView(storageDrive, session));
        }

        // Adding to the collection does not notify HasStorageDrives on its own, so it is raised
        // here once the list is rebuilt.
        RaisePropertyChanged(nameof(HasStorageDrives));
    }

    public virtual void OnDeactivated()
    {

    }
}
