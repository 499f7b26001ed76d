/*
 * Converts between Avalonia Size and HorizonSize. The integer direction rounds each dimension half
 * away from zero through ToInt32, so 10.5 becomes 11 and -10.5 becomes -11.
 */
using Avalonia;
using Horizon.Client.SDK;

namespace Horizon.Client.Extensions
{
    public static class HorizonSizeExtensions
    {
        public static Size ToSize(this HorizonSize @this) => new Size(@this.Width, @this.Height);

        public static HorizonSize ToHorizonSize(this Size @this) => new HorizonSize(@this.Width.ToInt32(),
            @this.Height.ToInt32());
    }
}
