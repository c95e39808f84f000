/*
 * Exercises GOThreadPool only through its public calls: items are queued as key and delegate
 * pairs, HasMoreWork is polled until false, and GetAvailableThreadCount is checked afterward. The
 * tests cover the two-thread limit, a separate thread per item, logging and skipping an item whose
 * delegate is not a ParameterizedThreadStart, and Dispose stopping new starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GOSyncUtils;
using Xunit;

namespace GOSyncUtils.Tests
{
    public class GOThreadPoolTests
    {
        static void WaitForWork(GOThreadPool pool)
        {
            while (pool.HasMoreWork())
            {
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void RunsEachItemOnceOnItsOwnThreadAtMostTwoAtOnce()
        {
            var ran = new List<KeyValuePair<object, Thread>>();
            int running = 0, mostRunning = 0;
            // Both counters change under the lock on ran, so mostRunning records the peak number
            // of items sleeping at once. With five 100 ms items and two slots, that peak should be
            // 2.
            ParameterizedThreadStart work = key =>
            {
                lock (ran)
                {
                    mostRunning = Math.Max(mostRunning, ++running);
                }
                // A worker that sleeps must still count as work in progress.
                Thread.Sleep(100);
                lock (ran)
                {
                    running--;
                    ran.Add(new KeyValuePair<object, Thread>(key, Thread.CurrentThread));
                }
            };

            using (var pool = new GOThreadPool(2))
            {
                for (int key = 0; key < 5; key++)
                {
                    pool.QueueWorkItem(new KeyValuePair<Object, Delegate>(key, work));
                }
                WaitForWork(pool);

                // Sorting removes the dependence on completion order, which varies between worker
                // threads.
                Assert.Equal(new object[] { 0, 1, 2, 3, 4 }, ran.Select(r => r.Key).OrderBy(k => k));
                // Five distinct Thread objects means no thread ran a second item.
                Assert.Equal(5, ran.Select(r => r.Value).Distinct().Count());
                Assert.Equal(2, mostRunning);
                // Finished slots are counted back on the management thread's next pass.
                Assert.True(SpinWait.SpinUntil(() => pool.GetAvailableThreadCount() == 2, 1000));
            }
        }

        [Fact]
        public void DropsAndLogsAnItemItCannotStart()
        {
            // Deleting the log first keeps a message from an earlier run from satisfying the
            // Contains check.
            File.Delete("ABRIDGED_LOG.log");
            bool goodRan = false;
            using (var pool = new GOThreadPool(2))
            {
                // An Action takes no argument, so the pool cannot start it as a parameterized
                // item; the item queued after it must still run.
                pool.QueueWorkItem(new KeyValuePair<Object, Delegate>("bad", new Action(() => { })));
                pool.QueueWorkItem(new KeyValuePair<Object, Delegate>("good",
                    new ParameterizedThreadStart(key => goodRan = true)));
                WaitForWork(pool);
            }

            Assert.True(goodRan);
            Assert.Contains("Exception while trying to start a queued thread.", File.ReadAllText("ABRIDGED_LOG.log"));
        }

        [Fact]
        public void DisposeStopsStartingWork()
        {
            bool ran = false;
            var pool = new GOThreadPool(2);
            pool.Dispose();
            // Queued after Dispose, the item should never start. HasMoreWork is expected to stay
            // true because the item stays queued.
            pool.QueueWorkItem(new KeyValuePair<Object, Delegate>(null, new ParameterizedThreadStart(key => ran = true)));
            Thread.Sleep(200);

            Assert.False(ran);
            Assert.True(pool.HasMoreWork());
        }
    }
}
