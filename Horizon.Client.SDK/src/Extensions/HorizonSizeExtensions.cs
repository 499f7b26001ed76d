/*
 * Converts between HorizonSize and HzSize in both directions by copying the width and height
 * values.
 */
namespace Horizon.Client.SDK.Extensions
{
    public static class HorizonSizeExtensions
    {
        public static HzSize ToHzSize(this HorizonSize size)
            => new() { width = size.Width, height = size.Height };

        public static HorizonSize ToHorizonSize(this HzSize size)
            => new(size.width, size.height);
    }
}
