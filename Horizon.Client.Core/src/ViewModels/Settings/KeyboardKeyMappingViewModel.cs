using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Avalonia.Controls;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.Models;
using Horizon.Client.SDK;
using Horizon.Client.SDK.NativeApi;
using Horizon.Client.UI;
using Microsoft.Extensions.Logging;
using Prism.Common;
using Prism.Events;
using Prism.Regions;
using DialogParameters = Prism.Services.Dialogs.DialogParameters;

namespace Horizon.Client.ViewModels.Settings;

public partial class KeyboardKeyMappingViewModel : NavigationViewModelBase, IKeyMappingContext, INotifyPropertyChanged
{
	private readonly IDialogService _dialogService;


	private readonly IViewsService _viewsService;
	private readonly IKeyMappingService _preference;

	private readonly ILogger _logger;
	private readonly IEventAggregator _eventAggregator;

	/// <summary>
	/// Token used to close the content dialog when it is open.
	/// </summary>
	private DialogCloseToken? _contentDialogCloseToken;

	private ObservableCollection<KeyMapping>? _keyboardMappingRows;

	private KeyMapping? _selectedKeyboardMappingRow;

	public KeyboardKeyMappingViewModel(IDialogService dialogService, IViewsService viewsService,
		IKeyMappingService preference,
		ILoggerService logger, IEventAggregator eventAggregator)
	{
		_logger = logger.GetLogger<KeyboardKeyMappingViewModel>();
		_logger?.For().Debug(
			"Entering KeyboardKeyMappingViewModel constructor in KeyboardKeyMappingViewModel.cs");

		_dialogService = dialogService;
		_viewsService = viewsService;
		_preference = preference;
		_eventAggregator = eventAggregator;
		
		// Subscribe to KeyMappingChangedEvent to refresh when mappings are changed externally
		_eventAggregator.GetEvent<KeyMappingChangedEvent>().Subscribe(() =>
		{
			_logger?.For().Debug("KeyMappingChangedEvent received, refreshing general key mappings");
			RefreshKeyboardMappings();
		}, ThreadOption.UIThread);
		
		// Subscribe to LanguageSpecificKeyMappingChangedEvent to refresh when language-specific mappings are changed
		_eventAggregator.GetEvent<LanguageSpecificKeyMappingChangedEvent>().Subscribe(() =>
		{
			_logger?.For().Debug("LanguageSpecificKeyMappingChangedEvent received, refreshing language-specific mappings");
			RefreshLanguageSpecificKeyMappings();
		}, ThreadOption.UIThread);
		
		_eventAggregator.GetEvent<CloseActiveDialogsEvent>().Subscribe(() =>
		{
			_logger?.For().Debug("CloseActiveDialogsEvent received, closing any open dialogs");
			CloseDialog();
		}, ThreadOption.UIThread);
	}

	/// <summary>
	/// Relay command handler for initiating the creation of a new key mapping entry.
	/// </summary>
	[RelayCommand]
	private async void AddNewKeyMapping()
	{
		_logger?.For().Debug("Entering AddNewKeyMapping in KeyboardKeyMappingViewModel.cs");

		// Only one close token is kept. Disposing the previous one closes any dialog still tied to
		// it before the new dialog opens.
		_contentDialogCloseToken?.Dispose();
		_contentDialogCloseToken = new DialogCloseToken();

		new EditKeyMappingViewModel(this, new HorizonKeyMapping(), new LoggerFactory().CreateLogger<EditKeyMappingViewModel>());
		DialogResult result = await _dialogService.ShowContentAsync(
			null,
			_viewsService.EditKeyMappingView,
			null,
			null,
			null,
			null,
			DialogButton.Primary,
			null,
			null,
			null,
			_contentDialogCloseToken).ConfigureAwait(true);

		// Primary and Secondary are both treated as a saved change.
		if (result == DialogResult.Primary || result == DialogResult.Secondary)
		{
			// Notify the UI that the key mappings have been updated
			OnPropertyChanged(nameof(KeyboardMappingRows));
		}
		// Runs even when the dialog was cancelled, so the rows are always reloaded from the
		// service.
		RefreshKeyboardMappings();
	}

