/*
 * Counts windows between a will-exit and their did-exit or removal, reporting true when the last
 * one leaves. Once exit animations finish outside fullscreen, a one-shot flag is armed, and
 * whichever of become-key or fallback arrives first consumes it.
 */
using System.Collections.Generic;

namespace Horizon.Client.Services;

/// <summary>
/// Tracks fullscreen exit transitions so the host can explicitly reassign key after the
/// animated exit window settles and when that window finally closes.
/// </summary>
internal sealed class FullscreenExitSurvivorTracker<TWindow>
    where TWindow : class
{
    private readonly HashSet<TWindow> pendingExitWindows = new();

    public bool IsAwaitingKeyReassignment { get; private set; }

    public int PendingExitCount => this.pendingExitWindows.Count;

    public void OnWillExit(TWindow window)
    {
        // A new exit disarms any earlier flag, so a stale reassignment cannot fire mid-transition.
        this.IsAwaitingKeyReassignment = false;
        this.pendingExitWindows.Add(window);
    }

    /// <summary>
    /// True only if this window was pending and was the last one; a repeated call gives false.
    /// </summary>
    public bool OnDidExit(TWindow window) =>
        this.pendingExitWindows.Remove(window) && this.pendingExitWindows.Count == 0;

    public bool OnWindowRemoved(TWindow window) =>
        this.pendingExitWindows.Remove(window) && this.pendingExitWindows.Count == 0;

    public bool OnAllExitAnimationsComplete(bool isFullscreen)
    {
        this.IsAwaitingKeyReassignment = !isFullscreen;
        return this.IsAwaitingKeyReassignment;
    }

    public bool OnDidBecomeKey() => this.ConsumeAwaitingKeyReassignment();

    public bool OnFallbackElapsed() => this.ConsumeAwaitingKeyReassignment();

    private bool ConsumeAwaitingKeyReassignment()
    {
        if (!this.IsAwaitingKeyReassignment)
        {
            return false;
        }

        this.IsAwaitingKeyReassignment = false;
        return true;
    }
}
