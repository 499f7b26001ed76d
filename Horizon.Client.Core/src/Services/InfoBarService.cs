/*
 * Throttles info bar requests: Show moves its time stamp at most once every five minutes, and the
 * first call always records one.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Horizon.Client.Contracts;

namespace Horizon.Client.Services;

public class InfoBarService : IInfoBarService
{
    private DateTime lastInfoBarTime;
    private bool displayedInfoBar;

    private void InfoBarClicked(object? sender, EventArgs e)
    {
    }

    public void Show(IntPtr hwnd, string content)
    {
        DateTime now;
        if (!displayedInfoBar)
        {
            displayedInfoBar = true;
            now = lastInfoBarTime = DateTime.Now;
        }
        else
        {
            now = DateTime.Now;
        }

        var span = now - lastInfoBarTime;
        // The first call sets lastInfoBarTime to now, so the span is zero and the check passes. A
        // later call at 3 minutes returns early, while a call at 6 minutes moves the stamp
        // forward.
        if (span.TotalMinutes > 0 && span.TotalMinutes < 5)
            return;

        lastInfoBarTime = now;
    }
}
