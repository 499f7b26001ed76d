using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Avalonia;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com.StructuredStorage;
using Windows.Win32.System.Variant;
using Windows.Win32.UI.Shell;
using Windows.Win32.UI.Shell.Common;
using Windows.Win32.UI.Shell.PropertiesSystem;

namespace Horizon.Client.Platforms.Windows.Services.Jumplist;

/// <summary>
/// The taskbar jump list of an application. Items are kept here and written to the shell by
/// Apply; each JumpTask becomes a shell link that starts this executable with its arguments.
/// </summary>
public class JumpList
{
    private static readonly ConditionalWeakTable<Application, JumpList> lists = new();

    private static readonly Guid CLSID_DestinationList = new("77F10CF0-3DB5-4966-B520-B7C54FD35ED6");
    private static readonly Guid CLSID_EnumerableObjectCollection = new("2D3468C1-36A7-43B6-AC24-D3F02FD9607A");
    private static readonly Guid CLSID_ShellLink = new("00021401-0000-0000-C000-000000000046");
    private static readonly Guid IID_IObjectArray = typeof(IObjectArray).GUID;
    private static readonly Guid IID_IShellLinkW = typeof(IShellLinkW).GUID;
    private static readonly PROPERTYKEY PKEY_Title = new() { fmtid = new("F29F85E0-4FF9-1068-AB91-08002B27B3D9"), pid = 2 };

    public List<JumpItem> JumpItems { get; } = new();

    public event EventHandler<JumpItemsRejectedEventArgs>? JumpItemsRejected;

    public event EventHandler<JumpItemsRemovedEventArgs>? JumpItemsRemovedByUser;

    public static JumpList? GetJumpList(Application application) =>
        lists.TryGetValue(application, out var list) ? list : null;

    /// <summary>
    /// A null list detaches the current one and clears the taskbar jump list.
    /// </summary>
    public static void SetJumpList(Application application, JumpList? value)
    {
        lists.Remove(application);
        if (value is null)
        {
            new JumpList().Apply();
            return;
        }

        lists.Add(application, value);
    }

    /// <summary>
    /// Replaces the shell's list with JumpItems, grouped by CustomCategory in first-seen order;
    /// items without a category go to the tasks. Items matching a destination the user removed
    /// are rejected, and a category the shell refuses rejects its items.
    /// </summary>
    public void Apply()
    {
        var destinations = (ICustomDestinationList)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID_DestinationList)!)!;
        destinations.BeginList(out _, IID_IObjectArray, out var removedObject);

        var removed = ReadTasks((IObjectArray)removedObject);
        var rejected = new List<JumpItem>();
        var reasons = new List<JumpItemRejectionReason>();

        foreach (var category in JumpItems.GroupBy(item => item.CustomCategory))
        {
            var collection = (IObjectCollection)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID_EnumerableObjectCollection)!)!;
            var added = new List<JumpItem>();
            foreach (var item in category)
            {
                if (item is not JumpTask task || removed.Any(r => r.Arguments == task.Arguments && r.Title == task.Title))
                {
                    rejected.Add(item);
                    reasons.Add(item is JumpTask ? JumpItemRejectionReason.RemovedByUser : JumpItemRejectionReason.InvalidItem);
                    continue;
                }

                collection.AddObject(CreateShellLink(task));
                added.Add(item);
            }

            if (category.Key is null)
            {
                destinations.AddUserTasks(collection);
            }
            else if (added.Count > 0 && destinations.AppendCategory(category.Key, collection).Failed)
            {
                rejected.AddRange(added);
                reasons.AddRange(added.Select(_ => JumpItemRejectionReason.InvalidItem));
            }
        }

        destinations.CommitList();

        if (rejected.Count > 0)
            JumpItemsRejected?.Invoke(this, new JumpItemsRejectedEventArgs(rejected, reasons));
        if (removed.Count > 0)
            JumpItemsRemovedByUser?.Invoke(this, new JumpItemsRemovedEventArgs(removed.Cast<JumpItem>().ToList()));
    }

    private static object CreateShellLink(JumpTask task)
    {
        var link = (IShellLinkW)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID_ShellLink)!)!;
        link.SetPath(Environment.ProcessPath ?? string.Empty);
        link.SetArguments(task.Arguments ?? string.Empty);
        if (!string.IsNullOrEmpty(task.Description))
            link.SetDescription(task.Description);
        if (!string.IsNullOrEmpty(task.IconResourcePath))
            link.SetIconLocation(task.IconResourcePath, 0);

        // The title shown in the list is the link's title property, not its file name.
        var title = new PROPVARIANT();
        title.Anonymous.Anonymous.vt = VARENUM.VT_LPWSTR;
        var text = Marshal.StringToCoTaskMemUni(task.Title ?? string.Empty);
        try
        {
            unsafe
            {
                title.Anonymous.Anonymous.Anonymous.pwszVal = new PWSTR((char*)text);
            }
            var store = (IPropertyStore)link;
            store.SetValue(PKEY_Title, title);
            store.Commit();
        }
        finally
        {
            Marshal.FreeCoTaskMem(text);
        }

        return link;
    }

    /// <summary>
    /// Reads the title and arguments of each shell link in the array back into a JumpTask.
    /// </summary>
    private static unsafe List<JumpTask> ReadTasks(IObjectArray array)
    {
        var tasks = new List<JumpTask>();
        array.GetCount(out var count);
        var buffer = stackalloc char[1024];
        for (uint i = 0; i < count; i++)
        {
            array.GetAt(i, IID_IShellLinkW, out var item);
            if (item is not IShellLinkW link)
                continue;

            buffer[0] = '\0';
            link.GetArguments(new PWSTR(buffer), 1024);
            var task = new JumpTask { Arguments = new PWSTR(buffer).ToString() };

            ((IPropertyStore)link).GetValue(PKEY_Title, out var title);
            if (title.Anonymous.Anonymous.vt == VARENUM.VT_LPWSTR)
                task.Title = title.Anonymous.Anonymous.Anonymous.pwszVal.ToString();
            PInvoke.PropVariantClear(ref title);

            tasks.Add(task);
        }

        return tasks;
    }
}