	/// <summary>
	/// Relay command handler for deleting the currently selected keyboard key mapping.
	/// </summary>
	[RelayCommand]
	private void DeleteKeyMapping()
	{
		_logger?.For().Debug("Entering DeleteKeyMapping in KeyboardKeyMappingViewModel.cs");
		_preference.DeleteKeyMapping(SelectedKeyboardMappingRow);
		RefreshKeyboardMappings();
	}

	/// <summary>
	/// Relay command handler for restoring default keyboard mappings.
	/// </summary>
	[RelayCommand]
	private void RestoreDefaults(KeyMappingDefs.MappingType mappingType)
	{
		_logger?.For().Debug("Entering RestoreDefaults in KeyboardKeyMappingViewModel.cs");
		// Only Keyboard is handled; any other mapping type does nothing.
		switch (mappingType)
		{
			case KeyMappingDefs.MappingType.Keyboard:
				_preference.ResetKeyboard();
				RefreshKeyboardMappings();
				break;
		}
	}

	/// <summary>
	/// Asynchronously allows the user to edit an existing keyboard key mapping via a content dialog,
	/// then refreshes the mapping list upon successful completion.
	/// </summary>
	/// <param name="row">The keyboard mapping to edit.</param>
	public async Task EditKeyMappingAsync(KeyMapping row)
	{
		// Same token handling as AddNewKeyMapping: any dialog opened earlier is closed first.
		_contentDialogCloseToken?.Dispose();
		_contentDialogCloseToken = new DialogCloseToken();

		_logger?.For().Debug(
			$@"Entering {nameof(EditKeyMappingAsync)} in {nameof(KeyboardKeyMappingViewModel)}.cs for row: {row.HostKeyCombinationString} -> {row.GuestDisplayString}");

		var dialogParams = new DialogParameters();
		// The same view serves both add and edit. This parameter is the only difference from the
		// call in AddNewKeyMapping.
		dialogParams.Add("SelectedRow", row);

		DialogResult result = await _dialogService.ShowContentAsync(
			null,
			_viewsService.EditKeyMappingView,
			dialogParams,
			null,
			null,
			null,
			DialogButton.Primary,
			null,
			null,
			null,
			_contentDialogCloseToken).ConfigureAwait(true);

		if (result == DialogResult.Primary || result == DialogResult.Secondary)
		{
			// Notify the UI that the key mappings have been updated
			OnPropertyChanged(nameof(KeyboardMappingRows));
		}
		RefreshKeyboardMappings();
	}


	/// <summary>
	/// Adds a new keyboard key mapping to the existing collection, 
	/// marks it as enabled, and updates the underlying preference store.
	/// </summary>
	/// <param name="hostDisplayString">Host key combination display string.</param>
	/// <param name="guestDisplayString">Guest key combination display string.</param>
	public void AddKeyboardKeyMapping(string hostDisplayString, string guestDisplayString)
	{
		_logger?.For().Debug("Entering AddKeyboardKeyMapping in KeyboardKeyMappingViewModel.cs");

		// New mappings always start enabled. The row goes only to the store, so
		// KeyboardMappingRows catches up on the next refresh.
		KeyMapping newKeyMapping = new KeyMapping(true, hostDisplayString, guestDisplayString);
		_preference.AddKeyboardKeyMapping(newKeyMapping);
		_logger?.For().Debug($"Added new KeyMapping: Host = {hostDisplayString}, Guest = {guestDisplayString}");
	}

