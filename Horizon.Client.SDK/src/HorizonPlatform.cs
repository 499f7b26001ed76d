/*
 * Static facade over platform and build information. Each property forwards to Current, which
 * comes from a singleton holder whose factory builds a HorizonPlatformImplementation. Internal
 * code can swap in another IHorizonPlatform through SetCurrent.
 */
namespace Horizon.Client.SDK
{
    public class HorizonPlatform
    {
        public static IHorizonPlatform Current => holder.Current;

        private static readonly OverridableSingleton<IHorizonPlatform> holder =
         new OverridableSingleton<IHorizonPlatform>(() =>
         {
             return new HorizonPlatformImplementation();
         });

        /// <summary>
        /// Every property reads Current on each access, so an override set here affects all later
        /// reads.
        /// </summary>
        internal static void SetCurrent(IHorizonPlatform implementation)
        {
            holder.SetOverride(implementation);
        }

        /// <summary>
        /// The value is composed by the implementation, not here; the default joins ProductVersion
        /// and BuildNumber with a hyphen.
        /// </summary>
        public static string ProductBuild
        {
            get
            {
                return Current.ProductBuild;
            }
        }

        public static string MarketVersion
        {
            get
            {
                return Current.MarketVersion;
            }
        }

        public static string CopyrightYears
        {
            get
            {
                return Current.CopyrightYears;
            }
        }

        public static string ProductVersion
        {
            get
            {
                return Current.ProductVersion;
            }
        }

        public static string BuildNumber
        {
            get
            {
                return Current.BuildNumber;
            }
        }

        public static string Domain
        {
            get
            {
                return Current.Domain;
            }
        }

        /// <summary>
        /// HostName, IpAddress and MacAddress return whatever the current implementation reports;
        /// the default queries the last two again on every read.
        /// </summary>
        public static string HostName
        {
            get
            {
                return Current.HostName;
            }
        }

        public static string IpAddress
        {
            get
            {
                return Current.IpAddress;
            }
        }

        public static string MacAddress
        {
            get
            {
                return Current.MacAddress;
            }
        }
    }
}
