/*
 * Plain data holder for a key's name, bitmap icon, IsIcon flag and integer scan code.
 */
using Avalonia.Media.Imaging;

namespace Horizon.Client.Core.Models
{
    public class ScanCodesKey
    {
        public string Name { get; set; }
        public Bitmap Icon { get; set; }
        public bool IsIcon { get; set; }
        public int ScanCode { get; set; }
    }
}
