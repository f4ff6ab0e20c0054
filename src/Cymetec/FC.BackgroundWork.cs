using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Cymetec
{
    // ---------------------------------------------------------------
    /// Runs work items on a background thread and hands completions back to the main thread.
    // ---------------------------------------------------------------
    public class BackgroundWork : UnityEngine.MonoBehaviour
    {
        private volatile bool isMainThreadWorkPending;
        private Thread workThread;

        private readonly Queue<Job> pendingJobs = new Queue<Job>();
        private readonly Queue<Action> pendingMainThreadWork = new Queue<Action>();
        private readonly AutoResetEvent workReadyEvent = new AutoResetEvent(initialState: false);

        private class Job
        {
            /// <summary>
            /// Completion may be null; the worker then queues nothing for the main thread.
            /// </summary>
            public Job(Action work, Action completion)
            {
                Work = work;
                Completion = completion;
            }

            public Action Work { get; private set; }
            public Action Completion { get; private set; }
        }

        void Start()
        {
            workThread = new Thread(new ThreadStart(() =>
            {
                // declaring this out here since we want to reuse it
                var localJobQueue = new Queue<Job>();
                // Runs for the life of the process; the outer catch keeps a failing pass from
                // ending the thread.
                while (true)
                {
                    try
                    {
                        // AutoResetEvent merges several Set calls made before this wakes into one
                        // signal, so each pass must drain every pending job, not just one.
                        workReadyEvent.WaitOne();

                        // Jobs are moved out under the lock and run after it is released, so
                        // ScheduleBackgroundWork never waits behind a running job.
                        lock (pendingJobs)
                        {
                            while (pendingJobs.Count > 0)
                            {
                                localJobQueue.Enqueue(pendingJobs.Dequeue());
                            }
                        }

                        while (localJobQueue.Count > 0)
                        {
                            var job = localJobQueue.Dequeue();
                            // A job that throws is logged, and its completion is still queued for
                            // the main thread.
                            try { job.Work(); }
                            catch (Exception e) { LogError("Exception running background job: " + e + "\n for job " + job); }

                            if (job.Completion != null)
                            {
                                // Called from the worker thread, so this always queues the
                                // completion for the next Update.
                                ExecuteInMainThread(job.Completion);
                            }
                        }
                    }
                    catch (Exception e) { LogError("Exception running thread loop: " + e); }
                }
            }));
            // A background thread does not keep the process alive when the app quits.
            workThread.IsBackground = true;
            workThread.Start();
        }

        // ---------------------------------------------------------------
        // Update
        // ---------------------------------------------------------------

        void Update()
        {
            // The volatile flag lets frames with nothing queued skip taking the lock.
            if (isMainThreadWorkPending)
            {
                var workQueue = new Queue<Action>();
                lock (pendingMainThreadWork)
                {
                    while (pendingMainThreadWork.Count > 0)
                    {
                        workQueue.Enqueue(pendingMainThreadWork.Dequeue());
                    }
                    // Cleared inside the same lock that sets it, so an action queued during the
                    // drain cannot be left with the flag off.
                    isMainThreadWorkPending = false;
                }

                // Actions run outside the lock so the worker can keep queueing while they execute.
                foreach (var action in workQueue)
                {
                    try { action(); }
                    catch (Exception e) { UnityEngine.Debug.LogWarning("Exception executing work on main thread: " + e); }
                }
            }
        }

        // ---------------------------------------------------------------
        // Public functions
        // ---------------------------------------------------------------

        /// <summary>
        /// Execute a piece of work off the main thread. The work is queued for the background worker thread.
        /// </summary>
        /// <param name="work">A function to run, preferably all of the expensive background work you need.</param>
        /// <param name="onComplete">(optional) A function to run on your main thread when the background thread is complete. Use this to 'wire up' any work that you need to return data to the main thread with.</param>

        public void ScheduleBackgroundWork(Action work, Action onComplete = null)
        {
            var job = new Job(work, onComplete);
            lock (pendingJobs)
            {
                pendingJobs.Enqueue(job);
            }
            workReadyEvent.Set();
        }

        /// <summary> 
		/// Checks if the current thread is the background worker thread.
		/// </summary>
        /// <returns>Whether this is the background thread owned by this worker.</returns>

        public bool IsWorkerThread { get { return Thread.CurrentThread == workThread; } }

        /// <summary>
        /// Runs work on the main thread: immediately when already there, otherwise on the next Update.
        /// </summary>
        public void ExecuteInMainThread(Action work)
        {
            // Only the worker thread queues; a call from any other thread runs the work inline at
            // once.
            if (IsWorkerThread)
            {
                lock (pendingMainThreadWork)
                {
                    pendingMainThreadWork.Enqueue(work);
                    isMainThreadWorkPending = true;
                }
            }
            else
            {
                work();
            }
        }

        // ---------------------------------------------------------------
        // Logging
        // ---------------------------------------------------------------
        private void Log(UnityEngine.LogType logType, string msg)
        {
            if (IsWorkerThread)
            {
                // A null message stays null and gets no suffix.
                if (msg != null)
                {
                    msg = msg + " - NOTE: logging from background workers is expensive and shouldn't be done in production builds";
                }
                if (logType == UnityEngine.LogType.Error || logType == UnityEngine.LogType.Assert)
                {
                    // Log calls from the worker are handed to the main thread and show up on a
                    // later Update.
                    ExecuteInMainThread(() => { FC.Debug.LogError(msg); });
                }
                else if (logType == UnityEngine.LogType.Warning)
                {
                    ExecuteInMainThread(() => { FC.Debug.LogWarning(msg); });
                }
                else
                {
                    ExecuteInMainThread(() => { FC.Debug.Log(msg); });
                }
            }
            else
            {
                if (logType == UnityEngine.LogType.Error || logType == UnityEngine.LogType.Assert)
                {
                    FC.Debug.LogError(msg);
                }
                else if (logType == UnityEngine.LogType.Warning)
                {
                    FC.Debug.LogWarning(msg);
                }
                else
                {
                    FC.Debug.Log(msg);
                }
            }
        }

        public void Log(string msg) { Log(UnityEngine.LogType.Log, msg); }
        public void LogError(string msg) { Log(UnityEngine.LogType.Error, msg); }
        public void LogWarning(string msg) { Log(UnityEngine.LogType.Warning, msg); }
    }
}
