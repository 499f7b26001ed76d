/*
 * Extension helpers for WPF elements and windows: one queues an automation-focus request on the
 * element's dispatcher, the others read a window's native handle and reposition the window through
 * PInvoke calls without resizing it.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Interop;
using System.Windows.Threading;

namespace EvteTo.ViewClient.Utilities
{
	public static class UIElementExtensions
	{
		public static void SetAutomationPeerFocus( this UIElement @this )
		{
			if( @this == null ) return;
			// Deferred at Background priority so the focus request runs after pending
			// higher-priority dispatcher work.
			@this.Dispatcher.InvokeAsync( r, DispatcherPriority.Background );

			void r()
			{
				// Does nothing unless an automation client listens for property changes and the
				// element can take focus; an existing peer is reused before a new one is created.
				if( AutomationPeer.ListenerExists( AutomationEvents.PropertyChanged ) && @this.Focusable )
				{
					var peer = UIElementAutomationPeer.FromElement( @this ) ?? UIElementAutomationPeer.CreatePeerForElement( @this );
					if( peer == null ) return;
					peer.SetFocus();
				}
			}
		}
	}

	public static class WindowExtensions
	{
		public static IntPtr Handle( this Window @this ) => new WindowInteropHelper( @this ).Handle;
		public static IntPtr EnsureHandle( this Window @this ) => new WindowInteropHelper( @this ).EnsureHandle();
		public static bool   IsValid( this Window @this ) => Handle( @this ) is var handle && handle != IntPtr.Zero && PInvoke.IsWindow( handle );

		public static Rect GetWindowRect( this Window @this ) => PInvoke.GetWindowRect( Handle( @this ) );

		public static void Center( this Window @this, Rect rect )
		{
			if( @this?.IsValid() != true ) return;
			@this.MoveTo( rect.TopLeft );
			var windowRect = @this.GetWindowRect();
			var loc = rect.Center( windowRect.Width, windowRect.Height );
			// If the computed location's top-left falls outside rect, the window is placed at
			// rect's top-left instead.
			if( !rect.Contains( loc.TopLeft ) )
			{
				loc.X = rect.X;
				loc.Y = rect.Y;
			}
			@this.MoveTo( loc.TopLeft );
		}
		public static Window MoveTo( this Window @this, Point location, bool activated = false )
		{
			PInvoke.SetWindowPos( Handle( @this ), IntPtr.Zero, location.X.ToInt32(), location.Y.ToInt32(), 0, 0, SetWindowPos_uFlags.SWP_NOSIZE | SetWindowPos_uFlags.SWP_NOZORDER | (activated ? 0 : SetWindowPos_uFlags.SWP_NOACTIVATE) );
			return @this;
		}
		/// <summary>
		/// Offset is a fraction of rect's size: rect (100,50,800,600) with offset (0.5,0.25) gives
		/// the point (500,200).
		/// </summary>
		public static Window MoveTo( this Window @this, Rect rect, Point offset ) => @this.MoveTo( new Point( rect.X + rect.Width * offset.X, rect.Y + rect.Height * offset.Y ) );

	}
}