	/// <summary>
	/// Updates an existing keyboard key mapping by removing the old entry and inserting the new one,
	/// then refreshes the displayed items.
	/// </summary>
	/// <param name="originalHostDisplayString">The original host display string.</param>
	/// <param name="originalGuestDisplayString">The original guest display string.</param>
	/// <param name="newHostDisplayString">The new host display string.</param>
	/// <param name="newGuestDisplayString">The new guest display string.</param>
	public void UpdateKeyboardKeyMapping(string originalHostDisplayString, string originalGuestDisplayString,
		string newHostDisplayString, string newGuestDisplayString)
	{
		_logger?.For().Debug("Entering UpdateKeyboardKeyMapping in KeyboardKeyMappingViewModel.cs");

		// Matches on both host and guest strings and takes the first hit, so when rows are
		// duplicated only the first one is replaced. The index is nullable so that "not found"
		// stays distinct from index 0.
		int? existingKeyMapping = KeyboardMappingRows
			.Select((m, i) => new { Mapping = m, Index = i })
			.FirstOrDefault(x => x.Mapping.HostKeyCombinationString == originalHostDisplayString &&
			                     x.Mapping.GuestDisplayString == originalGuestDisplayString)?.Index;

		if (!existingKeyMapping.HasValue)
		{
			_logger?.For().Warn(
				$@"{nameof(UpdateKeyboardKeyMapping)}: No mapping found for Host='{originalHostDisplayString}', Guest='{originalGuestDisplayString}'.");
			return;
		}

		// Remove the old mapping from the observable collection
		KeyboardMappingRows.RemoveAt(existingKeyMapping.Value);

		// Add the updated mapping back at the same index
		KeyMapping newKeyMapping = new KeyMapping(true, newHostDisplayString, newGuestDisplayString);
		KeyboardMappingRows.Insert(existingKeyMapping.Value, newKeyMapping);

		// Reflect these changes in the underlying preference store
		_preference.UpdateKeyboardKeyMapping(
			originalHostDisplayString,
			originalGuestDisplayString,
			newHostDisplayString,
			newGuestDisplayString);

		RefreshKeyboardMappings();

		_logger?.For().Debug(
			$"Replaced KeyMapping at index {existingKeyMapping.Value}: Host = {newHostDisplayString}, Guest = {newGuestDisplayString}");
	}


	/// <summary>
	/// Populates <see cref="KeyboardMappingRows"/> with copies of the given key mappings.
	/// </summary>
	private ObservableCollection<KeyMapping> InitializeKeyMappings(KeyMappingDefs.MappingType keyMapType,
		IEnumerable<KeyMapping> sourceMappings)
	{
		_logger?.For().Debug("Entering InitializeKeyMappings in KeyboardKeyMappingViewModel.cs");

		var newCollection = new ObservableCollection<KeyMapping>(
			sourceMappings.Select(mapping =>
			{
				var keyMapping = new KeyMapping(mapping);
				keyMapping.PropertyChanged += KeyboardPropertyChanged; // Subscribe to PropertyChanged for key mapping
				return keyMapping;
			})
		);

		MarkDuplicates(newCollection);
		AttachEventHandlers(newCollection, keyMapType);
		AssignKeyMappingsToProperty(keyMapType, newCollection);

		return newCollection;
	}
	
	/// <summary>
	/// Refreshes the keyboard key mappings from the service and notifies listeners of the change.
	/// </summary>
	public void RefreshKeyboardMappings()
	{
		_logger?.For().Debug("Entering RefreshKeyboardMappings in KeyboardKeyMappingViewModel.cs");

		// Fetch latest mappings from preference
		FetchLatestKeyMappings(KeyMappingDefs.MappingType.Keyboard);

		// Notify general key mappings
		OnPropertyChanged(nameof(KeyboardMappingRows));
	}
	
	/// <summary>
	/// Refreshes language-specific key mappings and updates the UI.
	/// </summary>
	public void RefreshLanguageSpecificKeyMappings()
	{
		_logger?.For().Debug("Entering RefreshLanguageSpecificKeyMappings in KeyboardKeyMappingViewModel.cs");

		OnPropertyChanged(nameof(LanguageSpecificKeyMappingRows));
		OnPropertyChanged(nameof(ActiveInputSource));
		OnPropertyChanged(nameof(ShouldShowLanguageSpecificKeyMappings));
	}

	/// <summary>
	/// Fetches the latest key mappings from the service and updates the collection for the specified mapping type.
	/// </summary>
	/// <param name="keyMapType">The mapping type to fetch and refresh (Keyboard, Mouse, Gamepad).</param>
	private void FetchLatestKeyMappings(KeyMappingDefs.MappingType keyMapType)
	{
		_logger?.For().Debug("Entering FetchLatestKeyMappings in KeyboardKeyMappingViewModel.cs");

		var newCollection = FetchKeyMappingsByType(keyMapType);
		MarkDuplicates(newCollection); // Mark duplicates in the new collection
		AttachEventHandlers(newCollection, keyMapType);
		AssignKeyMappingsToProperty(keyMapType, newCollection);
		// Raised after the new collection is assigned, because the getter reads
		// KeyboardMappingRows.
		OnPropertyChanged(nameof(HasDuplicateMappings)); 
	}

