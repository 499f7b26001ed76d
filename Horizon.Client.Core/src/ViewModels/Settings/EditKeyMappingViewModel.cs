/*
 * Drives the add/edit keyboard mapping dialog. On open, a "SelectedRow" parameter selects Edit
 * mode: the row's original strings are saved, split into modifiers and a main key, and rewritten
 * from " - " to "+" separators; otherwise Add mode only sets the button text.
 * ValidateKeyMapCombination marshals a host/guest pair to unmanaged memory for the native
 * validator. ProcessKeyMapping adds an entry, while UpdateKeyMapping needs the Prev strings
 * captured at open time to find the entry it replaces. The setters raise change notifications only
 * on a real change.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Core.Models;
using Horizon.Client.Extensions;
using Horizon.Client.Models;
using static Horizon.Client.Models.KeyMappingDefs;
using Horizon.Client.SDK;
using Horizon.Client.SDK.NativeApi;
using Horizon.Client.UI;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels.Settings;

public partial class EditKeyMappingViewModel : IDialogAware, INotifyPropertyChanged
{
    /// <summary>
    /// Set by OnDialogOpened: Edit when a row was passed in, Add otherwise.
    /// </summary>
    public enum EditKeyMappingMode
    {
        Add,
        Edit,
    }

    /// <summary>
    /// Separator of the normalized combination strings shown for editing, as in "Ctrl+Alt+Delete".
    /// </summary>
    public const string AddKeySeparator = "+";

    private readonly IKeyMappingContext _keyMappingContext;
    private string _hostDisplayString;
    private string _guestDisplayString;
    private readonly ILogger _logger;
    private readonly IHorizonKeyMapping _horizonKeyMapping;
    private string _actionButtonText;

    public EditKeyMappingViewModel(IKeyMappingContext keyMappingContext, IHorizonKeyMapping horizonKeyMapping, ILogger<EditKeyMappingViewModel> logger)
    {
        _keyMappingContext = keyMappingContext;
        _horizonKeyMapping = horizonKeyMapping;
        _logger = logger;
        _logger.For("ctor").Debug("Entering EditKeyMappingViewModel constructor in EditKeyMappingViewModel.cs");
    }

    public ObservableCollection<ModifierKey> HostModifierKeys { get; }
    public ObservableCollection<ModifierKey> GuestModifierKeys { get; }
    public ObservableCollection<ScanCodesKey> HostMachineKeySet { get; }
    public ObservableCollection<ScanCodesKey> GuestMachineKeySet { get; }

    public ObservableCollection<string> SelectedHostModifierKeys { get; }
    public ObservableCollection<string> SelectedGuestModifierKeys { get; }

    /// <summary>
    /// Filled only in Edit mode with every part of the selected row except the last; cleared first
    /// so reopening the dialog does not pile up entries.
    /// </summary>
    public List<string> InitialHostModifiers { get; set; } = [];
    public List<string> InitialGuestModifiers { get; set; } = [];
    /// <summary>
    /// Main key of the selected row, taken as the last "+"-separated part of the normalized string;
    /// Add mode leaves it as it was.
    /// </summary>
    public string InitialHostKey { get; set; }
    public string InitialGuestKey { get; set; }
    public EditKeyMappingMode Mode { get; set; }
    public string HostKeyCombinationString
    {
        get
        {
            _logger.For("HostKeyCombinationString").Debug($"Accessing {nameof(HostKeyCombinationString)} getter in {nameof(EditKeyMappingViewModel)}.cs. Value: {_hostDisplayString}");
            return _hostDisplayString;
        }
        set
        {
            _logger.For("HostKeyCombinationString").Debug($"Accessing {nameof(HostKeyCombinationString)} setter in {nameof(EditKeyMappingViewModel)}.cs. New Value: {value}");
            // Plain string equality means PropertyChanged fires only on a real change, though the
            // debug log still runs on every get and set.
            if (_hostDisplayString != value)
            {
                _hostDisplayString = value;
                OnPropertyChanged(nameof(HostKeyCombinationString));
            }
        }
    }

    public string GuestKeyCombinationString
    {
        get
        {
            _logger.For("GuestKeyCombinationString").Debug($"Accessing {nameof(GuestKeyCombinationString)} getter in {nameof(EditKeyMappingViewModel)}.cs. Value: {_guestDisplayString}");
            return _guestDisplayString;
        }
        set
        {
            _logger.For("GuestKeyCombinationString").Debug($"Accessing {nameof(GuestKeyCombinationString)} setter in {nameof(EditKeyMappingViewModel)}.cs. New Value: {value}");
            if (_guestDisplayString != value)
            {
                _guestDisplayString = value;
                OnPropertyChanged(nameof(GuestKeyCombinationString));
            }
        }
    }

    /// <summary>
    /// Original " - "-separated strings of the row being edited, saved before normalization;
    /// UpdateKeyMapping passes them as the old key so the context can find the entry.
    /// </summary>
    public string PrevHostDisplayString { get; set; }
    public string PrevGuestDisplayString { get; set; }
    public string ActionButtonText
    {
        get { return _actionButtonText; }
        set
        {
            if (_actionButtonText != value)
            {
                _actionButtonText = value;
                OnPropertyChanged(nameof(ActionButtonText));
            }
        }
    }

    public void ProcessKeyMapping(string hostDisplayString, string guestDisplayString)
    {
        _logger.For(nameof(ProcessKeyMapping)).Debug($"Entering {nameof(ProcessKeyMapping)} in {nameof(EditKeyMappingViewModel)}.cs. Host: {hostDisplayString}, Guest: {guestDisplayString}");
        // Adds a new entry through the shared context; this is the Add-mode path.
        _keyMappingContext.AddKeyboardKeyMapping(hostDisplayString, guestDisplayString);
    }

    public void UpdateKeyMapping(string hostDisplayString, string guestDisplayString)
    {
        _logger.For(nameof(UpdateKeyMapping)).Debug($"Entering {nameof(UpdateKeyMapping)} in {nameof(EditKeyMappingViewModel)}.cs. Host: {hostDisplayString}, Guest: {guestDisplayString}");
        // The Prev values are set only in OnDialogOpened's Edit branch, so this expects the dialog
        // to have been opened with a selected row.
        _keyMappingContext.UpdateKeyboardKeyMapping(PrevHostDisplayString, PrevGuestDisplayString, hostDisplayString, guestDisplayString);
    }

    public bool ValidateKeyMapCombination(string hostMappingString, string guestMappingString)
    {
        _logger.For(nameof(ValidateKeyMapCombination)).Debug($"Entering {nameof(ValidateKeyMapCombination)} in {nameof(EditKeyMappingViewModel)}.cs. Host: {hostMappingString}, Guest: {guestMappingString}");
        new KeyMapping(true, hostMappingString, guestMappingString);
        // Each string is copied to unmanaged memory as ANSI bytes, and the struct holding the two
        // pointers is copied into its own block, because the native validator takes a pointer to
        // that struct.
        var data = new HzKeyMappingData { fromHost = Marshal.StringToHGlobalAnsi(hostMappingString), toGuest = Marshal.StringToHGlobalAnsi(guestMappingString) };
        var dataPtr = Marshal.AllocHGlobal(Marshal.SizeOf<HzKeyMappingData>(data));
        Marshal.StructureToPtr(data, dataPtr, true);
        var validationResult = _horizonKeyMapping.Validate(dataPtr);
        // The struct block is freed first, then the two strings it pointed to; StringToHGlobalAnsi
        // allocates with AllocHGlobal, so FreeHGlobal is the matching release for all three.
        Marshal.FreeHGlobal(dataPtr);
        Marshal.FreeHGlobal(data.fromHost);
        Marshal.FreeHGlobal(data.toGuest);
        _logger.For(nameof(ValidateKeyMapCombination)).Debug($"Validation result: {validationResult}");
        // The native call returns 0 for an accepted combination; any other code counts as
        // rejected.
        return validationResult == 0;
    }

    /// <summary>
    /// IDialogAware hosts subscribe to this to close the dialog; Cancel raises it with
    /// DialogResult.None.
    /// </summary>
    public event Action<DialogResult> RequestClose;

    private void CloseContentDialog()
    {
        _logger.For(nameof(CloseContentDialog)).Debug($"Entering CloseContentDialog in EditKeyMappingViewModel.cs");
        RequestClose?.Invoke(DialogResult.None);
    }

    [RelayCommand]
    public void Cancel()
    {
        _logger.For(nameof(Cancel)).Debug($"Entering Cancel in EditKeyMappingViewModel.cs");
        RequestClose?.Invoke(DialogResult.None);
    }

    public bool CanCloseDialog()
    {
        _logger.For(nameof(CanCloseDialog)).Debug($"Entering CanCloseDialog in EditKeyMappingViewModel.cs");
        // Closing is never blocked.
        return true;
    }

    public void OnDialogClosed(DialogResult result)
    {
        _logger.For(nameof(OnDialogClosed)).Debug($"Entering {nameof(OnDialogClosed)} in {nameof(EditKeyMappingViewModel)}.cs. Result: {result}");
    }

    public void OnDialogOpened(Prism.Services.Dialogs.IDialogParameters parameters)
    {
        _logger.For(nameof(OnDialogOpened)).Debug("Entering OnDialogOpened in EditKeyMappingViewModel.cs");
        // Edit mode is chosen only when the caller passes a row under "SelectedRow"; null
        // parameters fall through to Add mode.
        if (parameters != null && parameters.ContainsKey("SelectedRow"))
        {
            _logger.For(nameof(OnDialogOpened)).Debug($"Entering {nameof(OnDialogOpened)} in {nameof(EditKeyMappingViewModel)}.cs. Parameters: {parameters}");
            Mode = EditKeyMappingMode.Edit;

            ActionButtonText = Resources.KeyMappings_EditKeyboardMapping_UpdateButton_Text;
            var selectedKeyMapping = parameters.GetValue<KeyMapping>("SelectedRow");
            // Both Prev values keep the row's text before conversion to the "+" form.
            PrevHostDisplayString = selectedKeyMapping.HostKeyCombinationString;
            PrevGuestDisplayString = selectedKeyMapping.GuestDisplayString;

            InitialHostModifiers.Clear();
            // For example, "Ctrl - Alt - Delete" yields Ctrl and Alt, and Delete is left as the
            // main key.
            foreach (var modifier in ParseModifiers(selectedKeyMapping.HostKeyCombinationString, " - "))
            {
                InitialHostModifiers.Add(modifier);
            }

            InitialGuestModifiers.Clear();
            foreach (var modifier in ParseModifiers(selectedKeyMapping.GuestDisplayString, " - "))
            {
                InitialGuestModifiers.Add(modifier);
            }

            // The same example becomes "Ctrl+Alt+Delete"; blank parts are dropped.
            HostKeyCombinationString = NormalizeKeyCombinationString(selectedKeyMapping.HostKeyCombinationString, " - ", AddKeySeparator);
            GuestKeyCombinationString = NormalizeKeyCombinationString(selectedKeyMapping.GuestDisplayString, " - ", AddKeySeparator);

            // These read the normalized strings assigned just above, which is why the "+"
            // separator is used here; the example gives Delete.
            InitialHostKey = GetMainKeyFromCombinationString(HostKeyCombinationString, AddKeySeparator);
            InitialGuestKey = GetMainKeyFromCombinationString(GuestKeyCombinationString, AddKeySeparator);

            _logger.For(nameof(OnDialogOpened)).Debug(
                $"Dialog initialized with SelectedRow: Host={HostKeyCombinationString}, Guest={GuestKeyCombinationString}");
        }
        else
        {
            _logger.For(nameof(OnDialogOpened)).Debug("Entering OnDialogOpened in EditKeyMappingViewModel.cs. Add button Clicked");
            Mode = EditKeyMappingMode.Add;
            ActionButtonText = Resources.KeyMappings_EditKeyboardMapping_AddButton_Text;
        }

        // The explicit return ends the method body before the local iterator that follows.
        return;

        IEnumerable<string> ParseModifiers(string keyCombo, string keySeparator)
        {
            if (string.IsNullOrWhiteSpace(keyCombo))
                yield break;

            // RemoveEmptyEntries drops empty pieces from leading or doubled separators; a combo
            // with one part therefore yields no modifiers.
            var parts = keyCombo.Split(keySeparator, StringSplitOptions.RemoveEmptyEntries);

            // Ignore the last part, which is assumed to be the main key
            int count = parts.Length;
            for (int i = 0; i < count - 1; i++)
            {
                var part = parts[i].Trim();
                if (!string.IsNullOrEmpty(part))
                    yield return part;
            }
        }
    }

    /// <summary>
    /// Splits on the input separator, trims each part, drops empty ones and rejoins with the output
    /// separator; null or whitespace input returns an empty string.
    /// </summary>
    private string NormalizeKeyCombinationString(string keyCombo, string inseparator, string outseparator)
    {
        if (string.IsNullOrWhiteSpace(keyCombo))
            return string.Empty;

        var parts = keyCombo.Split(inseparator, StringSplitOptions.RemoveEmptyEntries);
        var trimmed = parts
            .Select(p => p.Trim())
            .Where(p => !string.IsNullOrEmpty(p));

        return string.Join(outseparator, trimmed);
    }

    private string GetMainKeyFromCombinationString(string modifierKeyCombinationString, string keySeparator)
    {
        if (string.IsNullOrWhiteSpace(modifierKeyCombinationString))
            return string.Empty;

        // If no separator is present, the whole trimmed string counts as the main key.
        var parts = modifierKeyCombinationString.Split(keySeparator, StringSplitOptions.RemoveEmptyEntries);
        // Reached when the string consists only of separators, such as "+".
        if (parts.Length == 0)
            return string.Empty;

        return parts[parts.Length - 1].Trim();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string name)
    {
        // Each raise is logged at debug level before listeners are called.
        _logger.For(nameof(OnPropertyChanged)).Debug($"Entering {nameof(OnPropertyChanged)} in {nameof(EditKeyMappingViewModel)}.cs for property: {name}");
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
