using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO.Pipes;
using System.Security.Cryptography;
using System.Xml.Schema;
using System.Xml.XPath;
using Avalonia.Input;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Microsoft.Win32;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Contracts
{
   /// <summary>
   /// Interface of key mapping service.
   /// </summary>
   public interface IKeyMappingService
   {
      /// <summary>
      /// When enabled, LanguageSpecificKeyMappings apply for the active input source.
      /// </summary>
      Boolean EnableLanguageSpecificKeyMappings { get; set; }

      /// <summary>
      /// Key mapping between client keyboard and guest keyboard.
      /// </summary>
      List<Models.KeyMapping> Keyboard { get; set; }

      /// <summary>
      /// Key mapping between client keyboard and guest mouse.
      /// </summary>
      List<Models.KeyMapping> Mouse { get; set; }

      /// <summary>
      /// Key mapping between client application and guest keyboard.
      /// </summary>
      List<Models.KeyMapping> Application { get; set; }

      /// <summary>
      /// Mappings for the current input language.
      /// </summary>
      List<Models.KeyMapping> LanguageSpecificKeyMappings { get; }

      /// <summary>
      /// The mappings currently in force.
      /// </summary>
      List<Models.KeyMapping> ActiveKeyMappings { get; }

      String ActiveInputSource { get; }

      /// <summary>
      /// Resets the key mapping configuration for Keyboard key mapping.
      /// </summary>
      void ResetKeyboard();

      /// <summary>
      /// Resets the key mapping configuration for Mouse key mapping.
      /// </summary>
      void ResetMouse();

      /// <summary>
      /// Resets the key mapping configuration for Application shortcut key mapping.
      /// </summary>
      void ResetApplicationShortcuts();

      /// <summary>
      /// Returns an error code for the host-to-guest pair before it is added or updated.
      /// </summary>
      HorizonKeyMappingError Validate(String fromHost, String toGuest);

      void AddKeyboardKeyMapping(Models.KeyMapping keyMapping);

      void DeleteKeyMapping(Models.KeyMapping keyMapping);

      /// <summary>
      /// The original strings identify the mapping that is replaced.
      /// </summary>
      void UpdateKeyboardKeyMapping(
         string originalHostDisplayString,
         String originalGuestDisplayString,
         String newHostDisplayString,
         String newGuestDisplayString);

      /// <summary>
      /// Creates the key-mapping profile if none exists.
      /// </summary>
      void EnsureProfileExists();
   }
}
