/*
 * Stores and edits the key mappings of the active keyboard-and-mouse profile in macOS user
 * defaults, and reports changes of the system keyboard input source. The active profile's unique
 * id comes from the client defaults domain, while the profiles themselves sit in a dictionary
 * keyed by that id in the keyboard defaults domain. All reads go through
 * ActiveKeyboardAndMouseProfile, and all writes build a mutable copy and store the whole profiles
 * dictionary again. KeyMappings turns the stored "mappings" array into KeyMapping objects. The
 * per-type properties, the resets and the add, delete and update methods all rebuild that one list
 * and write it back. OnViewShown and OnViewHidden attach and detach an input-source observer, and
 * that observer publishes an event when the layout changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Foundation;
using Horizon.Client.Contracts;
using Horizon.Client.Errors;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.Models;
using Horizon.Client.Platforms.Macos.Controls;
using Horizon.Client.Platforms.Macos.Preferences;
using Horizon.Client.SDK;
using Horizon.Client.Services;
using Prism.Events;
using UserDefaults = Horizon.Client.Platforms.Macos.Preferences.UserDefaults;

namespace Horizon.Client.Platforms.Macos.Services
{
    public partial class KeyMappingService : IKeyMappingService
    {
        /// <summary>
        /// Expression-bodied, so every access builds a new UserDefaults wrapper over the client
        /// domain; nothing is cached between reads.
        /// </summary>
        private static UserDefaults UserDefaults => new UserDefaults("com.renvivan.horizon.client.mac.plist");
        /// <summary>
        /// A separate domain that holds the profiles dictionary, also rebuilt on every access.
        /// </summary>
        private static UserDefaults KeyboardUserDefaults => new UserDefaults("com.renvivan.horizon.keyboard.plist");

        private const string KeyboardAndMouseProfilesKey = "KeyboardAndMouseProfiles";
        private static string ActiveKeyboardAndMouseProfileKey => "activeKeyboardAndMouseProfile";
        private static NSString EnableKeyMappingsKey => new NSString("enableKeyMappings");
        private static NSString ProfileNameKey => new NSString("profileName");
        /// <summary>
        /// Read fresh from the client defaults on each access; yields null when the key is missing
        /// or its value is not a string, and both profile accessors depend on this id.
        /// </summary>
        private static NSString ActiveKeyboardAndMouseProfileUniqueId => UserDefaults.GetString(ActiveKeyboardAndMouseProfileKey) is string uniqueId ? new NSString(uniqueId) : null;

        /// <summary>
        /// Last layout id seen by HandleKeyboardInputSourceChanged; it starts as null, so the first
        /// real layout id always counts as a change.
        /// </summary>
        private string keyboardLayoutId;
        private readonly IEventAggregator eventAggregator;
        private readonly Microsoft.Extensions.Logging.ILogger logger;
        private readonly IServerService serverService;
        /// <summary>
        /// Token from NSDistributedNotificationCenter; non-null only while the observer is
        /// registered, which lets OnViewShown and OnViewHidden stay idempotent.
        /// </summary>
        private NSObject keyboardInputSourceObserver;

        /// <summary>
        /// Profile dictionary of the active profile, looked up by unique id inside the profiles
        /// dictionary of the keyboard domain.
        /// </summary>
        private static NSDictionary ActiveKeyboardAndMouseProfile
        {
            get
            {
                var uniqueIdNSString = ActiveKeyboardAndMouseProfileUniqueId;

                var dict = KeyboardUserDefaults.GetObject(KeyboardAndMouseProfilesKey) as NSDictionary;
                // A missing profiles dictionary or a missing active id both give null, which
                // callers treat as "no profile".
                if (dict == null || uniqueIdNSString == null) return null;
                var profile = dict.ValueForKey(uniqueIdNSString) as NSDictionary;
                return profile;
            }
            set
            {
                var dict = KeyboardUserDefaults.GetObject(KeyboardAndMouseProfilesKey) as NSDictionary;
                // Stored defaults come back as immutable dictionaries, so the profiles are copied
                // into a mutable one, or a new one is started, before the active entry is
                // replaced.
                var mutableCopy = dict != null ? NSMutableDictionary.FromDictionary(dict) : new NSMutableDictionary();
                mutableCopy.SetValueForKey(value, ActiveKeyboardAndMouseProfileUniqueId);

                // The whole profiles dictionary is written back, so other profiles survive because
                // they were carried over in the copy.
                KeyboardUserDefaults.SetObject(mutableCopy, KeyboardAndMouseProfilesKey);
            }
        }

        private static NSString LanguageSpecificKeyMappingsEnabledKey => new NSString("languageSpecificKeyMappingsEnabled");

        public bool EnableLanguageSpecificKeyMappings
        {
            get
            {
                // Falls back to false when there is no profile, the key is absent, or the stored
                // value is not an NSNumber.
                var isEnabled = (ActiveKeyboardAndMouseProfile?.ValueForKey(LanguageSpecificKeyMappingsEnabledKey) as NSNumber)?.BoolValue ?? false;
                this.logger.For().Debug($"Accessing {nameof(EnableLanguageSpecificKeyMappings)} getter in {nameof(KeyMappingService)}.cs. Value: {isEnabled}");
                return isEnabled;
            }
            set
            {
                this.logger.For().Debug($"Accessing {nameof(EnableLanguageSpecificKeyMappings)} setter in {nameof(KeyMappingService)}.cs. New Value: {value}");
                // Read-modify-write: copies the current profile, sets one flag, and stores it
                // through the ActiveKeyboardAndMouseProfile setter.
                var mutableProfile = NSMutableDictionary.FromDictionary(ActiveKeyboardAndMouseProfile);
                mutableProfile.SetValueForKey(new NSNumber(value), LanguageSpecificKeyMappingsEnabledKey);
                ActiveKeyboardAndMouseProfile = mutableProfile;
            }
        }

        /// <summary>
        /// Key of the array of mapping entries inside a profile; the next three are the keys of
        /// each entry dictionary.
        /// </summary>
        private static NSString MappingsKey => new NSString("mappings");
        private static NSString EnabledKey => new NSString("enabled");
        private static NSString FromHostKey => new NSString("fromHost");
        private static NSString ToGuestKey => new NSString("toGuest");

        public List<KeyMapping> KeyMappings
        {
            get
            {
                this.logger.For().Debug("Accessing KeyMappings getter in KeyMappingService.cs");
                var resultList = new List<KeyMapping>();

                var currentProfile = ActiveKeyboardAndMouseProfile;
                if (currentProfile == null)
                {
                    this.logger.For().Warn("Failed to initialize keyboard profile, returning empty list");
                    return resultList;
                }

                // An explicit cast, so the "mappings" value must be an NSArray when it is present.
                var mappings = (NSArray)currentProfile.ValueForKey(MappingsKey);
                if (mappings == null)
                {
                    this.logger.For().Warn("Mappings key not found in profile, returning empty list");
                    return resultList;
                }

                // Each entry must carry all three keys; "enabled" has to be an NSNumber, and both
                // sides are taken as their string form.
                var keyMappings = mappings.Cast<NSDictionary>()
                    .Select(mapping => new KeyMapping(
                        ((NSNumber)mapping.ValueForKey(EnabledKey)).BoolValue, 
                        mapping.ValueForKey(FromHostKey).ToString(), 
                        mapping.ValueForKey(ToGuestKey).ToString()))
                    .ToList();

                // IsDuplicated is never written to defaults and is recomputed on every read by
                // counting equal host sides. For example, hosts [a, b, a] flag the first and third
                // mapping and leave b alone.
                var hostMappingInfoList = keyMappings.Select(mapping => mapping.HostMappingInfo).ToList();

                foreach (var mapping in keyMappings)
                {
                    if (hostMappingInfoList.Count(m => m.Equals(mapping.HostMappingInfo)) > 1)
                    {
                        mapping.IsDuplicated = true;
                    }

                    resultList.Add(mapping);
                }

                return resultList;
            }
            set
            {
                this.logger.For().Debug($"Accessing {nameof(KeyMappings)} setter in {nameof(KeyMappingService)}.cs. New Value Count: {value?.Count ?? 0}");
                // Only Enabled and the two mapping strings are persisted; all other KeyMapping
                // state is rebuilt by the getter.
                var mappingsArray = new NSMutableArray<NSMutableDictionary>();

                foreach (var mapping in value)
                {
                    var dict = new NSMutableDictionary();
                    dict.SetValueForKey(new NSNumber(mapping.Enabled), EnabledKey);
                    dict.SetValueForKey(new NSString(mapping.HostMappingInfo.MappingString), FromHostKey);
                    dict.SetValueForKey(new NSString(mapping.GuestMappingInfo.MappingString), ToGuestKey);
                    mappingsArray.Add(dict);
                }

                // Replaces only the "mappings" entry of a copy of the profile, so other profile
                // settings such as the language flag are kept.
                var mutableProfile = NSMutableDictionary.FromDictionary(ActiveKeyboardAndMouseProfile);
                mutableProfile.SetValueForKey(mappingsArray, MappingsKey);
                ActiveKeyboardAndMouseProfile = mutableProfile;
            }
        }

        public List<KeyMapping> Keyboard
        {
            get
            {
                this.logger.For().Debug("Accessing Keyboard getter in KeyMappingService.cs");
                // Filters a freshly decoded KeyMappings list, so every call reads defaults again.
                return KeyMappings.Where(mapping => mapping.Type == KeyMappingDefs.MappingType.Keyboard).ToList();
            }
            set
            {   
                this.logger.For().Debug($"Accessing {nameof(Keyboard)} setter in {nameof(KeyMappingService)}.cs. New Value Count: {value?.Count ?? 0}");
                var updatedKeyMappings = new List<KeyMapping>();

                // The new keyboard list goes first and the current mouse and application entries
                // follow, read before the write. The stored order therefore changes: [K1, M1, A1]
                // with Keyboard = [K2] becomes [K2, M1, A1].
                updatedKeyMappings.AddRange(new List<KeyMapping>(value.ToList().Select(mapping => mapping)));
                updatedKeyMappings.AddRange(Mouse);
                updatedKeyMappings.AddRange(Application);

                KeyMappings = updatedKeyMappings;
            }
        }

        public List<KeyMapping> Mouse
        {
            get
            { 
                this.logger.For().Debug("Accessing Mouse getter in KeyMappingService.cs");
                return KeyMappings.Where(mapping => mapping.Type == KeyMappingDefs.MappingType.Mouse).ToList();
            }
            set
            {
                this.logger.For().Debug($"Accessing {nameof(Mouse)} setter in {nameof(KeyMappingService)}.cs. New Value Count: {value?.Count ?? 0}");
                var updatedKeyMappings = new List<KeyMapping>();

                // Same rebuild as the Keyboard setter. With [K1, M1, A1] stored, Mouse = [M2]
                // gives [M2, K1, A1].
                updatedKeyMappings.AddRange(new List<KeyMapping>(value.ToList().Select(mapping => mapping)));
                updatedKeyMappings.AddRange(Keyboard);
                updatedKeyMappings.AddRange(Application);

                KeyMappings = updatedKeyMappings;
            }
        }

        public List<KeyMapping> Application
        {
            get
            {
                this.logger.For().Debug("Accessing Application getter in KeyMappingService.cs");
                return KeyMappings.Where(mapping => mapping.Type == KeyMappingDefs.MappingType.Application).ToList();
            }
            set
            {
                this.logger.For().Debug($"Accessing {nameof(Application)} setter in {nameof(KeyMappingService)}.cs. New Value Count: {value?.Count ?? 0}");
                var updatedKeyMappings = new List<KeyMapping>();

                // Replaced application entries lead, followed by the current keyboard and mouse
                // entries.
                updatedKeyMappings.AddRange(new List<KeyMapping>(value.ToList().Select(mapping => mapping)));
                updatedKeyMappings.AddRange(Keyboard);
                updatedKeyMappings.AddRange(Mouse);

                KeyMappings = updatedKeyMappings;
            }
        }

        public List<KeyMapping> ActiveKeyMappings
        {
            get
            {
                this.logger.For().Debug("Accessing ActiveKeyMappings getter in KeyMappingService.cs");
                // The stored list copied and followed by LanguageSpecificKeyMappings; no
                // deduplication happens here, and IsDuplicated only reflects clashes within the
                // stored list.
                var keyMappings = new List<KeyMapping>(KeyMappings);

                keyMappings.AddRange(LanguageSpecificKeyMappings);

                return keyMappings;
            }
        }

        /// <summary>
        /// Swaps in the keyboard entries of DefaultKeyMappings and keeps the current mouse and
        /// application entries; unlike add, delete and update, the reset methods do not call
        /// SendKeyMappingsToActiveSessions.
        /// </summary>
        public void ResetKeyboard()
        {
            this.logger.For().Debug("Entering ResetKeyboard in KeyMappingService.cs");

            var defaultKeyMappings =
                new List<KeyMapping>(DefaultKeyMappings.Where(mapping => mapping.Type == KeyMappingDefs.MappingType.Keyboard).ToList());

            defaultKeyMappings.AddRange(Mouse);
            defaultKeyMappings.AddRange(Application);

            KeyMappings = defaultKeyMappings;
            this.logger.For().Debug("Keyboard mappings reset to default.");
        }

        /// <summary>
        /// Same pattern for mouse entries, keeping keyboard and application mappings.
        /// </summary>
        public void ResetMouse()
        {
            this.logger.For().Debug("Entering ResetMouse in KeyMappingService.cs");

            var defaultKeyMappings =
                new List<KeyMapping>(DefaultKeyMappings.Where(mapping => mapping.Type == KeyMappingDefs.MappingType.Mouse).ToList());

            defaultKeyMappings.AddRange(Keyboard);
            defaultKeyMappings.AddRange(Application);

            KeyMappings = defaultKeyMappings;
            this.logger.For().Debug("Mouse mappings reset to default.");
        }

        /// <summary>
        /// Same pattern for application shortcuts, keeping keyboard and mouse mappings.
        /// </summary>
        public void ResetApplicationShortcuts()
        {
            this.logger.For().Debug("Entering ResetApplicationShortcuts in KeyMappingService.cs");

            var defaultKeyMappings =
                new List<KeyMapping>(DefaultKeyMappings.Where(mapping => mapping.Type == KeyMappingDefs.MappingType.Application).ToList());

            defaultKeyMappings.AddRange(Keyboard);
            defaultKeyMappings.AddRange(Mouse);

            KeyMappings = defaultKeyMappings;
            this.logger.For().Debug("Application shortcuts reset to default.");
        }

        /// <summary>
        /// A new HorizonKeyMapping is created on each access, so it holds no state between calls.
        /// </summary>
        private IHorizonKeyMapping horizonKeyMapping => new HorizonKeyMapping();
        public string ActiveInputSource
        {
            get
            {
                var activeInputSource = this.horizonKeyMapping.GetCurrentKeyboardDisplayName();
                this.logger.For().Debug($"Accessing {nameof(ActiveInputSource)} getter in {nameof(KeyMappingService)}.cs. Value: {activeInputSource}");
                return activeInputSource;
            }
        }

        public void AddKeyboardKeyMapping(KeyMapping keyMapping)
        {
            if (keyMapping == null)
            {
                throw new ArgumentNullException(nameof(keyMapping));
            }

            this.logger.For().Debug($"Entering {nameof(AddKeyboardKeyMapping)} in {nameof(KeyMappingService)}.cs. KeyMapping: Host = {keyMapping.HostMappingInfo.MappingString}, Guest = {keyMapping.GuestMappingInfo.MappingString}");

            // Appended at the end whatever its type, with no duplicate check; a clashing host side
            // only shows up as IsDuplicated on the next read.
            var currentMappings = KeyMappings.ToList();
            currentMappings.Add(keyMapping);
            KeyMappings = currentMappings;

            this.logger.For().Debug($"KeyMapping added: Host = {keyMapping.HostMappingInfo.MappingString}, Guest = {keyMapping.GuestMappingInfo.MappingString}");

            // Pushes the updated list to running sessions only after the write to defaults.
            SendKeyMappingsToActiveSessions();
        }

        public void DeleteKeyMapping(KeyMapping keyMapping)
        {
            if (keyMapping == null)
            {
                throw new ArgumentNullException(nameof(keyMapping));
            }

            this.logger.For().Debug($"Entering {nameof(DeleteKeyMapping)} in {nameof(KeyMappingService)}.cs. KeyMapping: Host = {keyMapping.HostMappingInfo.MappingString}, Guest = {keyMapping.GuestMappingInfo.MappingString}");

            var currentMappings = KeyMappings.ToList();

            // A match needs host string, guest string and Enabled to be equal, so a caller holding
            // a mapping whose Enabled differs from the stored one finds nothing.
            var originalMapping = currentMappings.FirstOrDefault(existingMapping =>
                existingMapping.HostMappingInfo.MappingString == keyMapping.HostMappingInfo.MappingString &&
                existingMapping.GuestMappingInfo.MappingString == keyMapping.GuestMappingInfo.MappingString &&
                existingMapping.Enabled == keyMapping.Enabled);

            if (originalMapping != null)
            {
                // At most one entry is removed, even when several stored mappings match.
                currentMappings.Remove(originalMapping);
                KeyMappings = currentMappings;

                this.logger.For().Debug($"KeyMapping deleted: Host = {keyMapping.HostMappingInfo.MappingString}, Guest = {keyMapping.GuestMappingInfo.MappingString}");

                // Sessions are only updated when something was removed; a miss is just logged.
                SendKeyMappingsToActiveSessions();
            }
            else
            {
                this.logger.For().Debug($"KeyMapping not found: Host = {keyMapping.HostMappingInfo.MappingString}, Guest = {keyMapping.GuestMappingInfo.MappingString}");
            }
        }

        public void UpdateKeyboardKeyMapping(
            string originalHostDisplayString,
            string originalGuestDisplayString,
            string newHostDisplayString,
            string newGuestDisplayString)
        {
            this.logger.For().Debug($"Entering {nameof(UpdateKeyboardKeyMapping)} in {nameof(KeyMappingService)}.cs. Original Host: {originalHostDisplayString}, Original Guest: {originalGuestDisplayString}, New Host: {newHostDisplayString}, New Guest: {newGuestDisplayString}");

            var currentMappings = KeyMappings.ToList();

            // Matched on the host and guest strings only, unlike DeleteKeyMapping, and only the
            // first match is used.
            var originalMapping = currentMappings.FirstOrDefault(existingMapping =>
                existingMapping.HostMappingInfo.MappingString == originalHostDisplayString &&
                existingMapping.GuestMappingInfo.MappingString == originalGuestDisplayString);

            if (originalMapping != null)
            {
                currentMappings.Remove(originalMapping);

                // Keeps the original Enabled value. The replacement is appended, so an edited
                // mapping moves to the end of the stored list.
                var updatedMapping = new KeyMapping(originalMapping.Enabled, newHostDisplayString, newGuestDisplayString);
                currentMappings.Add(updatedMapping);

                KeyMappings = currentMappings;

                this.logger.For().Debug($"KeyMapping updated: Host = {newHostDisplayString}, Guest = {newGuestDisplayString}");
                SendKeyMappingsToActiveSessions();
            }
            else
            {
                this.logger.For().Warn($"No mapping found for Host='{originalHostDisplayString}', Guest='{originalGuestDisplayString}'.");
            }
        }

        public void EnsureProfileExists()
        {
            this.logger.For().Debug($"Entering EnsureProfileExists in KeyMappingService.cs");
            // The underlying HorizonKeyMapping creates the profile when needed, and the event is
            // published afterwards so listeners reload from defaults.
            this.horizonKeyMapping.EnsureProfileExists();
            this.eventAggregator.GetEvent<KeyMappingChangedEvent>().Publish();
            this.logger.For().Debug($"Profile exists check completed.");
        }

        public KeyMappingService(
            IEventAggregator eventAggregator,
            ILoggerService logger,
            IServerService serverService)
        {
            this.eventAggregator = eventAggregator;
            // The logger comes from ILoggerService with KeyMappingService as its category.
            this.logger = logger.GetLogger<KeyMappingService>();
            this.serverService = serverService;
        }

        /// <summary>
        /// Distributed notification that macOS posts when the selected keyboard input source
        /// changes.
        /// </summary>
        private static NSString TISNotifySelectedKeyboardInputSourceChanged
            = new NSString("com.apple.Carbon.TISNotifySelectedKeyboardInputSourceChanged");
        public void OnViewShown()
        {
            // The guard keeps repeated OnViewShown calls from registering a second observer.
            if (this.keyboardInputSourceObserver == null)
            {
                this.keyboardInputSourceObserver = NSDistributedNotificationCenter.DefaultCenter.AddObserver(
                    TISNotifySelectedKeyboardInputSourceChanged,
                    (notification) => HandleKeyboardInputSourceChanged());
            }
        }

        private void HandleKeyboardInputSourceChanged()
        {
            // While language-specific mappings are off, changes are ignored and keyboardLayoutId
            // is left untouched. A switch made during that time is then reported on the first
            // change after the flag is turned on.
            if (!EnableLanguageSpecificKeyMappings)
            {
                return;
            }

            var newKeyboardLayoutId = this.horizonKeyMapping.GetCurrentLanguageKeyboardId();

            // Input-source notifications can arrive without a layout change, and this comparison
            // keeps the event from firing in that case.
            if (newKeyboardLayoutId.Equals(this.keyboardLayoutId))
            {
                return;
            }

            this.logger.For().Debug($"Input source has changed from {this.keyboardLayoutId} to {newKeyboardLayoutId}.");
            this.keyboardLayoutId = newKeyboardLayoutId;
            
            // Subscribers are told to reload the language-specific mappings for the new layout.
            this.eventAggregator.GetEvent<LanguageSpecificKeyMappingChangedEvent>().Publish();
        }

        public void OnViewHidden()
        {
            if (this.keyboardInputSourceObserver != null)
            {
                // The field is cleared after removal so the next OnViewShown registers again.
                NSDistributedNotificationCenter.DefaultCenter.RemoveObserver(this.keyboardInputSourceObserver);
                this.keyboardInputSourceObserver = null;
            }
        }
    }
}
