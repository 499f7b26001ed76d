/*
 * Presents the application shortcut key mappings as an observable list for a settings view and
 * keeps that list in step with the key mapping service. Rows are built lazily on the first read of
 * HorizonShortcutsRows. Row property changes and collection changes are hooked, so an edit
 * replaces the row, writes the whole list back to the service and rebuilds the rows from it.
 * Restoring defaults resets the service and runs the same rebuild. When a row changes, its strings
 * also go to a native validation call, and the native default mappings are read; both results are
 * only logged.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.UI;
using Horizon.Client.ViewModels.Settings;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Models;
using Horizon.Client.SDK.NativeApi;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Horizon.Client.ViewModels.Settings
{
    public partial class HorizonShortcutsKeyMappingViewModel : NavigationViewModelBase, IKeyMappingContext, INotifyPropertyChanged
    {
        private readonly IDialogService _dialogService;
        private readonly IViewsService _viewsService;
        private readonly IKeyMappingService _preference;
        private readonly ILogger _logger;

        // Field to store the token for closing the active content displayed in a dialog.
        // This token may be null if no content is currently being displayed in a dialog.
        private DialogCloseToken? _contentDialogCloseToken;

        /// <summary>
        /// Backing field for HorizonShortcutsRows. It stays null until the getter first runs, and
        /// that first read triggers the initial load.
        /// </summary>
        private ObservableCollection<KeyMapping>? _horizonShortcutsRows;

        /// <summary>
        /// Keeps the injected services and asks the logger service for a logger typed to this
        /// class. No mappings are loaded here.
        /// </summary>
        public HorizonShortcutsKeyMappingViewModel(IDialogService dialogService, IViewsService viewsService, IKeyMappingService preference, ILoggerService logger)
        {
            _logger = logger.GetLogger<HorizonShortcutsKeyMappingViewModel>();
            _dialogService = dialogService;
            _viewsService = viewsService;
            _preference = preference;
        }

        public ObservableCollection<KeyMapping> HorizonShortcutsRows
        {

            get
            {
                // The first read builds the rows. InitializeKeyMappings already assigns them
                // through the setter, so the ??= then stores the same instance it returned.
                _horizonShortcutsRows ??= InitializeKeyMappings(KeyMappingDefs.MappingType.Application, _preference.Application);
                // Invoked for debugging purposes
                _logger.For().Debug($"Accessing {nameof(HorizonShortcutsRows)} getter in {nameof(HorizonShortcutsKeyMappingViewModel)}.cs. Value: {_horizonShortcutsRows.Count} items");
                return _horizonShortcutsRows;
            }
            set
            {
                _logger.For().Debug($"Accessing {nameof(HorizonShortcutsRows)} setter in {nameof(HorizonShortcutsKeyMappingViewModel)}.cs. New Value: {value?.Count ?? 0} items");

                // This is a reference comparison. Assigning the same collection raises no
                // notification, while any new collection does, even a rebuilt one with equal
                // contents.
                if (_horizonShortcutsRows != value)
                {
                    _horizonShortcutsRows = value;
                    OnPropertyChanged(nameof(HorizonShortcutsRows));
                }
            }
        }

        /// <summary>
        /// The RelayCommand attribute makes the toolkit generate a command for this method, taking
        /// the mapping type as its parameter.
        /// </summary>
        [RelayCommand]
        private void RestoreDefaults(KeyMappingDefs.MappingType mappingType)
        {

            _logger.For().Debug($"Entering {nameof(RestoreDefaults)} in {nameof(HorizonShortcutsKeyMappingViewModel)}.cs. MappingType: {mappingType}");
            _logger.For().Info($"Entering {nameof(RestoreDefaults)}");

            // Only the application type is handled. Any other value resets nothing and raises no
            // notification.
            if (mappingType == KeyMappingDefs.MappingType.Application)
            {
                _preference.ResetApplicationShortcuts();
                // After the reset, the rows are rebuilt from the service so the view shows the
                // reset list instead of the old rows.
                FetchLatestKeyMappings(KeyMappingDefs.MappingType.Application);
                OnPropertyChanged(nameof(HorizonShortcutsRows));
            }
        }

        public void AddKeyboardKeyMapping(string? hostDisplayString, string? guestDisplayString)
        {
            _logger.For().Debug("Adding new KeyMapping: Host = " + hostDisplayString + ", Guest = " + guestDisplayString);
            // The first constructor argument is the one filled from Enabled elsewhere in this
            // class, so new mappings start enabled. The mapping goes straight to the service;
            // HorizonShortcutsRows is not touched here and only shows it after a later rebuild.
            var data = new KeyMapping(true, hostDisplayString, guestDisplayString);
            _preference.AddKeyboardKeyMapping(data);
        }

        public void UpdateKeyboardKeyMapping(string originalHostDisplayString, string? originalGuestDisplayString, string newHostDisplayString, string? newGuestDisplayString)
        {
            // Every call throws, so callers of the context interface cannot route edits of
            // shortcut mappings through this method.
            throw new NotImplementedException("Shortcut key mappings do not support updating.");
        }

        /// <summary>
        /// Used only for the first load. Each source mapping is copied into a new KeyMapping, so at
        /// this point the rows do not share objects with the service's list, unlike in
        /// FetchLatestKeyMappings.
        /// </summary>
        private ObservableCollection<KeyMapping> InitializeKeyMappings(KeyMappingDefs.MappingType keyMapType, IEnumerable<KeyMapping> sourceMappings)
        {
            _logger.For().Debug($"Entering {nameof(InitializeKeyMappings)} in {nameof(HorizonShortcutsKeyMappingViewModel)}.cs. KeyMapType: {keyMapType}");
            var keyMappings = new ObservableCollection<KeyMapping>(sourceMappings.Select(mapping =>
            {
                var newKeyMapping = new KeyMapping(mapping);
                // The handler is subscribed here and again in AttachEventHandlers. The unsubscribe
                // there keeps each copy to a single subscription.
                newKeyMapping.PropertyChanged += KeyboardPropertyChanged;
                return newKeyMapping;
            }));

            MarkDuplicates(keyMappings);
            AttachEventHandlers(keyMappings, keyMapType);
            AssignKeyMappingsToProperty(keyMapType, keyMappings);

            return keyMappings;
        }

        /// <summary>
        /// Rebuild path used after a reset and after any collection change. It builds a fresh
        /// collection over the service's current mappings, flags duplicates, hooks events and
        /// publishes the result as HorizonShortcutsRows.
        /// </summary>
        private void FetchLatestKeyMappings(KeyMappingDefs.MappingType keyMapType)
        {
            _logger.For().Debug($"Entering {nameof(FetchLatestKeyMappings)} in {nameof(HorizonShortcutsKeyMappingViewModel)}.cs. KeyMapType: {keyMapType}");
            var keyMappings = FetchKeyMappingsByType(keyMapType);

            MarkDuplicates(keyMappings);
            AttachEventHandlers(keyMappings, keyMapType);
            AssignKeyMappingsToProperty(keyMapType, keyMappings);
        }

        private ObservableCollection<KeyMapping> FetchKeyMappingsByType(KeyMappingDefs.MappingType keyMapType)
        {
            _logger.For().Debug($"Entering {nameof(FetchKeyMappingsByType)} in {nameof(HorizonShortcutsKeyMappingViewModel)}.cs. KeyMapType: {keyMapType}");

            // Wraps the service's own KeyMapping objects without copying them, so from here on the
            // rows share objects with the service. Any type other than Application throws.
            return keyMapType switch
            {
                KeyMappingDefs.MappingType.Application => new ObservableCollection<KeyMapping>(_preference.Application),
                _ => throw new ArgumentOutOfRangeException(nameof(keyMapType), keyMapType, null)
            };
        }

        private void MarkDuplicates(ObservableCollection<KeyMapping> keyMappings)
        {
            _logger.For().Debug($"Entering {nameof(MarkDuplicates)} in {nameof(HorizonShortcutsKeyMappingViewModel)}.cs. KeyMappings Count: {keyMappings.Count}");

            // Grouping relies on KeyMapping's own equality. Each group's key is its first element,
            // so with rows A, B, A2 where A equals A2, only A gets IsDuplicated set. Flags that
            // are already true are not cleared here.
            var duplicates = keyMappings.GroupBy(x => x)
                                        .Where(g => g.Count() > 1)
                                        .Select(g => g.Key);

            foreach (var kb in duplicates) kb.IsDuplicated = true;
        }

        private void AttachEventHandlers(ObservableCollection<KeyMapping> keyMappings, KeyMappingDefs.MappingType keyMapType)
        {
            _logger.For().Debug($"Entering {nameof(AttachEventHandlers)} in {nameof(HorizonShortcutsKeyMappingViewModel)}.cs. KeyMapType: {keyMapType}, KeyMappings Count: {keyMappings.Count}");

            foreach (var kb in keyMappings)
            {
                // Removing before adding means a row passed through here several times still calls
                // KeyboardPropertyChanged only once per change.
                kb.PropertyChanged -= KeyboardPropertyChanged;
                kb.PropertyChanged += KeyboardPropertyChanged;
            }

            if (keyMapType == KeyMappingDefs.MappingType.Application)
            {
                // From here on, any add, remove, move or replace in the collection persists the
                // list and triggers a rebuild.
                keyMappings.CollectionChanged += CollectionChangedForApplication;
            }
        }

        private void AssignKeyMappingsToProperty(KeyMappingDefs.MappingType keyMapType, ObservableCollection<KeyMapping> keyMappings)
        {
            _logger.For().Debug($"Entering {nameof(AssignKeyMappingsToProperty)} in {nameof(HorizonShortcutsKeyMappingViewModel)}.cs. KeyMapType: {keyMapType}, KeyMappings Count: {keyMappings.Count}");

            switch (keyMapType)
            {
                case KeyMappingDefs.MappingType.Application:
                    // Goes through the setter, so PropertyChanged fires when this collection
                    // instance differs from the current one.
                    HorizonShortcutsRows = keyMappings;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(keyMapType), keyMapType, null);
            }
        }

        /// <summary>
        /// Writes the whole list back to the service as the new application mappings, then rebuilds
        /// from the service, so the rows always come from the service. The row replacement at the
        /// end of MappingPropertyChanged arrives here as a Replace change.
        /// </summary>
        private void CollectionChangedForApplication(object? sender, NotifyCollectionChangedEventArgs e)
        {
            _logger.For().Debug("Entering CollectionChangedForApplication in HorizonShortcutsKeyMappingViewModel.cs");
            var keyMaps = sender as ObservableCollection<KeyMapping>;
            _preference.Application = keyMaps!.ToList();
            FetchLatestKeyMappings(KeyMappingDefs.MappingType.Application);
            OnPropertyChanged(nameof(HorizonShortcutsRows));
        }

        private void KeyboardPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            _logger.For().Debug($"Entering {nameof(KeyboardPropertyChanged)} in {nameof(HorizonShortcutsKeyMappingViewModel)}.cs. PropertyName: {e.PropertyName}");
            // Senders that are not a KeyMapping are ignored. The row's own Type decides which
            // collection it is looked up in.
            if (sender is not KeyMapping keyMap) return;
            MappingPropertyChanged(sender, e, keyMap.Type);
        }

        private void MappingPropertyChanged(object? sender, PropertyChangedEventArgs e, KeyMappingDefs.MappingType mappingType)
        {
            _logger.For().Debug($"Entering {nameof(MappingPropertyChanged)} in {nameof(HorizonShortcutsKeyMappingViewModel)}.cs. MappingType: {mappingType}, PropertyName: {e.PropertyName}");
            if (sender is not KeyMapping keyMap) return;

            // At the end, the row is replaced at the same index with a fresh KeyMapping built from
            // its enabled state and strings. That raises a Replace collection change, which
            // persists the list and rebuilds it.
            var mappingRows = GetMappingRowsByType(mappingType);

            // Find the index of the keyboard mapping in the collection
            var index = mappingRows.IndexOf(keyMap);
            // IndexOf uses KeyMapping's equality. If the changed row is not in the current rows,
            // nothing is validated or replaced.
            if (index == -1) return;

            _logger.For().Debug($"Found old mapping at index: {index}");

            try
            {
                // Copies the host and guest strings to unmanaged ANSI buffers, then copies the
                // struct into its own unmanaged block so Validate receives a pointer. The result
                // is only logged and does not stop the row update.
                HzKeyMappingData mapping = new HzKeyMappingData();
                mapping.fromHost = Marshal.StringToHGlobalAnsi(keyMap.HostMappingInfo.MappingString);
                mapping.toGuest = Marshal.StringToHGlobalAnsi(keyMap.GuestMappingInfo.MappingString);

                nint mappingPtr = Marshal.AllocHGlobal(Marshal.SizeOf(mapping));
                Marshal.StructureToPtr(mapping, mappingPtr, true);

                nint result = HzKeyMapping.Validate(mappingPtr);
                _logger.For().Debug($"Validate result: {result}");

                // The struct block and both string buffers are released only after Validate
                // returns, because the native call reads through them.
                Marshal.FreeHGlobal(mappingPtr);
                Marshal.FreeHGlobal(mapping.fromHost);
                Marshal.FreeHGlobal(mapping.toGuest);

                // count is both the capacity passed to GetDefault, 1000 entries, and the slot read
                // back afterwards. For example, if 12 is read back, entries 0 to 11 are logged.
                var count = 1000;

                unsafe
                {
                    var countPtr = (nint)(&count);

                    HzKeyMappingData[] nativeDatum = new HzKeyMappingData[count]; // Initialize based on expected max size

                    int mappingStructSize = Marshal.SizeOf(typeof(HzKeyMappingData));
                    // Allocates one contiguous unmanaged block of 1000 times the struct size. The
                    // loop fills it with empty structs so the native side receives initialized
                    // entries.
                    nint nativeDatumPtr = Marshal.AllocHGlobal(mappingStructSize * nativeDatum.Length);

                    for (int i = 0; i < nativeDatum.Length; i++)
                    {
                        nativeDatum[i] = new HzKeyMappingData();
                        nint mappingStructPtr = new nint(nativeDatumPtr.ToInt64() + (i * mappingStructSize));
                        Marshal.StructureToPtr(nativeDatum[i], mappingStructPtr, false);
                    }

                    nint defaultResult = HzKeyMapping.GetDefault(nativeDatumPtr, countPtr);
                    _logger.For().Debug($"GetDefault result: {defaultResult}");

                    var defaultCount = *(int*)countPtr;
                    _logger.For().Debug($"GetDefault count: {defaultCount}");

                    for (int i = 0; i < defaultCount; i++)
                    {
                        // Pointer arithmetic on the struct type steps by whole structs. Entry i
                        // therefore sits i struct sizes from the start, matching the layout
                        // written above.
                        HzKeyMappingData* mappingDataPtr = (HzKeyMappingData*)nativeDatumPtr + i;

                        var keyFrom = Marshal.PtrToStringAnsi(mappingDataPtr->fromHost);
                        var valueTo = Marshal.PtrToStringAnsi(mappingDataPtr->toGuest);

                        _logger.For().Debug($"Default mapping {i} --> fromHost: {keyFrom}, toGuest: {valueTo}");
                    }

                    // Releases the entry block once every returned entry has been read and logged.
                    Marshal.FreeHGlobal(nativeDatumPtr);
                }
            }
            catch (BadImageFormatException badImageFormatException)
            {
                // BadImageFormatException, which .NET raises when a native image cannot be loaded,
                // is only logged as a warning, and execution continues to the row update. Any
                // other exception leaves the method before that update.
                _logger.For().Warn("BadImageFormatException --> An error occurred in validate: " + badImageFormatException.Message);
            }
            finally
            {
                _logger.For().Debug("Enter finally!");
            }

            // Update the DataGrid with the UI version of the mapping
            mappingRows[index] = new KeyMapping(keyMap.Enabled, keyMap.HostMappingInfo.MappingString, keyMap.GuestMappingInfo.MappingString);
        }

        /// <summary>
        /// Returns the live HorizonShortcutsRows, so calling this can trigger the first load. Other
        /// types throw.
        /// </summary>
        private ObservableCollection<KeyMapping> GetMappingRowsByType(KeyMappingDefs.MappingType mappingType)
        {
            _logger.For().Debug($"Entering {nameof(GetMappingRowsByType)} in {nameof(HorizonShortcutsKeyMappingViewModel)}.cs. MappingType: {mappingType}");

            return mappingType switch
            {
                KeyMappingDefs.MappingType.Application => HorizonShortcutsRows,

                _ => throw new ArgumentOutOfRangeException(nameof(mappingType), mappingType, null)
            };
        }

        // Event that signals a change in a property value
        public event PropertyChangedEventHandler? PropertyChanged;

        // Method to raise the PropertyChanged event
        protected virtual void OnPropertyChanged(string propertyName)
        {
            _logger.For().Debug($"Entering {nameof(OnPropertyChanged)} in {nameof(HorizonShortcutsKeyMappingViewModel)}.cs for property: {propertyName}");
            _logger.For().Info("OnPropertyChanged invoked for: " + propertyName);
            // Notifications go through the PropertyChanged event declared just above, and the
            // invoke is skipped when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
