/*
 * Exposes a native list handle as a sequence of element pointers. The element count is read once
 * in the constructor, and each enumeration fetches elements by index from 0 to Count - 1 through
 * HzList.GetData.
 */
using System.Collections;
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK
{
    public class HorizonList : HorizonObject, IEnumerable<nint>
    {
        private readonly Action<nint> disposeHandle;

        public int Count { get; init; }

        public HorizonList(nint handle, Action<nint> disposeHandle) : base(handle)
        {
            this.disposeHandle = disposeHandle;
            Count = HzList.Length(Handle);
        }

        public IEnumerator<nint> GetEnumerator()
        {
            for (var i = 0; i < Count; i++)
            {
                yield return HzList.GetData(Handle, i);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            for (var i = 0; i < Count; i++)
            {
                yield return HzList.GetData(Handle, i);
            }
        }

        protected override void DisposeHandle()
        {
            // Releasing the native list is left to the delegate passed in by the caller; a null
            // delegate releases nothing.
            disposeHandle?.Invoke(Handle);
        }
    }
}
