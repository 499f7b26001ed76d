/*
 * Wraps a Windows Forms Screen as an IMonitor by copying its geometry and identity into a
 * ScreenInfo snapshot at construction, so later reads do not consult the Screen again. DPI is
 * fetched lazily through the per-monitor DPI call, with a device-context fallback, then cached.
 * Scale and the WPF DpiScale are derived from that cached DPI.
 */
using System.Windows.Forms;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Controls.Extensions;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;

namespace EvteTo.Horizon.Client.UI.Models
{
   using Rect = System.Windows.Rect;
   using DpiScale = System.Windows.DpiScale;

   internal class Monitor : IMonitor
   {
      public Monitor(Screen screen, int index)
      {
         this.screen = new(screen);
         Index = index;
      }

      public int Index { get; private init; }

      public Rect WorkingArea => screen.WorkingArea;

      public bool Primary => screen.Primary;

      public string DeviceName => screen.DeviceName;

      public Rect Bounds => screen.Bounds;

      public int BitsPerPixel => screen.BitsPerPixel;

      public uint Dpi
      {
         get
         {
            // Zero marks "not yet computed"; if both queries yield zero, the lookup runs again on
            // the next read.
            if (dpi == 0)
            {
               // Type 0 asks for the effective DPI, and the handle passed as HMONITOR is the value
               // stored from screen.GetHashCode(). The vertical DPI is discarded.
               HRESULT hres = PInvoke.GetDpiForMonitor(
                  new HMONITOR(screen.Handle), 0, out dpi, out var d);
               if (hres.Failed)
               {
                  // Fallback: the DC of the whole screen (null window) gives the system-wide
                  // horizontal DPI, and the DC is released right after.
                  HWND hwnd = HWND.Null;
                  HDC hdc = PInvoke.GetDC(hwnd);
                  dpi = (uint)PInvoke.GetDeviceCaps(
                     hdc,
                     GET_DEVICE_CAPS_INDEX.LOGPIXELSX);
                  PInvoke.ReleaseDC(hwnd, hdc);
               }
            }

            return dpi;
         }
      }

      public double Scale
      {
         get
         {
            if (scale == 0)
            {
               // Relative to the 96 DPI baseline, so 144 DPI gives 1.5.
               scale = Dpi / 96d;
            }

            return scale;
         }
      }

      /// <summary>
      /// Same ratio on both axes, built once and then cached.
      /// </summary>
      public DpiScale DpiScale =>
         dpiScale ??= new DpiScale(Dpi / 96D, Dpi / 96D);

      private struct ScreenInfo
      {
         public ScreenInfo(Screen screen)
         {
            Handle = screen.GetHashCode();
            WorkingArea = screen.WorkingArea.ToRect();
            Bounds = screen.Bounds.ToRect();
            Primary = screen.Primary;
            DeviceName = screen.DeviceName;
            BitsPerPixel = screen.BitsPerPixel;
         }

         public nint Handle { get; private init; }

         public Rect WorkingArea { get; private init; }

         public bool Primary { get; private init; }

         public string DeviceName { get; private init; }

         public Rect Bounds { get; private init; }

         public int BitsPerPixel { get; private init; }
      }

      private ScreenInfo screen;

      private uint dpi;
      private double scale;
      private DpiScale? dpiScale;
   }
}
