using System;
using System.Threading;
using System.Threading.Tasks;

namespace ObsaTra
{
    /// <summary>
    /// Pause, Resume and Stop of a run. The crawl is handed the Token, and the ribbon's buttons
    /// call the source.
    /// </summary>
    public class PauseOrCancelTokenSource
    {
        private readonly object sync = new object();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        /// <summary>
        /// Set while paused. Its task completes on Resume, which wakes every waiting fetch.
        /// </summary>
        private TaskCompletionSource<bool> paused;

        public PauseOrCancelTokenSource()
        {
            Token = new PauseOrCancelToken(this);
        }

        public PauseOrCancelToken Token { get; }

        public void Pause()
        {
            lock (sync)
            {
                if (paused == null) { paused = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously); }
            }
        }

        public void Resume()
        {
            TaskCompletionSource<bool> waiting;
            lock (sync)
            {
                waiting = paused;
                paused = null;
            }
            waiting?.SetResult(true);
        }

        public void Cancel()
        {
            cancel.Cancel();
        }

        public bool IsPaused()
        {
            lock (sync)
            {
                return paused != null;
            }
        }

        internal Task WhenResumed()
        {
            lock (sync)
            {
                return paused == null ? Task.CompletedTask : paused.Task;
            }
        }

        internal CancellationToken CancellationToken
        {
            get { return cancel.Token; }
        }
    }

    /// <summary>
    /// What the crawl checks after each fetch: it waits while the run is paused, and ends the run
    /// with OperationCanceledException once it is stopped.
    /// </summary>
    public class PauseOrCancelToken
    {
        private readonly PauseOrCancelTokenSource source;

        internal PauseOrCancelToken(PauseOrCancelTokenSource source)
        {
            this.source = source;
        }

        public Task PauseIfRequested()
        {
            return source.WhenResumed();
        }

        public void CancelIfRequested()
        {
            source.CancellationToken.ThrowIfCancellationRequested();
        }
    }
}
