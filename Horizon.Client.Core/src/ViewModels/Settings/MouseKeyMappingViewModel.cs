/*
 * Keeps an editable, observable list of mouse key mappings in step with the key-mapping preference
 * service. The list is built lazily from the stored mouse mappings. Duplicate rows are flagged,
 * and each row's PropertyChanged and the list's CollectionChanged are wired to handlers here.
 * Editing a row runs a native validation and a default-mapping query, whose results are only
 * logged, and then replaces the row in place. That replacement fires CollectionChanged, which
 * writes the whole list back to the preference and rebuilds a fresh list from it; restoring
 * defaults resets the stored mouse mappings and rebuilds the same way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using Horizon.Client.SDK.NativeApi;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using Horizon.Client.Contracts;
using Horizon.Client.Models;
// ReSharper disable ExplicitCallerInfoArgument
// ReSharper disable RedundantToStringCallForValueType

using CommunityToolkit.Mvvm.Input;
using Horizon.Client.UI;

namespace Horizon.Client.ViewModels.Settings
{
    public partial class MouseKeyMappingViewModel : NavigationViewModelBase, INotifyPropertyChanged
    {
        private readonly IDialogService _dialogService;
        private readonly IViewsService _viewsService;
        private readonly IKeyMappingService _preference;
        private readonly ILogger _logger;
        private DialogCloseToken _contentDialogCloseToken;
        #region ViewModel initialization
        /// <summary>
        /// Backing store for MouseMappingRows; null until the getter first runs, then swapped for a
        /// new collection by each rebuild.
        /// </summary>
        private ObservableCollection<KeyMapping> _mouseMappingRows;

        public MouseKeyMappingViewModel(IDialogService dialogService, IViewsService viewsService, IKeyMappingService preference, ILoggerService logger)
        {
            _logger = logger.GetLogger<MouseKeyMappingViewModel>();
            _logger.For().Debug("Entering MouseKeyMappingViewModel constructor in MouseKeyMappingViewModel.cs");
            _dialogService = dialogService;
            _viewsService = viewsService;
            _preference = preference;
        }
        #endregion
        #region Properties 
        public ObservableCollection<KeyMapping> MouseMappingRows
        {
            get
            {
                // The first read builds the list; InitializeKeyMappings also assigns it through
                // the setter, so PropertyChanged fires from inside this getter and the assignment
                // here stores the same instance again.
                if (_mouseMappingRows == null)
                {
                    _mouseMappingRows = InitializeKeyMappings(KeyMappingDefs.MappingType.Mouse, _preference.Mouse);
                }
                _logger.For().Debug($"Accessing {nameof(MouseMappingRows)} getter in {nameof(MouseKeyMappingViewModel)}.cs. Value: {_mouseMappingRows.Count} items");
                return _mouseMappingRows;
            }
            set
            {
                _logger.For().Debug($"Accessing {nameof(MouseMappingRows)} setter in {nameof(MouseKeyMappingViewModel)}.cs. New Value: {value?.Count ?? 0} items");
                // Reference comparison, so assigning the collection already held raises no
                // notification.
                if (_mouseMappingRows != value)
                {
                    _mouseMappingRows = value;
                    OnPropertyChanged(nameof(MouseMappingRows));
                }
            }
        }
        #endregion
        #region Commands

        /// <summary>
        /// CommunityToolkit generates a RestoreDefaultsCommand that passes the mapping type as its
        /// parameter; any type other than Mouse does nothing.
        /// </summary>
        [RelayCommand]
        private void RestoreDefaults(KeyMappingDefs.MappingType mappingType)
        {
            _logger.For().Debug($"Entering {nameof(RestoreDefaults)} in {nameof(MouseKeyMappingViewModel)}.cs. MappingType: {mappingType}");
            if (mappingType == KeyMappingDefs.MappingType.Mouse)
            {
                _preference.ResetMouse();
                FetchLatestKeyMappings(KeyMappingDefs.MappingType.Mouse);
                // The rebuild always assigns a new collection, so the setter has already notified
                // and this raises the notification a second time.
                OnPropertyChanged(nameof(MouseMappingRows));
            }
        }
        #endregion

        #region Private

        /// <summary>
        /// Wraps each source mapping in a new KeyMapping built from it, then flags duplicates,
        /// wires the handlers and publishes the list through the property.
        /// </summary>
        private ObservableCollection<KeyMapping> InitializeKeyMappings(KeyMappingDefs.MappingType keyMapType, IEnumerable<KeyMapping> sourceMappings)
        {
            _logger.For().Debug($"Entering {nameof(InitializeKeyMappings)} in {nameof(MouseKeyMappingViewModel)}.cs. KeyMapType: {keyMapType}");
            var keyMappings = new ObservableCollection<KeyMapping>(sourceMappings.Select(mapping =>
            {
                var newKeyMapping = new KeyMapping(mapping);
                // AttachEventHandlers removes and re-adds this subscription, leaving one handler
                // per row.
                newKeyMapping.PropertyChanged += KeyboardPropertyChanged;
                return newKeyMapping;
            }));

            MarkDuplicates(keyMappings);
            AttachEventHandlers(keyMappings, keyMapType);
            AssignKeyMappingsToProperty(keyMapType, keyMappings);

            return keyMappings;
        }

        /// <summary>
        /// Rebuilds the rows from the preference's current mouse mappings; unlike
        /// InitializeKeyMappings it holds the objects the preference yields instead of constructing
        /// new ones.
        /// </summary>
        private void FetchLatestKeyMappings(KeyMappingDefs.MappingType keyMapType)
        {
            _logger.For().Debug($"Entering {nameof(FetchLatestKeyMappings)} in {nameof(MouseKeyMappingViewModel)}.cs. KeyMapType: {keyMapType}");
            // Step 1: Fetch Key Mappings
            var keyMappings = FetchKeyMappingsByType(keyMapType);
            // Step 2: Mark Duplicates
            MarkDuplicates(keyMappings);
            // Step 3: Attach Event Handlers
            AttachEventHandlers(keyMappings, keyMapType);
            // Step 4: Assign KeyMappings to Property
            AssignKeyMappingsToProperty(keyMapType, keyMappings);
        }

        private ObservableCollection<KeyMapping> FetchKeyMappingsByType(KeyMappingDefs.MappingType keyMapType)
        {
            _logger.For().Debug($"Entering {nameof(FetchKeyMappingsByType)} in {nameof(MouseKeyMappingViewModel)}.cs. KeyMapType: {keyMapType}");
            // Only Mouse is supported; any other type throws ArgumentOutOfRangeException.
            return keyMapType switch
            {
                KeyMappingDefs.MappingType.Mouse => new ObservableCollection<KeyMapping>(_preference.Mouse),
                _ => throw new ArgumentOutOfRangeException(nameof(keyMapType), keyMapType, null)
            };
        }

        private void MarkDuplicates(ObservableCollection<KeyMapping> keyMappings)
        {
            _logger.For().Debug($"Entering {nameof(MarkDuplicates)} in {nameof(MouseKeyMappingViewModel)}.cs. KeyMappings Count: {keyMappings.Count}");
            // Grouping uses KeyMapping's default equality, so which rows count as duplicates
            // depends on how KeyMapping defines Equals and GetHashCode. Only each group's key, the
            // first row met in that group, is flagged: with three equal rows, one gets
            // IsDuplicated and two do not. Flags are only set here, never cleared.
            var duplicatedGroups = keyMappings
                .GroupBy(x => x)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key);

            foreach (var duplicate in duplicatedGroups)
            {
                duplicate.IsDuplicated = true;
            }
        }

        private void AttachEventHandlers(ObservableCollection<KeyMapping> keyMappings, KeyMappingDefs.MappingType keyMapType)
        {
            _logger.For().Debug($"Entering {nameof(AttachEventHandlers)} in {nameof(MouseKeyMappingViewModel)}.cs. KeyMapType: {keyMapType}, KeyMappings Count: {keyMappings.Count}");
            foreach (var keyMapping in keyMappings)
            {
                // Removing before adding keeps exactly one subscription even for rows that are
                // already wired, as rows created in InitializeKeyMappings are.
                keyMapping.PropertyChanged -= KeyboardPropertyChanged;
                keyMapping.PropertyChanged += KeyboardPropertyChanged;
            }

            if (keyMapType == KeyMappingDefs.MappingType.Mouse)
            {
                // Any change to the list, including the row replacement in MappingPropertyChanged,
                // therefore saves and rebuilds; each rebuild makes a new list and wires it here
                // again.
                keyMappings.CollectionChanged += CollectionChangedForMouse;
            }
        }

        private void AssignKeyMappingsToProperty(KeyMappingDefs.MappingType keyMapType, ObservableCollection<KeyMapping> keyMappings)
        {
            _logger.For().Debug($"Entering {nameof(AssignKeyMappingsToProperty)} in {nameof(MouseKeyMappingViewModel)}.cs. KeyMapType: {keyMapType}, KeyMappings Count: {keyMappings.Count}");
            switch (keyMapType)
            {
                case KeyMappingDefs.MappingType.Mouse:
                    // Goes through the setter so bindings are told about the new list.
                    MouseMappingRows = keyMappings;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(keyMapType), keyMapType, null);
            }
        }

        /// <summary>
        /// Runs on any add, remove, replace or move in a mouse list. It saves the whole list as the
        /// new mouse preference and then rebuilds MouseMappingRows from that preference, so after
        /// one row edit the view is bound to a fresh collection.
        /// </summary>
        private void CollectionChangedForMouse(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            _logger.For().Debug("Entering CollectionChangedForMouse in MouseKeyMappingViewModel.cs");
            // The sender is the list this handler was attached to.
            var collection = sender as ObservableCollection<KeyMapping>;
            _preference.Mouse = collection.ToList();
            FetchLatestKeyMappings(KeyMappingDefs.MappingType.Mouse);
            OnPropertyChanged(nameof(MouseMappingRows));
        }

        private void KeyboardPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _logger.For().Debug($"Entering {nameof(KeyboardPropertyChanged)} in {nameof(MouseKeyMappingViewModel)}.cs. PropertyName: {e.PropertyName}");
            // Events from senders that are not KeyMapping are ignored; the row's own Type picks
            // which list it is looked up in.
            var keyMapping = sender as KeyMapping;
            if (keyMapping == null)
            {
                return;
            }

            MappingPropertyChanged(sender, e, keyMapping.Type);
        }

        private unsafe void MappingPropertyChanged(object sender, PropertyChangedEventArgs e, KeyMappingDefs.MappingType mappingType)
        {
            _logger.For().Debug($"Entering {nameof(MappingPropertyChanged)} in {nameof(MouseKeyMappingViewModel)}.cs. MappingType: {mappingType}, PropertyName: {e.PropertyName}");
            var keyMapping = sender as KeyMapping;
            if (keyMapping == null)
            {
                return;
            }

            var keyMappingRows = GetMappingRowsByType(mappingType);
            // IndexOf uses the same default equality as MarkDuplicates, so with equal rows it
            // returns the first one. A row that is no longer in the current list, such as one from
            // a list replaced by a rebuild, gives -1 and is ignored.
            int i = keyMappingRows.IndexOf(keyMapping);
            if (i == -1)
            {
                return;
            }
            _logger.For().Debug($"Found old mapping at index:{i}");

            try
            {
                // validate the mapping string
                var newMapping = new HzKeyMappingData { fromHost = Marshal.StringToHGlobalAnsi(keyMapping.HostMappingInfo.MappingString), toGuest = Marshal.StringToHGlobalAnsi(keyMapping.GuestMappingInfo.MappingString) };
                var mappingPtr = Marshal.AllocHGlobal(Marshal.SizeOf(newMapping));
                Marshal.StructureToPtr(newMapping, mappingPtr, true);
                var validateResult = HzKeyMapping.Validate(mappingPtr);
                _logger.For().Debug($"Validate result:{validateResult}");
                Marshal.FreeHGlobal(mappingPtr);
                Marshal.FreeHGlobal(newMapping.fromHost);
                Marshal.FreeHGlobal(newMapping.toGuest);

                // Capacity of the buffer handed to GetDefault; its address is passed as well, and
                // the code reads it back afterwards as the number of entries available.
                var count = 1000;

                // init data struct to get key mappings
                HzKeyMappingData[] srcArray = new HzKeyMappingData[count];
                var size = Marshal.SizeOf(typeof(HzKeyMappingData));
                // One contiguous block of count structs, each slot filled by marshalling an empty
                // HzKeyMappingData; slot j starts at base + j * size, so if size were 16, slot 2
                // would sit at offset 32.
                var allocHGlobal = Marshal.AllocHGlobal(size * srcArray.Length);
                for (int j = 0; j < srcArray.Length; j++)
                {
                    srcArray[j] = new HzKeyMappingData();
                    var ptr = new IntPtr(allocHGlobal.ToInt64() + j * size);
                    Marshal.StructureToPtr(srcArray[j], ptr, false);
                }
                var getDefaultResult = HzKeyMapping.GetDefault(allocHGlobal, (IntPtr)(&count));
                _logger.For().Debug($"GetDefault result:{getDefaultResult}");

                // get data count to get key mappings
                var availableMappingCount = *(int*)(IntPtr)(&count);
                _logger.For().Debug($"GetDefault count:{availableMappingCount}");

                // get key mappings by step
                for (int index = 0; index < availableMappingCount; index++)
                {
                    // Pointer arithmetic on HzKeyMappingData* steps by whole structs, matching the
                    // slot layout above; the default strings are only logged.
                    HzKeyMappingData* data = (HzKeyMappingData*)allocHGlobal + index;
                    var hostMapping = Marshal.PtrToStringAnsi(data->fromHost);
                    var guestMapping = Marshal.PtrToStringAnsi(data->toGuest);
                    _logger.For().Debug($"Default mapping {index} --> fromHost:{hostMapping} toGuest:{guestMapping}");
                }

                Marshal.FreeHGlobal(allocHGlobal);
            }
            catch (BadImageFormatException argumentException)
            {
                // .NET throws BadImageFormatException when a native library can't be loaded for
                // the process architecture; here it is logged and the row replacement below still
                // runs. Other exceptions propagate and skip it.
                _logger.For().Warn("BadImageFormatException --> An error occurred in validate: " + argumentException.Message);
            }
            finally
            {
                _logger.For().Debug("Enter finally!");
            }

            // Replacing the row with a new KeyMapping built from the edited values raises a
            // Replace CollectionChanged, which makes CollectionChangedForMouse save and rebuild.
            // The new object has no PropertyChanged handler until that rebuild attaches one.
            keyMappingRows[i] = new KeyMapping(keyMapping.Enabled, keyMapping.HostMappingInfo.MappingString, keyMapping.GuestMappingInfo.MappingString);

        }

        private ObservableCollection<KeyMapping> GetMappingRowsByType(KeyMappingDefs.MappingType mappingType)
        {
            _logger.For().Debug($"Entering {nameof(GetMappingRowsByType)} in {nameof(MouseKeyMappingViewModel)}.cs. MappingType: {mappingType}");
            // Reads through the property, so the list is built first if it does not exist yet.
            return mappingType switch
            {
                KeyMappingDefs.MappingType.Mouse => MouseMappingRows,
                _ => throw new ArgumentOutOfRangeException(nameof(mappingType), mappingType, null)
            };
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Logs at debug and info level, then notifies subscribers; with no subscribers nothing is
        /// raised.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            _logger.For().Debug($"Entering {nameof(OnPropertyChanged)} in {nameof(MouseKeyMappingViewModel)}.cs for property: {propertyName}");
            _logger.For().Info($"Property changed: {propertyName}");
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    #endregion
}
