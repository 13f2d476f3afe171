/*
 * Holds the state that one worker shares with the threads watching it: a log queue, a progress
 * status with step and stage counters, a result, child controls, debug outputs and a ThreadCom
 * stop flag. The worker reports through RecordTry and RecordDone, which update the status under
 * its lock and append a timestamped log entry. Observers read copies through Status, drain the log
 * through TakeLogs and read Result. A stop travels one way: SignalStop raises the flag, and the
 * worker notices it by polling ShouldEnd or by calling EnsureShouldContinue, Sleep or
 * SleepRequests, which throw ExceptionStopped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Lorletor.Utils.Properties;

namespace Lorletor.Utils
{
    public class TaskControl : IThreadSafe
    {
        /// <summary>
        /// Thrown by EnsureShouldContinue. Because it derives from Exception_ThreadShouldEnd,
        /// ThreadedTask.xThread ends quietly on it. The message is the user-cancelled text even
        /// when the reason is Success.
        /// </summary>
        public class ExceptionStopped : Exception_ThreadShouldEnd
        {
            public readonly STOPREASON Reason;

            public ExceptionStopped(STOPREASON reason)
                : base(Resources.UserCancelled)
            {
                Reason = reason;
            }
        }

        public class ActionDetail
        {
            public enum ENTRYTYPE
            {
                TryingStage,
                StageDone
            }

            public string Action;
            public string Detail;
            public ENTRYTYPE EntryType;

            /// <summary>
            /// Reset is virtual, so for a CurrentStatus this runs the override. The derived field
            /// initializers have already run by then, so the override's values replace Status = ""
            /// and ShowSteps = true.
            /// </summary>
            public ActionDetail()
            {
                Reset();
            }

            public ActionDetail(string action, string detail, ENTRYTYPE entryType)
            {
                Action = action;
                Detail = detail;
                EntryType = entryType;
            }

            public ActionDetail(ActionDetail rhs)
            {
                Action = rhs.Action;
                Detail = rhs.Detail;
                EntryType = rhs.EntryType;
            }

            public virtual void Reset()
            {
                Action = Resources.Idle;
                Detail = string.Empty;
                EntryType = ENTRYTYPE.StageDone;
            }

            /// <summary>
            /// Example: action "Copy" with detail "a.txt" gives "Copy: a.txt..." as a try and
            /// "Copy: a.txt" when done. An empty action gives an empty string whatever the detail.
            /// </summary>
            public override string ToString()
            {
                if (string.IsNullOrEmpty(Action))
                    return "";
                if (EntryType == ENTRYTYPE.StageDone)
                {
                    if (string.IsNullOrEmpty(Detail))
                        return Action;
                    return (Action + ": ") + Detail;
                }
                if (string.IsNullOrEmpty(Detail))
                    return Action + "...";
                return (Action + ": ") + Detail + "...";
            }
        }

        public class LogEntry : ActionDetail
        {
            /// <summary>
            /// Local clock time at construction, which is the moment xRecordLog made the entry.
            /// </summary>
            public DateTime Time;

            public LogEntry(string action, string detail, ENTRYTYPE entryType)
                : base(action, detail, entryType)
            {
                Time = DateTime.Now;
            }
        }

        /// <summary>
        /// Action, Detail and EntryType follow the latest record, while Status and StatusType form
        /// a separate status line that changes only when a record passes a status text. The step
        /// and stage IDs rise on each transition, so two copies with different IDs had a change
        /// between them even if their done counts match.
        /// </summary>
        public class CurrentStatus : ActionDetail
        {
            private int mCurrentStepID;
            private int mCurrentStageID;

            private int mStepDone;
            private int mStepTotal;
            private int mStageDone;
            private int mStageTotal;

            public ENTRYTYPE StatusType;

            public string Status = "";
            public bool ShowSteps = true;
            public bool SuccessfulActive;

            public CurrentStatus()
            {
            }

            public CurrentStatus(string action, string detail, ENTRYTYPE entryType)
                : base(action, detail, entryType)
            {
            }

            /// <summary>
            /// TaskControl.Status returns this copy, so callers never hold the instance that is
            /// guarded by the lock.
            /// </summary>
            public CurrentStatus(CurrentStatus rhs)
                :
                base(rhs)
            {
                this.mCurrentStepID = rhs.mCurrentStepID;
                this.mCurrentStageID = rhs.mCurrentStageID;

                this.mStepDone = rhs.mStepDone;
                this.mStepTotal = rhs.mStepTotal;
                this.mStageDone = rhs.mStageDone;
                this.mStageTotal = rhs.mStageTotal;

                this.Status = rhs.Status;
                this.StatusType = rhs.StatusType;
                this.ShowSteps = rhs.ShowSteps;
                this.SuccessfulActive = rhs.SuccessfulActive;
            }

            public int StepDone
            {
                get
                {
                    return mStepDone;
                }
            }

            public int StepTotal
            {
                get
                {
                    return mStepTotal;
                }
            }

            public int StageDone
            {
                get
                {
                    return mStageDone;
                }
            }

            public int StageTotal
            {
                get
                {
                    return mStageTotal;
                }
            }

            public int CurrentStepID
            {
                get
                {
                    return mCurrentStepID;
                }
            }

            public int CurrentStageID
            {
                get
                {
                    return mCurrentStageID;
                }
            }

            /// <summary>
            /// Only while the status line is a try is it passed through the TextDots resource
            /// format.
            /// </summary>
            public string StatusFull
            {
                get
                {
                    if (StatusType == ENTRYTYPE.TryingStage)
                        return string.Format(Resources.TextDots, Status);
                    return Status;
                }
            }

            /// <summary>
            /// Unlike the base Reset, this leaves the status line an empty try. The IDs restart at
            /// zero, which only happens here.
            /// </summary>
            public override void Reset()
            {
                base.Reset();
                mCurrentStepID = 0;
                mCurrentStageID = 0;

                mStepDone = 0;
                mStepTotal = 0;
                mStageDone = 0;
                mStageTotal = 0;

                Status = string.Empty;
                StatusType = ActionDetail.ENTRYTYPE.TryingStage;

                ShowSteps = true;
                SuccessfulActive = false;
            }

            /// <summary>
            /// Zeroes the counts but keeps the IDs, so the change counters keep rising.
            /// </summary>
            public void ClearAllStages()
            {
                mStepDone = 0;
                mStepTotal = 0;
                mStageDone = 0;
                mStageTotal = 0;
            }

            /// <summary>
            /// Bumps both IDs whatever the current state. Example: (10, 3) gives 0 of 10 steps in
            /// stage 0 of 3.
            /// </summary>
            public void StartFirstStage(int totalSteps, int totalStages)
            {
                mCurrentStageID++;
                mCurrentStepID++;

                mStageDone = 0;
                mStageTotal = totalStages;

                mStepDone = 0;
                mStepTotal = totalSteps;
            }

            public void StartNextStage(int totalSteps)
            {
                StartStage(mStageDone + 1, totalSteps);
            }

            /// <summary>
            /// Passing the current stage number changes nothing, not even the step total. Otherwise
            /// the stage is clamped to StageTotal, and reaching the last stage shows every step as
            /// done. Example: with 3 stages, StartStage(5, 4) sets stage 3/3 and steps 4/4.
            /// </summary>
            public void StartStage(int stageDone, int totalSteps)
            {
                if (stageDone != mStageDone)
                {
                    mCurrentStageID++;
                    mCurrentStepID++;

                    mStageDone = stageDone;
                    if (mStageDone > mStageTotal)
                        mStageDone = mStageTotal;

                    mStepTotal = totalSteps;
                    if (mStageDone == mStageTotal)
                        mStepDone = mStepTotal;
                    else
                        mStepDone = 0;
                }
            }

            public void StartNextStep()
            {
                StartNextStep(1);
            }

            /// <summary>
            /// Example: with 8 of 10 done, StartNextStep(5) asks for 13, and StartStep clamps that
            /// to 10.
            /// </summary>
            public void StartNextStep(int stepsDone)
            {
                StartStep(mStepDone + stepsDone);
            }

            /// <summary>
            /// Only the upper end is clamped. An unchanged value leaves the step ID as it is.
            /// </summary>
            public void StartStep(int stepDone)
            {
                if (stepDone != mStepDone)
                {
                    mCurrentStepID++;

                    mStepDone = stepDone;
                    if (mStepDone > mStepTotal)
                        mStepDone = mStepTotal;
                }
            }

            /// <summary>
            /// Fills both bars without bumping either ID.
            /// </summary>
            public void CompleteAllStages()
            {
                mStepDone = mStepTotal;
                mStageDone = mStageTotal;
            }

            /// <summary>
            /// Same shape as ActionDetail.ToString but built from Status and StatusType. It is
            /// still paired with the latest Detail, which may belong to a later record than the
            /// status text.
            /// </summary>
            public override string ToString()
            {
                if (string.IsNullOrEmpty(Status))
                    return "";

                if (StatusType == ENTRYTYPE.StageDone)
                {
                    if (string.IsNullOrEmpty(Detail))
                        return Status;
                    return (Status + ": ") + Detail;
                }
                if (string.IsNullOrEmpty(Detail))
                    return Status + "...";
                return (Status + ": ") + Detail + "...";
            }
        }

        /// <summary>
        /// Only one of the two fields is set, chosen by success, and the other stays null. A null
        /// SuccessResult therefore doesn't mean failure when the success value itself was null.
        /// </summary>
        public class TaskResult
        {
            public readonly object SuccessResult;
            public readonly object FailureResult;

            public TaskResult(bool success, object result)
            {
                if (success)
                {
                    SuccessResult = result;
                }
                else
                {
                    FailureResult = result;
                }
            }
        }

        /// <summary>
        /// Polled by SleepRequests; returning true ends the wait early.
        /// </summary>
        public delegate bool CheckEvent();

        /// <summary>
        /// Cast to int for ThreadCom.Cancel and cast back in EnsureShouldContinue.
        /// </summary>
        public enum STOPREASON
        {
            Cancel = 1,
            Success = 2
        }

        /// <summary>
        /// The copy is taken under the lock, so callers can loop over it while children register or
        /// unregister.
        /// </summary>
        public TaskControl[] ChildTasks
        {
            get
            {
                lock (mChildTasks)
                {
                    return mChildTasks.ToArray();
                }
            }
        }

        /// <summary>
        /// Drains the queue, so each entry is returned only once. With two readers, each sees only
        /// part of the log.
        /// </summary>
        public LogEntry[] TakeLogs
        {
            get
            {
                lock (mLogEntries)
                {
                    var copy = mLogEntries.ToArray();
                    mLogEntries.Clear();
                    return copy;
                }
            }
        }

        /// <summary>
        /// Each read returns a fresh copy; changing it has no effect on the task.
        /// </summary>
        public CurrentStatus Status
        {
            get
            {
                lock (mStatus)
                {
                    return new CurrentStatus(mStatus);
                }
            }
        }

        /// <summary>
        /// Null until a result is recorded, and null again after Reset or ResetResult.
        /// </summary>
        public TaskResult Result
        {
            get
            {
                return mResult;
            }
        }

        public bool ShouldEnd
        {
            get
            {
                return mThreadCom.IsCancelled;
            }
        }

        public bool ShouldContinue
        {
            get
            {
                return !mThreadCom.IsCancelled;
            }
        }

        public ThreadCom ThreadCom
        {
            get
            {
                return mThreadCom;
            }
        }

        /// <summary>
        /// Clears what a previous run left behind, including children, logs, status, result and the
        /// stop flag. ThreadedTask.Start calls it before launching the thread. The debug stream,
        /// loggers and delays are kept.
        /// </summary>
        public void Reset()
        {
            ResetResult();

            lock (mChildTasks)
                mChildTasks.Clear();

            lock (mLogEntries)
                mLogEntries.Clear();

            lock (mStatus)
                mStatus.Reset();

            mThreadCom.Reset();
        }

        /// <summary>
        /// The worker stops only once it checks the flag; WaitForStopped is the waiting
        /// counterpart.
        /// </summary>
        public void SignalStop(STOPREASON reason)
        {
            mThreadCom.Cancel((int)reason);
        }

        /// <summary>
        /// A reason given earlier is kept; otherwise this cancels. It then spins in 1 ms sleeps,
        /// with no timeout, until IsRunning drops, which happens in the finally block of
        /// ThreadedTask.xThread.
        /// </summary>
        public void WaitForStopped()
        {
            if (!mThreadCom.IsCancelled)
                mThreadCom.Cancel((int)STOPREASON.Cancel);
            while (ThreadCom.IsRunning)
                Thread.Sleep(1);
        }

        /// <summary>
        /// PrintDebugLine reads the reference once, so a print already in progress finishes with
        /// the old array.
        /// </summary>
        public void SetDebugLoggers(IDebugLog[] loggers)
        {
            Interlocked.Exchange(ref mLoggers, loggers);
        }

        public void RegisterChildTask(TaskControl subTask)
        {
            lock (mChildTasks)
                mChildTasks.Add(subTask);
        }

        public void UnregisterChildTask(TaskControl subTask)
        {
            lock (mChildTasks)
                mChildTasks.Remove(subTask);
        }

        /// <summary>
        /// The thrown reason is whatever int SignalStop stored, cast back to STOPREASON.
        /// </summary>
        public void EnsureShouldContinue()
        {
            if (mThreadCom.IsCancelled)
                throw new ExceptionStopped((STOPREASON)mThreadCom.CancelReason);
        }

        /// <summary>
        /// Sleeps in 1 ms slices so a stop is noticed within about one slice, and it throws rather
        /// than returning early. With ms of zero or less the loop body never runs, so no stop check
        /// happens.
        /// </summary>
        public void Sleep(int ms)
        {
            var endTime = DateTime.UtcNow.AddMilliseconds(ms);
            while (DateTime.UtcNow < endTime)
            {
                EnsureShouldContinue();
                Thread.Sleep(1);
            }
        }

        public void SleepRequests(int ms)
        {
            SleepRequests(ms, null);
        }

        /// <summary>
        /// Also returns early, without throwing, when ThreadCom has unprocessed requests or any
        /// extra check returns true. The checks run again on every slice, in order, and stop at the
        /// first true. The stop check comes first, so a stop wins over a pending request.
        /// </summary>
        public void SleepRequests(int ms, IEnumerable<CheckEvent> extraChecks)
        {
            var endTime = DateTime.UtcNow.AddMilliseconds(ms);
            while (DateTime.UtcNow < endTime)
            {
                EnsureShouldContinue();
                if (mThreadCom.UnprocessedRequestCount > 0)
                    return;
                if (extraChecks != null)
                    if (extraChecks.Any(r => r()))
                        return;
                Thread.Sleep(1);
            }
        }

        public void ShowSteps(bool val)
        {
            lock (mStatus)
                mStatus.ShowSteps = val;
        }

        public void SetSuccessfulButStillActive()
        {
            lock (mStatus)
                mStatus.SuccessfulActive = true;
        }

        public void ClearAllStages()
        {
            lock (mStatus)
                mStatus.ClearAllStages();
        }

        /// <summary>
        /// Disabling stores zero. Each delay check pauses only for values above zero, so negative
        /// values also mean no pause.
        /// </summary>
        public void EnableDelays(bool enable, int stageDelayMS, int statusDelayMS)
        {
            mStageDelays.Value = enable ? stageDelayMS : 0;
            mStatusDelays.Value = enable ? statusDelayMS : 0;
        }

        /// <summary>
        /// The pause happens after the lock is released, so readers can see the new stage during
        /// it.
        /// </summary>
        public void StartFirstStage(int totalSteps, int totalStages)
        {
            lock (mStatus)
                mStatus.StartFirstStage(totalSteps, totalStages);

            var delays = mStageDelays.Value;
            if (delays > 0)
                Thread.Sleep(delays);
        }

        /// <summary>
        /// This is the only stage or step call that pauses with the stop-aware Sleep, so a stop
        /// during this delay throws ExceptionStopped. The others pause with Thread.Sleep and do not
        /// check the flag.
        /// </summary>
        public void StartNextStage(int totalSteps)
        {
            lock (mStatus)
                mStatus.StartNextStage(totalSteps);

            var delays = mStageDelays.Value;
            if (delays > 0)
                Sleep(delays);
        }

        public void StartStage(int stageDone, int totalSteps)
        {
            lock (mStatus)
                mStatus.StartStage(stageDone, totalSteps);

            var delays = mStageDelays.Value;
            if (delays > 0)
                Thread.Sleep(delays);
        }

        /// <summary>
        /// Steps pause for the stage delay, not the status delay.
        /// </summary>
        public void StartNextStep()
        {
            lock (mStatus)
                mStatus.StartNextStep();

            var delays = mStageDelays.Value;
            if (delays > 0)
                Thread.Sleep(delays);
        }

        public void StartNextStep(int stepsDone)
        {
            lock (mStatus)
                mStatus.StartNextStep(stepsDone);

            var delays = mStageDelays.Value;
            if (delays > 0)
                Thread.Sleep(delays);
        }

        public void StartStep(int stepDone)
        {
            lock (mStatus)
                mStatus.StartStep(stepDone);

            var delays = mStageDelays.Value;
            if (delays > 0)
                Thread.Sleep(delays);
        }

        public void CompleteAllStages()
        {
            lock (mStatus)
                mStatus.CompleteAllStages();

            var delays = mStageDelays.Value;
            if (delays > 0)
                Thread.Sleep(delays);
        }

        /// <summary>
        /// The action also becomes the status line.
        /// </summary>
        public void RecordTry(string action)
        {
            RecordTry(action, true);
        }

        /// <summary>
        /// With setAsStatus false, Action and Detail still change, but the status line keeps its
        /// old text and type.
        /// </summary>
        public void RecordTry(string action, bool setAsStatus)
        {
            if (setAsStatus)
                xRecordStatus(action, string.Empty, ActionDetail.ENTRYTYPE.TryingStage, action);
            else
                xRecordStatus(action, string.Empty, ActionDetail.ENTRYTYPE.TryingStage, null);
            xRecordLog(action, string.Empty, ActionDetail.ENTRYTYPE.TryingStage);
        }

        public void RecordTry(string action, string detail, bool setAsStatus)
        {
            RecordTry(action, detail, setAsStatus, false);
        }

        /// <summary>
        /// With combineForStatus and a non-empty detail, the status line is the TextColonText
        /// format of action and detail; otherwise it is the action alone.
        /// </summary>
        public void RecordTry(string action, string detail, bool setAsStatus, bool combineForStatus)
        {
            if (setAsStatus)
            {
                if (combineForStatus && !string.IsNullOrEmpty(detail))
                    xRecordStatus(action, detail, ActionDetail.ENTRYTYPE.TryingStage, string.Format(Resources.TextColonText, action, detail));
                else
                    xRecordStatus(action, detail, ActionDetail.ENTRYTYPE.TryingStage, action);
            }
            else
                xRecordStatus(action, detail, ActionDetail.ENTRYTYPE.TryingStage, null);
            xRecordLog(action, detail, ActionDetail.ENTRYTYPE.TryingStage);
        }

        /// <summary>
        /// A null status leaves the status line untouched, exactly as setAsStatus false does.
        /// </summary>
        public void RecordTry(string action, string detail, string status)
        {
            xRecordStatus(action, detail, ActionDetail.ENTRYTYPE.TryingStage, status);
            xRecordLog(action, detail, ActionDetail.ENTRYTYPE.TryingStage);
        }

        /// <summary>
        /// Mirrors RecordTry, but the entry is marked finished, so its text carries no trailing
        /// dots.
        /// </summary>
        public void RecordDone(string action, bool setAsStatus)
        {
            if (setAsStatus)
                xRecordStatus(action, string.Empty, ActionDetail.ENTRYTYPE.StageDone, action);
            else
                xRecordStatus(action, string.Empty, ActionDetail.ENTRYTYPE.StageDone, null);
            xRecordLog(action, string.Empty, ActionDetail.ENTRYTYPE.StageDone);
        }

        public void RecordDone(string action, string detail, bool setAsStatus)
        {
            RecordDone(action, detail, setAsStatus, false);
        }

        public void RecordDone(string action, string detail, bool setAsStatus, bool combineForStatus)
        {
            if (setAsStatus)
            {
                if (combineForStatus && !string.IsNullOrEmpty(detail))
                    xRecordStatus(action, detail, ActionDetail.ENTRYTYPE.StageDone, string.Format(Resources.TextColonText, action, detail));
                else
                    xRecordStatus(action, detail, ActionDetail.ENTRYTYPE.StageDone, action);
            }
            else
                xRecordStatus(action, detail, ActionDetail.ENTRYTYPE.StageDone, null);
            xRecordLog(action, detail, ActionDetail.ENTRYTYPE.StageDone);
        }

        public void RecordDone(string action, string detail, string status)
        {
            xRecordStatus(action, detail, ActionDetail.ENTRYTYPE.StageDone, status);
            xRecordLog(action, detail, ActionDetail.ENTRYTYPE.StageDone);
        }

        public void RecordResultSuccess(object result)
        {
            // Replaces any earlier result, so the last call wins; the whole object is published in
            // one swap.
            Interlocked.Exchange(ref mResult, new TaskResult(true, result));
        }

        public void RecordResultFailure(object result)
        {
            Interlocked.Exchange(ref mResult, new TaskResult(false, result));
        }

        public void ResetResult()
        {
            Interlocked.Exchange(ref mResult, null);
        }

        /// <summary>
        /// Writes to the debug stream under that stream's lock, then to each logger. Errors from
        /// any output are swallowed, so a failing logger does not stop the rest or the task. The
        /// field is read once, so a concurrent CleanupDebug cannot switch the writer in the middle
        /// of a line.
        /// </summary>
        public void PrintDebugLine(string line)
        {
            var debugStream = mDebugStream;
            if (debugStream != null)
            {
                lock (debugStream)
                {
                    try
                    {
                        debugStream.WriteLine(line);
                        debugStream.Flush();
                    }
                    catch
                    {
                    }
                }
            }

            var loggers = mLoggers;
            if (loggers != null)
            {
                foreach (var logger in loggers)
                {
                    try
                    {
                        logger.PrintDebugLine(line);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The previous stream is flushed, closed and disposed first. From here the control owns sw
        /// until the next GiveDebug or CleanupDebug closes it.
        /// </summary>
        public void GiveDebug(StreamWriter sw)
        {
            CleanupDebug();

            Interlocked.Exchange(ref mDebugStream, sw);
        }

        public void CleanupDebug()
        {
            // Taking the stream out before closing means a concurrent PrintDebugLine either sees
            // null or already holds the old writer. The lock then makes the close wait for any
            // write in progress.
            var prev = Interlocked.Exchange(ref mDebugStream, null);
            if (prev != null)
            {
                lock (prev)
                {
                    try
                    {
                        prev.Flush();
                        prev.Close();
                        prev.Dispose();
                    }
                    catch
                    {
                    }
                }
            }
        }

        private void xRecordLogTry(string action, string detail)
        {
            xRecordLog(action, detail, ActionDetail.ENTRYTYPE.TryingStage);
        }

        private void xRecordLogDone(string action, string detail)
        {
            xRecordLog(action, detail, ActionDetail.ENTRYTYPE.StageDone);
        }

        /// <summary>
        /// Each record adds one entry, and the list grows until TakeLogs drains it or Reset clears
        /// it. Together with the pause in xRecordStatus, a 50 ms status delay makes every RecordTry
        /// or RecordDone pause about 100 ms.
        /// </summary>
        private void xRecordLog(string action, string detail, ActionDetail.ENTRYTYPE type)
        {
            var row = new LogEntry(action, detail, type);
            lock (mLogEntries)
                mLogEntries.Add(row);

            var delays = mStatusDelays.Value;
            if (delays > 0)
                Thread.Sleep(delays);
        }

        private void xRecordStatusTry(string action, string detail, string status)
        {
            xRecordStatus(action, detail, ActionDetail.ENTRYTYPE.TryingStage, status);
        }

        private void xRecordStatusDone(string action, string detail, string status)
        {
            xRecordStatus(action, detail, ActionDetail.ENTRYTYPE.StageDone, status);
        }

        /// <summary>
        /// Action, Detail and EntryType change on every call. Status and StatusType change only for
        /// a non-null status, so the status line can lag behind the latest action.
        /// </summary>
        private void xRecordStatus(string action, string detail, ActionDetail.ENTRYTYPE type, string status)
        {
            lock (mStatus)
            {
                mStatus.Action = action;
                mStatus.Detail = detail;
                mStatus.EntryType = type;
                if (status != null)
                {
                    mStatus.Status = status;
                    mStatus.StatusType = type;
                }
            }

            var delays = mStatusDelays.Value;
            if (delays > 0)
                Thread.Sleep(delays);
        }

        /// <summary>
        /// Holds the stop flag and reason, the pending request count and the IsRunning mark that
        /// ThreadedTask sets and clears.
        /// </summary>
        private readonly ThreadCom mThreadCom = new ThreadCom();
        private readonly List<LogEntry> mLogEntries = new List<LogEntry>();
        private readonly List<TaskControl> mChildTasks = new List<TaskControl>();
        private readonly CurrentStatus mStatus = new CurrentStatus();
        /// <summary>
        /// Pause lengths in milliseconds, zero until EnableDelays is called; the stage delay
        /// applies to stage and step calls, the status delay to record calls.
        /// </summary>
        private readonly ThreadInt mStageDelays = new ThreadInt(0);
        private readonly ThreadInt mStatusDelays = new ThreadInt(0);

        private StreamWriter mDebugStream;
        /// <summary>
        /// Starts as an empty array, so PrintDebugLine has nothing to call until loggers are set.
        /// </summary>
        private IDebugLog[] mLoggers = new IDebugLog[0];
        /// <summary>
        /// Only ever replaced through Interlocked.Exchange.
        /// </summary>
        private TaskResult mResult;
    }

    /// <summary>
    /// When one of these reaches ThreadedTask.xThread, the thread ends without the exception
    /// escaping.
    /// </summary>
    public class Exception_ThreadShouldEnd : Exception
    {
        public Exception_ThreadShouldEnd()
        {
        }

        public Exception_ThreadShouldEnd(string message)
            :
            base(message)
        {
        }
    }

    /// <summary>
    /// A unit of work that can run on its own or wrapped in a SimpleTask. Process stores the
    /// control in mCtrl before calling xProcess, so the override can report through it.
    /// </summary>
    public abstract class TaskUnit
    {
        public virtual void Process(TaskControl ctrl)
        {
            mCtrl = ctrl;
            xProcess();
        }

        /// <summary>
        /// If Start throws, the new task is disposed before the exception is rethrown. The caller
        /// therefore gets a started task, an unstarted one when start is false, or the exception.
        /// </summary>
        public ThreadedTask GenerateThreadedTask(bool start)
        {
            var ret = new SimpleTask(this);
            if (start)
            {
                try
                {
                    ret.Start();
                }
                catch
                {
                    ret.Dispose();
                    throw;
                }
            }
            return ret;
        }

        protected abstract void xProcess();

        protected TaskControl mCtrl;
    }
}
