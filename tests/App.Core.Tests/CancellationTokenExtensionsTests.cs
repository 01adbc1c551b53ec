/*
 * Checks that linking a short-lived token to a long-lived one with LinkWith does not keep the
 * short-lived source reachable once it is cancelled: the link is made in a helper, then a forced
 * collection must have freed the source.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Torvitec.App.Core.Threading;

namespace App.Core.Tests;

public class CancellationTokenExtensionsTests
{
    [Fact]
    public void LinkCancelledByItsShortLivedTokenIsLetGoByTheLongLivedOne()
    {
        using var appWide = new CancellationTokenSource();

        var shortLived = LinkAndCancel(appWide.Token);
        GC.Collect();

        Assert.False(shortLived.IsAlive);
    }

    /// <summary>
    /// Not inlined, so the helper's locals cannot stay live in the test's frame and hold the source
    /// through GC.Collect.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static WeakReference LinkAndCancel(CancellationToken appWide)
    {
        var shortLived = new CancellationTokenSource();
        var linked = shortLived.Token.LinkWith(appWide);
        shortLived.Cancel();
        Assert.True(linked.IsCancellationRequested);
        return new WeakReference(shortLived);
    }
}
