/*
 * Holds a rectangle's four integer edges: left, top, right, bottom.
 */
using System.Windows;

namespace EvteTo.ViewClient.Utilities
{
    internal struct InternalRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
