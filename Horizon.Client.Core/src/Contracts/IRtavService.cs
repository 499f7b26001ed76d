using System.Collections.Generic;
using Horizon.Client.SDK;

namespace Horizon.Client.Contracts
{
   /// <summary>
   /// Interface of real-time audio-video device service.
   /// </summary>
   public interface IRtavService
   {
      /// <summary>
      /// Gets the webcams of the machine.
      /// </summary>
      /// <returns>The webcams of the machine.</returns>
      IList<HorizonRtavDeviceInfo> WebcamList { get; }

      /// <summary>
      /// Gets the microphones of the machine.
      /// </summary>
      /// <returns>The microphone devices of the machine.</returns>
      IList<HorizonRtavDeviceInfo> MicrophoneList { get; }

      /// <summary>
      /// Gets or sets the preferred webcam.
      /// </summary>
      HorizonRtavDeviceInfo PreferredWebcam { get; set; }

      /// <summary>
      /// Gets or sets the preferred microphone.
      /// </summary>
      HorizonRtavDeviceInfo PreferredMicrophone { get; set; }

      /// <summary>
      /// Gets the all microphone device.
      /// </summary>
      HorizonRtavDeviceInfo AllMicrophoneDevice { get; }

      /// <summary>
      /// Gets the default microphone device.
      /// </summary>
      HorizonRtavDeviceInfo DefaultMicrophoneDevice { get; }

      /// <summary>
      /// Get NoInstalledMicrophoneDevice
      /// </summary>
      HorizonRtavDeviceInfo NoInstalledMicrophoneDevice { get; }

      /// <summary>
      /// Get NoInstalledWebcamDevice
      /// </summary>
      HorizonRtavDeviceInfo NoInstalledWebcamDevice { get; }
   }
}
