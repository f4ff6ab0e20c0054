/*
 * Checks the in-memory cache's eviction order and its removal callback, and that background work
 * runs on another thread while its completion runs back on the main thread.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

public class CacheAndWorkTests
{
    [Fact]
    public void FullCacheEvictsTheOldestEntryAndReportsIt()
    {
        var removed = new List<string>();
        // A cache of three entries whose callback records each removed value.
        var cache = new FCCacheMemory<string>(3, 1, removed.Add);
        cache.Add("a", "A");
        // The short sleeps keep the entries' ages apart, so the oldest is unambiguous.
        Thread.Sleep(2);
        cache.Add("b", "B");
        Thread.Sleep(2);
        cache.Add("c", "C");
        Thread.Sleep(2);
        Assert.Equal("A", cache.Get("a"));   // a is now the newest, b the oldest

        // The cache is full, so adding d drops b, the oldest, and reports B.
        cache.Add("d", "D");

        Assert.Equal(new[] { "B" }, removed);
        Assert.Null(cache.Get("b"));
        Assert.Equal("A", cache.Get("a"));
        Assert.Equal("D", cache.Get("d"));
    }

    [Fact]
    public void AKeyDeletedAndAddedAgainKeepsItsNewEntryWhenItsOldSlotComesUp()
    {
        var removed = new List<string>();
        var cache = new FCCacheMemory<string>(3, 2, removed.Add);
        foreach (string key in new[] { "a", "b", "c" })
        {
            cache.Add(key, key.ToUpper());
            Thread.Sleep(2);
        }
        cache.Delete("a");   // the oldest: the slot after the cursor
        cache.Add("a", "A2");   // into b's slot
        // a's new entry survives its old slot being reused: only A and B are reported.
        cache.Add("d", "D");   // into the deleted a's slot

        Assert.Equal(new[] { "A", "B" }, removed);
        Assert.Equal("A2", cache.Get("a"));
    }

    [Fact]
    public void BackgroundWorkRunsOffTheMainThreadAndCompletesOnIt()
    {
        Engine.Fresh();
        var work = new GameObject("work").AddComponent<Cymetec.BackgroundWork>();
        Engine.Frames(1);
        int mainThread = Thread.CurrentThread.ManagedThreadId, workThread = 0, completionThread = 0;
        var done = new ManualResetEventSlim();
        work.ScheduleBackgroundWork(() => { workThread = Thread.CurrentThread.ManagedThreadId; }, () => { completionThread = Thread.CurrentThread.ManagedThreadId; done.Set(); });

        // Until runs frames on this thread, which is where the completion is expected to run.
        Engine.Until(() => done.IsSet);
        Assert.NotEqual(mainThread, workThread);
        Assert.Equal(mainThread, completionThread);
    }
}