	/// <summary>
	/// Fetches the latest key mappings from the service based on the specified mapping type.
	/// </summary>
	/// <param name="keyMapType">The mapping type to fetch.</param>
	/// <returns>An observable collection of key mappings.</returns>
	private ObservableCollection<KeyMapping> FetchKeyMappingsByType(KeyMappingDefs.MappingType keyMapType)
	{
		_logger?.For().Debug("Entering FetchKeyMappingsByType in KeyboardKeyMappingViewModel.cs");

		ObservableCollection<KeyMapping> newCollection;

		switch (keyMapType)
		{
			case KeyMappingDefs.MappingType.Keyboard:
				// The collection holds the same KeyMapping instances as _preference.Keyboard, not
				// copies. Duplicate flags and handlers set later land on the service's objects.
				newCollection = new ObservableCollection<KeyMapping>(_preference.Keyboard);
				break;
            
			// Keyboard is the only supported type; anything else throws.
			default:
				throw new ArgumentOutOfRangeException(nameof(keyMapType), keyMapType, null);
		}

		return newCollection;
	}

	/// <summary>
	/// Marks duplicate key mappings in the provided collection.
	/// </summary>
	/// <param name="keyMappings">The collection of key mappings to check for duplicates.</param>
	private void MarkDuplicates(ObservableCollection<KeyMapping> keyMappings)
	{
		_logger?.For().Debug("Entering MarkDuplicates in KeyboardKeyMappingViewModel.cs");

		// GroupBy relies on KeyMapping's own equality, and only g.Key, the first row of each
		// group, gets flagged. With three equal rows, the first is marked and the other two are
		// not. Flags are only ever set to true here, never cleared.
		foreach (var grouped in keyMappings.GroupBy(x => x).Where(g => g.Count() > 1).Select(g => g.Key))
			grouped.IsDuplicated = true;
	}

	/// <summary>
	/// Attaches event handlers to the specified key mappings and to the collection itself.
	/// </summary>
	/// <param name="keyMappings">The collection of key mappings to attach event handlers to.</param>
	/// <param name="keyMapType">The mapping type (Keyboard, Mouse, Gamepad).</param>
	private void AttachEventHandlers(ObservableCollection<KeyMapping> keyMappings, KeyMappingDefs.MappingType keyMapType)
	{
		_logger?.For().Debug("Entering AttachEventHandlers in KeyboardKeyMappingViewModel.cs");

		foreach (var keyMapping in keyMappings)
		{
			keyMapping.PropertyChanged -= KeyboardPropertyChanged;
			keyMapping.PropertyChanged += KeyboardPropertyChanged;
		}

		switch (keyMapType)
		{
			case KeyMappingDefs.MappingType.Keyboard:
				// Only the keyboard collection gets the write-back handler.
				keyMappings.CollectionChanged += CollectionChangedForKeyboard;
				break;
		}
	}


	/// <summary>
	/// Assigns the provided key mapping collection to the appropriate property based on the mapping type.
	/// </summary>
	/// <param name="keyMapType">The mapping type (Keyboard, Mouse, Gamepad).</param>
	/// <param name="keyMappings">The collection of key mappings to assign.</param>
	private void AssignKeyMappingsToProperty(KeyMappingDefs.MappingType keyMapType, ObservableCollection<KeyMapping> keyMappings)
	{
		_logger?.For().Debug("Entering AssignKeyMappingsToProperty in KeyboardKeyMappingViewModel.cs");

		switch (keyMapType)
		{
			case KeyMappingDefs.MappingType.Keyboard:
				KeyboardMappingRows = keyMappings;
				break;
            
			default:
				throw new ArgumentOutOfRangeException(nameof(keyMapType), keyMapType, null);
		}
	}

	/// <summary>
	/// Handles the event when the collection of keyboard key mappings changes.
	/// </summary>
	private void CollectionChangedForKeyboard(object? sender, NotifyCollectionChangedEventArgs e)
	{
		_logger?.For().Debug("Entering CollectionChangedForKeyboard in KeyboardKeyMappingViewModel.cs");

		// Ensure the sender is an ObservableCollection<KeyMapping>
		var changedCollection = sender as ObservableCollection<KeyMapping>;

		// Store the changed keyboard key mappings in the service
		_preference.Keyboard = changedCollection.ToList();
		// Refresh the observable collection
		RefreshKeyboardMappings();
	}

