/*
 * Owns one background worker thread and the TaskControl it reports through, and exposes that
 * control's logs, status and result to other threads. Start stops any previous run, resets the
 * control, marks it running and launches xThread, which runs the subclass's xProcess and clears
 * the running mark however it ends. Stop signals the task and its registered child controls, waits
 * for the children, then joins the thread for up to an hour before aborting it. Registering the
 * control with a parent lets the parent's Stop reach this task.
 */
using System;
using System.Linq;
using System.Threading;

namespace Lorletor.Utils
{
    public abstract class ThreadedTask : IDisposable
    {
        /// <summary>
        /// 3,600,000 ms is one hour.
        /// </summary>
        protected const int MAX_WAIT_TIME_MS = 3600000;

        /// <summary>
        /// A thread that has finished still counts as busy while any registered child reports
        /// running. It is false before the first Start and after Stop.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                if (mThread != null)
                {
                    if (mThread.IsAlive)
                        return true;
                    return mCtrl.ChildTasks.Any(r => r.ThreadCom.IsRunning);
                }
                return false;
            }
        }

        public TaskControl.LogEntry[] TakeLogs
        {
            get
            {
                return mCtrl.TakeLogs;
            }
        }

        public TaskControl.CurrentStatus Status
        {
            get
            {
                return mCtrl.Status;
            }
        }

        public TaskControl.TaskResult Result
        {
            get
            {
                return mCtrl.Result;
            }
        }

        public DISPLAYMODE DisplayMode
        {
            get
            {
                return (DISPLAYMODE)mDisplayMode.Value;
            }
        }

        public TaskControl Control
        {
            get
            {
                return mCtrl;
            }
        }

        public ThreadedTask()
        {
            mDisplayMode = new ThreadInt(0);
        }

        public virtual void Dispose()
        {
            Stop(TaskControl.STOPREASON.Cancel);
            SetAsChildTask(null);
        }

        /// <summary>
        /// Moving to another parent unregisters from the old one first; null just detaches.
        /// </summary>
        public virtual void SetAsChildTask(TaskControl parentCtrl)
        {
            if ((mParentCtrl != null) && (mParentCtrl != parentCtrl))
                mParentCtrl.UnregisterChildTask(mCtrl);

            mParentCtrl = parentCtrl;

            if (mParentCtrl != null)
                mParentCtrl.RegisterChildTask(mCtrl);
        }

        /// <summary>
        /// IsRunning is set before the thread starts, so WaitForStopped on this control waits from
        /// the moment Start returns. If the thread fails to start, the mark is cleared and the
        /// error rethrown.
        /// </summary>
        public virtual void Start()
        {
            Stop(TaskControl.STOPREASON.Cancel);

            mCtrl.Reset();

            mThread = new Thread(xThread);
            mThread.IsBackground = true;

            mCtrl.ThreadCom.IsRunning = true;

            try
            {
                mThread.Start();
            }
            catch
            {
                mCtrl.ThreadCom.IsRunning = false;
                throw;
            }
        }

        public virtual void StartIfReq()
        {
            if (!IsBusy)
                Start();
        }

        public virtual void StopAsync(TaskControl.STOPREASON reason)
        {
            mCtrl.SignalStop(reason);
        }

        /// <summary>
        /// All children are signalled before any is waited on, so they wind down together. The
        /// child waits have no timeout; only the join of this thread is bounded.
        /// </summary>
        public virtual void Stop(TaskControl.STOPREASON reason)
        {
            if (mThread == null)
                return;

            StopAsync(reason);

            foreach (var childTask in mCtrl.ChildTasks)
                childTask.SignalStop(reason);

            foreach (var childTask in mCtrl.ChildTasks)
                childTask.WaitForStopped();

            if (!mThread.Join(MAX_WAIT_TIME_MS))
                mThread.Abort();

            mThread = null;

            mCtrl.ThreadCom.IsRunning = false;
        }

        public virtual void SetDebugLoggers(IDebugLog[] loggers)
        {
            mCtrl.SetDebugLoggers(loggers);
        }

        /// <summary>
        /// Exception_ThreadShouldEnd and ThreadAbortException end the thread quietly. Any other
        /// exception leaves the thread after the finally block clears IsRunning.
        /// </summary>
        protected void xThread()
        {
            try
            {
                try
                {
                    mCtrl.ThreadCom.IsRunning = true;
                    xProcess();
                }
                catch (Exception_ThreadShouldEnd)
                {
                }
                catch (ThreadAbortException)
                {
                }
            }
            finally
            {
                mCtrl.ThreadCom.IsRunning = false;
            }
        }

        protected abstract void xProcess();

        protected void xSetDisplayMode(DISPLAYMODE mode)
        {
            mDisplayMode.Value = (int)mode;
        }

        protected void xSleep(int ms)
        {
            mCtrl.Sleep(ms);
        }

        protected readonly TaskControl mCtrl = new TaskControl();
        private ThreadInt mDisplayMode;
        protected TaskControl mParentCtrl;
        private Thread mThread;

        public enum DISPLAYMODE
        {
            Standard,
            Readonly,
            Readonly_NoBars
        }
    }
}
