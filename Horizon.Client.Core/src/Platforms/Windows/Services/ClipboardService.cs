/*
 * Windows clipboard service whose SetText accepts text and returns without acting on it.
 */
using Horizon.Client.Platforms.Windows.Controls;

namespace Horizon.Client.Platforms.Windows.Services
{
    public class ClipboardService : Client.Contracts.IClipboardService
    {
        public void SetText(string content)
        {
            
        }
    }
}
