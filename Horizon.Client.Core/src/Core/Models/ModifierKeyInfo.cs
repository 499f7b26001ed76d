/*
 * Plain data holder that pairs a key name with a bitmap icon and an IsIcon flag.
 */
using Avalonia.Media.Imaging;

namespace Horizon.Client.Core.Models
{
    public class ModifierKeyInfo
    {
        public string Name { get; set; }
        public Bitmap Icon { get; set; }
        public bool IsIcon { get; set;}
    }
}
