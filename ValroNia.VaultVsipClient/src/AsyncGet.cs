/*
 * Runs file retrievals from Vault in the background, one request at a time, and reports their
 * progress on the Visual Studio status bar. Schedule updates the status bar, enqueues the request
 * on a shared static queue, and starts a worker thread only when none is running. The worker's
 * Start loop drains that queue, calls Get for each request, checks every response status and hands
 * either null or the caught exception to the request's callbacks. Status bar text and the shared
 * file counters are changed only on the UI thread, by direct calls or through UIThreadTask.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientUILib;
using VaultLib;

namespace ValroNia.VaultVsipClient
{
    internal sealed class AsyncGet
    {
        #region Struct

        /// <summary>
        /// Carries the counter changes for UpdateProgress through the single object argument that
        /// UIThreadTask passes, for when Schedule runs off the UI thread.
        /// </summary>
        internal class UpdateProgressState
        {
            #region Member Variables

            public uint _pendingDelta;
            public uint _completedDelta;
            public bool _forceComplete;

            #endregion

            #region Construction

            public UpdateProgressState(uint pendingDelta, uint completedDelta, bool forceComplete)
            {
                _pendingDelta = pendingDelta;
                _completedDelta = completedDelta;
                _forceComplete = forceComplete;
            }

            #endregion

            #region Properties

            public uint PendingDelta
            {
                get { return _pendingDelta; }
            }

            public uint CompletedDelta
            {
                get { return _completedDelta; }
            }

            public bool ForceComplete
            {
                get { return _forceComplete; }
            }

            #endregion
        }

        /// <summary>
        /// The only instance is _getThread, so the object Start locks on is the same one Schedule
        /// locks on.
        /// </summary>
        public class GetThread
        {
            public void Start()
            {
                try
                {
                    // The loop ends as soon as the queue is empty. Requests enqueued after this
                    // point are handled by the new thread that the finally block below starts, or
                    // that Schedule starts once it finds _isRunning false.
                    while (_pendingRequestQueue.Count > 0)
                    {
                        AsyncGetRequest asyncRequest;
                        lock (this)
                        {
                            asyncRequest = _pendingRequestQueue.Dequeue();
                        }
                        try
                        {
                            // The request listens for WorkingFileUpdatedEvent only while its own
                            // Get runs; the finally block removes it even when Get or a status
                            // check throws.
                            Vault.Instance.CI.EventEngine.addListener(asyncRequest, typeof(WorkingFileUpdatedEvent));
                            VaultGetResponse[] responseArray = Vault.Instance.CI.Get(asyncRequest.Files,
                                true, // replaceReadonlyFiles
                                asyncRequest.WriteOption,
                                asyncRequest.FileTimeOption,
                                asyncRequest.MergeOption,
                                asyncRequest.PromptData);

                            foreach (VaultGetResponse response in responseArray)
                            {
                                // Any status other than these two values ends the checks and turns
                                // the request into a failure: the catch below passes the exception
                                // to the callbacks instead of null.
                                if (response.Response.Status != 0 
                                    && response.Response.Status != 1590)
                                {
                                    throw new VsipClientVaultException(response.Response.Status);
                                }
                            }

                            // Both callbacks are optional and both run when set, files first, then
                            // folder; a null second argument means the Get succeeded.
                            if (asyncRequest.GetFilesCompleteCallback != null)
                                asyncRequest.GetFilesCompleteCallback(asyncRequest.GetCompleteState, null);

                            if (asyncRequest.GetFolderCompleteCallback != null)
                                asyncRequest.GetFolderCompleteCallback(asyncRequest.DiskFolderPath, null);
                        }
                        catch (Exception ex)
                        {
                            // Catching per request keeps one failure from ending the loop, so
                            // later requests in the queue are still processed.
                            Logger.Log.WriteLine_Urgent(ex);

                            if (asyncRequest.GetFilesCompleteCallback != null)
                                asyncRequest.GetFilesCompleteCallback(asyncRequest.GetCompleteState, ex);

                            if (asyncRequest.GetFolderCompleteCallback != null)
                                asyncRequest.GetFolderCompleteCallback(asyncRequest.DiskFolderPath, ex);
                        }
                        finally
                        {
                            Vault.Instance.CI.EventEngine.removeListener(asyncRequest, typeof(WorkingFileUpdatedEvent));
                            // Requests without a count had SetGetText shown when scheduled, so
                            // they get the done text here, on the UI thread, whether Get succeeded
                            // or failed; counted requests leave the text to UpdateProgress.
                            if (asyncRequest.ShowCountInStatusBar == false)
                                UIThreadTask.Schedule(new UIThreadTask(SetDoneText));
                        }
                    }
                }
                catch (Exception e)
                {
                    // Catches what escapes the per-request handling, such as an exception thrown
                    // by a callback inside the catch block, so the thread still reaches the outer
                    // finally and decides whether to restart.
                    Logger.Log.WriteLine_Urgent(e);
                }
                finally
                {
                    lock (this)
                    {
                        Logger.Log.WriteLine("VSIP IDE", "Asynch Get Thread terminating.");
                        // Tested and cleared under the same lock Schedule takes, since Start runs
                        // on the _getThread instance, so "this" and _getThread are one object. A
                        // request that Schedule enqueued after the loop's last test, while
                        // _isRunning was still true, gets a new thread here; otherwise a later
                        // Schedule sees the thread as stopped and starts a new one.
                        _isRunning = _pendingRequestQueue.Count > 0;
                        if (_isRunning)
                            new Thread(new ThreadStart(Start)).Start();
                    }
                }
            }
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// Queue is not thread-safe, so Schedule enqueues and the worker dequeues only while
        /// holding the lock on _getThread.
        /// </summary>
        private static readonly Queue<AsyncGetRequest> _pendingRequestQueue = new Queue<AsyncGetRequest>();
        private static readonly GetThread _getThread = new GetThread();
        /// <summary>
        /// True from the first Schedule that finds it false until the worker's final block sees an
        /// empty queue; set and cleared under the _getThread lock.
        /// </summary>
        private static bool _isRunning = false;

        // These are the variables dedicated to updating the progress on the status
        // bar.  They are shared by all requests.  If different documents are being retrieved
        // simultaneously, they will share the same status bar counters.
        private static uint _pendingFileCount = 0;
        private static uint _completedFileCount = 0;
        /// <summary>
        /// Passed by ref to IVsStatusbar.Progress, which keeps the identity of its progress bar in
        /// it between calls; reset to 0 together with the counts.
        /// </summary>
        private static uint _statusBarCookie = 0;

        #endregion

        #region Public

        public static void Schedule(AsyncGetRequest request)
        {
            // A counted request adds its file count to the shared pending total; for example, 3
            // files arriving while 2 of 5 are done makes the bar read 2/8.
            if (request.ShowCountInStatusBar)
            {
                // Update the number of pending files...we need to do this on the UI thread.
                UpdateProgressState state = new UpdateProgressState((uint)request.Files.Length, 0, false);
                // UpdateProgress and SetGetText assert that they run on the UI thread, so a caller
                // on another thread queues them with UIThreadTask instead.
                if (VsipUtility.IsUIThread())
                    UpdateProgress(state);
                else
                    UIThreadTask.Schedule(new UIThreadTask(UpdateProgress, state));
            }
            else
            {
                if (VsipUtility.IsUIThread())
                    SetGetText();
                else
                    UIThreadTask.Schedule(new UIThreadTask(SetGetText));
            }

            // Only the first caller since the worker last stopped starts a thread. Later requests
            // join the queue that the running loop drains, enqueued under the lock it dequeues under.
            lock (_getThread)
            {
                _pendingRequestQueue.Enqueue(request);

                // Is it already running?
                if (_isRunning)
                    return;

                _isRunning = true;
            }

            // The thread starts outside the lock; _isRunning is already true, so a concurrent
            // Schedule only enqueues and returns.
            Logger.Log.WriteLine("VSIP IDE", "Asynch Get Thread starting.");

            // Start it running...
            Thread getThread = new Thread(new ThreadStart(_getThread.Start));
            getThread.Start();
        }

        /// <summary>
        /// Failures from the status bar service are logged and not rethrown, so a text update never
        /// stops a retrieval.
        /// </summary>
        public static void SetGetText()
        {
            VsipUtility.AssertUIThread();
            try
            {
                IVsStatusbar statusBar = Package.GetGlobalService(typeof(SVsStatusbar)) as IVsStatusbar;
                if (statusBar != null)
                    VsipUtility.LogErrorIfFailed(
                        statusBar.SetText(string.Format("Retrieving files from {0}...", Brander.ShortProductName)));
            }
            catch (Exception e)
            {
                Logger.Log.WriteLine_Urgent(e, "Unable to set status bar text.");
            }
        }

        public static void SetDoneText()
        {
            VsipUtility.AssertUIThread();
            try
            {
                IVsStatusbar statusBar = Package.GetGlobalService(typeof(SVsStatusbar)) as IVsStatusbar;
                if (statusBar != null)
                    VsipUtility.LogErrorIfFailed(
                        statusBar.SetText(string.Format("Done retrieving files from {0}.", Brander.ShortProductName)));
            }
            catch (Exception e)
            {
                Logger.Log.WriteLine_Urgent(e, "Unable to set status bar text.");
            }
        }

        /// <summary>
        /// UIThreadTask entry point that unpacks the state built in Schedule.
        /// </summary>
        public static void UpdateProgress(object state)
        {
            UpdateProgressState us = (UpdateProgressState)state;
            UpdateProgress(us.PendingDelta, us.CompletedDelta, us.ForceComplete);
        }

        public static void UpdateProgress(uint pendingDelta, uint completedDelta, bool forceComplete)
        {
            VsipUtility.AssertUIThread();
            // Locking on the type keeps the two counts and the cookie consistent as one unit.
            lock (typeof(AsyncGet))
            {
                // Update the counts.
                if (forceComplete)
                {
                    // The deltas are ignored; marking every pending file as completed makes
                    // inProgress 0, so the reset below runs.
                    _completedFileCount = _pendingFileCount;
                }
                else
                {
                    _pendingFileCount += pendingDelta;
                    _completedFileCount += completedDelta;
                }

                int inProgress = 0;

                // For example, pending 5 and completed 2 give inProgress 1 and the text "(2/5)";
                // pending 5 and completed 5 give 0 and the done text.
                if ((_pendingFileCount - _completedFileCount) > 0)
                    inProgress = 1; // 1 = true

                try
                {
                    IVsStatusbar statusBar =
                        Package.GetGlobalService(typeof (SVsStatusbar)) as IVsStatusbar;
                    if (statusBar != null)
                    {
                        string text;
                        if (inProgress == 1)
                            text = string.Format("Retrieving files from {0} ({1}/{2})...", 
                                Brander.ShortProductName, _completedFileCount, _pendingFileCount);
                        else
                            text = string.Format("Done retrieving files from {0}.", Brander.ShortProductName);

                        // With no pending files there is no range for a bar, so only the text is
                        // set.
                        if (_pendingFileCount > 0)
                        {
                            VsipUtility.LogErrorIfFailed(
                                statusBar.Progress(ref _statusBarCookie, inProgress, text,
                                _completedFileCount, _pendingFileCount));
                        }
                        else
                        {
                            VsipUtility.LogErrorIfFailed(statusBar.SetText(text));
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Log.WriteLine_Urgent(e, "Unable to update status bar progress.");
                }

                // Should we reset everything?
                if (inProgress == 0)
                {
                    // Once nothing remains, the counts and cookie return to zero so the next batch
                    // starts a new bar from 0/N instead of adding to finished totals.
                    _statusBarCookie = 0;
                    _completedFileCount = 0;
                    _pendingFileCount = 0;
                }
            } // lock
        }

        #endregion
    }
}