	/// <summary>
	/// Handles individual property changes for keyboard key mappings.
	/// </summary>
	private void KeyboardPropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		_logger?.For().Debug("Entering KeyboardPropertyChanged in KeyboardKeyMappingViewModel.cs");

		// Cast the sender to KeyMapping and determine its type
		if (sender is not KeyMapping changedKeyMapping) return;
		MappingPropertyChanged(sender, e, changedKeyMapping.Type);
	}

	/// <summary>
	/// Handles general property changes for any mapping type (Keyboard, etc.), updating the relevant collection.
	/// </summary>
	private unsafe void MappingPropertyChanged(object? sender, PropertyChangedEventArgs e,
		KeyMappingDefs.MappingType mappingType)
	{
		_logger?.For().Debug("Entering MappingPropertyChanged in KeyboardKeyMappingViewModel.cs");

		// Cast the sender to KeyMapping
		if (sender is not KeyMapping changedKeyMapping) return;

		// Identify the relevant collection based on the mapping type
		var mappingRows = GetMappingRowsByType(mappingType);

		// Find the index of the changed mapping
		var index = mappingRows.IndexOf(changedKeyMapping);
		// Returns -1 when the sender is no longer in the current collection, for instance after a
		// reload replaced the rows. Such stale rows are ignored.
		if (index == -1) return;

		int retCount;
		_logger?.For().Debug($"Found old mapping at index:{index}");

		//Validate the new mapping
		try
		{
			// Both strings and the struct are copied into unmanaged memory for the native call.
			// All three blocks are released right after Validate returns.
			HzKeyMappingData _data = new HzKeyMappingData();
			_data.fromHost = Marshal.StringToHGlobalAnsi(changedKeyMapping.HostMappingInfo.MappingString);
			_data.toGuest = Marshal.StringToHGlobalAnsi(changedKeyMapping.GuestMappingInfo.MappingString);
			IntPtr dataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(_data));
			Marshal.StructureToPtr(_data, dataPtr, true);

			IntPtr ret = HzKeyMapping.Validate(dataPtr);
			_logger?.For().Debug($"Validate result:{ret}");

			Marshal.FreeHGlobal(dataPtr);
			Marshal.FreeHGlobal(_data.fromHost);
			Marshal.FreeHGlobal(_data.toGuest);

			// Obtain the default keyboard mappings from the sdk
			int maxDefaultMappings = 1000;
			retCount = maxDefaultMappings;
			IntPtr countPtr = (nint)(&retCount);
			HzKeyMappingData[] dataArr = new HzKeyMappingData[maxDefaultMappings];
			int size = Marshal.SizeOf(typeof(HzKeyMappingData));
			IntPtr arrPtr = Marshal.AllocHGlobal(size * dataArr.Length);
			// Every slot is filled with an empty struct before the call, so the whole buffer holds
			// defined values.
			for (int s = 0; s < dataArr.Length; s++)
			{
				dataArr[s] = new HzKeyMappingData();
				IntPtr ofs = new IntPtr(arrPtr.ToInt64() + (s * size));
				Marshal.StructureToPtr(dataArr[s], ofs, false);
			}

			IntPtr ret2 = HzKeyMapping.GetDefault(arrPtr, countPtr);
			_logger?.For().Debug($"GetDefault result:{ret2}");

			retCount = *(int*)countPtr;
			_logger?.For().Debug($"GetDefault count:{retCount}");
			// The defaults are only logged; nothing here applies them to the rows.
			for (int r = 0; r < retCount; r++)
			{
				HzKeyMappingData updated = *((HzKeyMappingData*)arrPtr + r);
				string host = Marshal.PtrToStringAnsi(updated.fromHost);
				string guest = Marshal.PtrToStringAnsi(updated.toGuest);
				_logger?.For().Debug($"Default mapping {r} --> fromHost:{host} toGuest:{guest}");
			}

			Marshal.FreeHGlobal(arrPtr);
		}
		catch (System.BadImageFormatException ex)
		{
			_logger?.For().Warn($@"BadImageFormatException --> An error occurred in validate: {ex.Message}");
		}
		finally
		{
			_logger?.For().Debug($"Enter finally!");
		}

		// Update the collection
		mappingRows[index] = new KeyMapping(changedKeyMapping.Enabled, changedKeyMapping.HostMappingInfo.MappingString,
			changedKeyMapping.GuestMappingInfo.MappingString);
	}

	/// <summary>
	/// Closes the currently open content dialog/popup.
	/// </summary>
	public void CloseDialog()
	{
		// Disposing the token closes the dialog that was opened with it.
		_contentDialogCloseToken?.Dispose();
	}

	/// <summary>
	/// Returns the <see cref="ObservableCollection{KeyMapping}"/> property that corresponds to the given <see cref="KeyMappingDefs.MappingType"/>.
	/// </summary>
	private ObservableCollection<KeyMapping> GetMappingRowsByType(KeyMappingDefs.MappingType mappingType)
	{
		_logger?.For().Debug("Entering GetMappingRowsByType in KeyboardKeyMappingViewModel.cs");

		switch (mappingType)
		{
			case KeyMappingDefs.MappingType.Keyboard:
				return KeyboardMappingRows;
			default:
				throw new ArgumentOutOfRangeException(nameof(mappingType), mappingType, null);
		}
	}
	public event PropertyChangedEventHandler? PropertyChanged;

	protected virtual void OnPropertyChanged(string propertyName)
	{
		_logger?.For().Debug(
			$@"Entering {nameof(OnPropertyChanged)} in {nameof(KeyboardKeyMappingViewModel)}.cs for property: {propertyName}");

		_logger?.For().Info($"Entering OnPropertyChanged invoked for: {propertyName}");
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
	public override void OnNavigatedTo(NavigationContext navigationContext)
	{
		// Compares on the runtime type name, so only a class named exactly KeyMappingService gets
		// the call. The member is bound at runtime, and if it is absent a RuntimeBinderException
		// is thrown.
		if (_preference.GetType().Name == "KeyMappingService")
		{
			((dynamic)_preference).OnViewShown();
		}
		base.OnNavigatedTo(navigationContext);
	}

	public override void OnNavigatedFrom(NavigationContext navigationContext)
	{
		if (_preference.GetType().Name == "KeyMappingService")
		{
			((dynamic)_preference).OnViewHidden();
		}
		base.OnNavigatedFrom(navigationContext);
	}

	/// <summary>
	/// Indicates whether any keyboard key mapping is currently selected.
	/// </summary>
	public bool IsKeyboardMappingSelected
	{
		get
		{
			_logger?.For().Debug("Accessing IsKeyboardMappingSelected getter in KeyboardKeyMappingViewModel.cs");
			return _selectedKeyboardMappingRow != null;
		}
	}

	/// <summary>
	/// Gets or sets the currently selected keyboard key mapping row.
	/// </summary>
	public KeyMapping? SelectedKeyboardMappingRow
	{
		get
		{
			_logger?.For().Debug("Accessing SelectedKeyboardMappingRow getter in KeyboardKeyMappingViewModel.cs");
			return _selectedKeyboardMappingRow;
		}
		set
		{
			_logger?.For().Debug("Accessing SelectedKeyboardMappingRow setter in KeyboardKeyMappingViewModel.cs");

			_selectedKeyboardMappingRow = value;
			OnPropertyChanged(nameof(SelectedKeyboardMappingRow));
			OnPropertyChanged(nameof(IsKeyboardMappingSelected));
		}
	}

	/// <summary>
	/// Gets or sets the keyboard key mapping collection, initializing it if needed.
	/// </summary>
	public ObservableCollection<KeyMapping> KeyboardMappingRows
	{
		get
		{
			_logger?.For().Debug("Accessing KeyboardMappingRows getter in KeyboardKeyMappingViewModel.cs");
			// Loads lazily on first read. InitializeKeyMappings assigns the property itself, so
			// PropertyChanged is raised from inside this getter.
			_keyboardMappingRows ??=
				InitializeKeyMappings(KeyMappingDefs.MappingType.Keyboard, _preference.Keyboard);
			return _keyboardMappingRows;
		}
		set
		{
			_logger?.For().Debug("Accessing KeyboardMappingRows setter in KeyboardKeyMappingViewModel.cs");

			// Assigning the same instance again raises no notification.
			if (ReferenceEquals(_keyboardMappingRows, value)) return;
			_keyboardMappingRows = value;
			OnPropertyChanged(nameof(KeyboardMappingRows));
		}
	}

	/// <summary>
	/// Indicates whether any key mappings are marked as duplicated.
	/// </summary>
	public bool HasDuplicateMappings
	{
		get
		{
			_logger?.For().Debug("Accessing HasDuplicateMappings getter in KeyboardKeyMappingViewModel.cs");
			// Reading this can trigger the lazy load of KeyboardMappingRows.
			return KeyboardMappingRows.Any(row => row.IsDuplicated);
		}
	}
	
	/// <summary>
	/// Controls whether language-specific key mappings should be applied when present.
	/// </summary>
	public bool EnableLanguageSpecificKeyMappings
	{
		get
		{
			_logger?.For().Debug("Accessing EnableLanguageSpecificKeyMappings getter in KeyboardKeyMappingViewModel.cs");
			return _preference.EnableLanguageSpecificKeyMappings;
		}
		set
		{
			_logger?.For().Debug("Accessing EnableLanguageSpecificKeyMappings setter in KeyboardKeyMappingViewModel.cs");
			_preference.EnableLanguageSpecificKeyMappings = value;
			OnPropertyChanged(nameof(EnableLanguageSpecificKeyMappings));
			OnPropertyChanged(nameof(ShouldShowLanguageSpecificKeyMappings));
		}
	}
	
	/// <summary>
	/// Gets the observable collection of language-specific key mappings.
	/// </summary>
	public ObservableCollection<KeyMapping> LanguageSpecificKeyMappingRows
	{
		get
		{
			_logger?.For().Debug("Accessing LanguageSpecificKeyMappingRows getter in KeyboardKeyMappingViewModel.cs");
			// Builds a new snapshot on every read. Changes to it never reach the service; the view
			// picks up new data only when PropertyChanged is raised for this property.
			return new ObservableCollection<KeyMapping>(_preference.LanguageSpecificKeyMappings);
		}
	}
	
	/// <summary>
	/// Gets the current active input source (detected keyboard language).
	/// </summary>
	public string ActiveInputSource
	{
		get
		{
			_logger?.For().Debug("Accessing ActiveInputSource getter in KeyboardKeyMappingViewModel.cs");
			return _preference.ActiveInputSource;
		}
	}
	
	/// <summary>
	/// Gets whether language-specific mappings should be shown in the UI.
	/// </summary>
	public bool ShouldShowLanguageSpecificKeyMappings
	{
		get
		{
			_logger?.For().Debug("Accessing ShouldShowLanguageSpecificKeyMappings getter in KeyboardKeyMappingViewModel.cs");
			
			// Only show language-specific mappings if:
			// 1. Language-specific mappings are enabled
			// 2. We have a valid active input source
			// 3. The active input source is NOT US/English (since we show general mappings for that)
			// 4. There are actually language-specific mappings loaded
			
			if (!EnableLanguageSpecificKeyMappings)
			{
				_logger?.For().Debug("Language-specific key mappings are disabled");
				return false;
			}
			
			var activeSource = ActiveInputSource?.Trim();
			// Trims, then compares case-insensitively against "U.S." and "US" only. " us " hides
			// the list, while "U.S. International" is not an exact match and shows it. A null or
			// empty source also hides it.
			if (string.IsNullOrEmpty(activeSource) || activeSource.Equals("U.S.", StringComparison.OrdinalIgnoreCase) || activeSource.Equals("US", StringComparison.OrdinalIgnoreCase))
			{
				_logger?.For().Debug($"Current input source is US locale: {activeSource}");
				return false;
			}
			
			var languageSpecificMappings = _preference.LanguageSpecificKeyMappings;
			if (languageSpecificMappings == null || !languageSpecificMappings.Any())
			{
				_logger?.For().Debug("No language-specific key mappings available");
				return false;
			}
			
			_logger?.For().Debug($"Should show language-specific mappings: locale={activeSource}, count={languageSpecificMappings.Count}");
			return true;
		}
	}

	/// <summary>
	/// Gets the current key mapping service instance.
	/// </summary>
	public IKeyMappingService Preference => _preference;
}
