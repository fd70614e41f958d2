/*
 * Drives PauseOrCancelTokenSource through its token. PauseIfRequested gives a completed task while
 * the source is not paused, and a pending one from Pause until Resume. CancelIfRequested throws
 * OperationCanceledException once Cancel has been called. The 50 ms delays give a task time to
 * finish before the test checks that it is still pending. WaitAsync with five seconds makes a wait
 * that never ends fail with a timeout instead of hanging the run.
 */
using System;
using System.Threading.Tasks;
using ObsaTra;
using Xunit;

namespace ObsaTra.Tests
{
    /// <summary>
    /// The run control behind the ribbon's Pause, Resume and Stop.
    /// </summary>
    public class PauseOrCancelTests
    {
        [Fact]
        public async Task PauseWaitsUntilResume()
        {
            PauseOrCancelTokenSource cts = new PauseOrCancelTokenSource();
            Assert.True(cts.Token.PauseIfRequested().IsCompleted);

            cts.Pause();
            Task waiting = cts.Token.PauseIfRequested();
            await Task.Delay(50);
            Assert.False(waiting.IsCompleted);

            cts.Resume();
            await waiting.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.False(cts.IsPaused());
        }

        [Fact]
        public void CancelThrows()
        {
            PauseOrCancelTokenSource cts = new PauseOrCancelTokenSource();
            // Before Cancel, this call must return normally; an exception here fails the test.
            cts.Token.CancelIfRequested();
            cts.Cancel();
            Assert.ThrowsAny<OperationCanceledException>(() => cts.Token.CancelIfRequested());
        }

        /// <summary>
        /// What Stop does to a paused run: a fetch waiting in the pause wakes and ends the run.
        /// </summary>
        [Fact]
        public async Task StopWhilePausedEndsWaitingTask()
        {
            PauseOrCancelTokenSource cts = new PauseOrCancelTokenSource();
            PauseOrCancelToken ct = cts.Token;
            cts.Pause();
            Task fetch = Task.Run(async () =>
            {
                await ct.PauseIfRequested();
                ct.CancelIfRequested();
            });
            await Task.Delay(50);
            Assert.False(fetch.IsCompleted);

            // Resume releases the fetch held in PauseIfRequested, and Cancel makes its next
            // CancelIfRequested throw. The fetch task then faults with an
            // OperationCanceledException, which ThrowsAnyAsync also accepts as a derived type.
            if (cts.IsPaused()) { cts.Resume(); }
            cts.Cancel();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => fetch.WaitAsync(TimeSpan.FromSeconds(5)));
        }
    }
}
