using System.Runtime.InteropServices;

namespace Horizon.Client.Essentials
{
    public sealed partial class KeyboardHelperImplmentation
    {
        /// <summary>
        /// The touch keyboard host (TabTip) COM class; creating it does not start TabTip.exe.
        /// </summary>
        [ComImport]
        [Guid("4ce576fa-83dc-4f88-951c-9d0782b4e376")]
        internal class UIHostNoLaunch
        {
        }
    }
}
