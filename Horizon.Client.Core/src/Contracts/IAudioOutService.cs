using System.Collections.Generic;
using Horizon.Client.SDK;

namespace Horizon.Client.Contracts
{
   /// <summary>
   /// Interface of audio out service.
   /// </summary>
   public interface IAudioOutService
   {
      /// <summary>
      /// Gets the audio out devices of the endpoint machine.
      /// </summary>
      /// <returns>The audio out devices of the endpoint machine.</returns>
      IList<HorizonAudioOutDeviceInfo> DeviceList { get; }

      /// <summary>
      /// Gets the default device on the endpoint machine.
      /// </summary>
      HorizonAudioOutDeviceInfo DefaultDevice { get; }

      /// <summary>
      /// Gets the all device of the endpoint machine.
      /// </summary>
      HorizonAudioOutDeviceInfo AllDevice { get; }

      /// <summary>
      /// Gets or sets the preferred devices.
      /// </summary>
      /// <remarks>
      /// A preferred device could be same as <see cref="DefaultDevice"/>
      /// or <see cref="AllDevice"/>.
      /// </remarks>
      IList<HorizonAudioOutDeviceInfo> PreferredDeviceList { get; set; }

      /// <summary>
      /// Gets or sets the behavior when no preferred device is valid.
      /// </summary>
      HorizonAudioOutDeviceOption DeviceOption { get; set; }
   }
}
