/*
 * Queues work between threads. A caller adds a Request with RequestStart and keeps the returned
 * ID. A worker claims the oldest unclaimed task with RequestProcessNext and finishes it with
 * RequestProcessComplete, and the caller then polls or blocks on the ID to take the Response,
 * which removes the task. Every list access locks mRequests, while per-task flags sit in
 * thread-safe wrappers so waiters can read them outside the lock. Tasks marked IgnoreResponse, or
 * given an OnComplete callback, leave the list on completion without being taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorletor.Utils
{
    public class ThreadCom : IThreadSafe
    {
        /// <summary>
        /// RequestProcessComplete invokes this callback with the task's ID and its response.
        /// </summary>
        public delegate void RequestComplete(RequestedTaskID id, Response resp);

        /// <summary>
        /// Two handles are equal when their integer IDs match, so a new instance with the same
        /// number finds the same task.
        /// </summary>
        public class RequestedTaskID : IThreadSafe
        {

            public int ID { get; private set; }

            public RequestedTaskID(int id)
            {
                ID = id;
            }

            public bool IsSameID(RequestedTaskID rhs)
            {
                if (rhs == null)
                    return false;

                return ID == rhs.ID;
            }

            public override bool Equals(object obj)
            {
                return IsSameID(obj as RequestedTaskID);
            }

            public override int GetHashCode()
            {
                return ID.GetHashCode();
            }
        }

        /// <summary>
        /// A new task is neither processing nor complete. StartProcessing and then EndProcessing
        /// move it through processing to complete.
        /// </summary>
        public class RequestedTask : IThreadSafe
        {
            readonly ThreadBool mIsProcessing = new ThreadBool();
            readonly ThreadBool mIsComplete = new ThreadBool();

            private Response mResponse;

            public ThreadCom Parent { get; private set; }
            public RequestedTaskID ID { get; private set; }
            public Request RequestData { get; private set; }

            public Response ResponseData
            {
                get { return mResponse; }
                set { System.Threading.Interlocked.Exchange(ref mResponse, value); }
            }

            public bool IsProcessing
            {
                get { return mIsProcessing.Value; }
                private set { mIsProcessing.Value = value; }
            }

            public bool IsComplete
            {
                get { return mIsComplete.Value; }
                // Setting true on a task whose request ignores its response removes the task from
                // the parent list at once. SetIgnoreResponse relies on assigning true again to
                // trigger this.
                set
                {
                    mIsComplete.Value = value;

                    if (value &&
                        RequestData.IgnoreResponse &&
                        Parent != null)
                        Parent.DiscardCompleted(this);
                }
            }

            public RequestedTask(ThreadCom parent, RequestedTaskID reqID, Request request)
            {
                Parent = parent;
                ID = reqID;
                RequestData = request;
            }

            /// <summary>
            /// RequestProcessNext calls this under the list lock. Clearing IsComplete here never
            /// causes a removal, because only a true value does.
            /// </summary>
            public void StartProcessing()
            {
                IsProcessing = true;
                IsComplete = false;
            }

            /// <summary>
            /// The response is stored before IsComplete turns true, so a thread waiting on
            /// IsComplete reads the stored response. Throws if StartProcessing wasn't called first.
            /// </summary>
            public void EndProcessing(Response response)
            {
                if (!IsProcessing)
                    throw new InvalidOperationException("Not processing.");

                ResponseData = response;
                IsComplete = true;
                IsProcessing = false;
            }
        }

        public class Request
        {
            ThreadBool mIgnoreResponse = new ThreadBool();
            ThreadValue<RequestComplete> mOnComplete = new ThreadValue<RequestComplete>();

            public bool IgnoreResponse { get { return mIgnoreResponse.Value; } set { mIgnoreResponse.Value = value; } }
            public RequestComplete OnComplete { get { return mOnComplete.Value; } set { mOnComplete.Value = value; } }
        }

        /// <summary>
        /// NoResponse and Success mark success, and Failed carries the exception as its Result. A
        /// plain Response is unsuccessful.
        /// </summary>
        public class Response
        {
            public class NoResponse : Response
            {
                public NoResponse()
                    : base(null)
                {
                    IsSuccess = true;
                }
            }

            public class Failed : Response
            {
                public Failed(Exception ex)
                    : base(ex)
                {
                    IsSuccess = false;
                }
            }

            public class Success : Response
            {
                public Success()
                {
                    IsSuccess = true;
                }

                public Success(object resp)
                    : base(resp)
                {
                    IsSuccess = true;
                }
            }

            public virtual bool IsSuccess { get; set; }
            public object Result { get; private set; }

            public Response()
            {
                Result = null;
                IsSuccess = false;
            }

            public Response(object response)
            {
                Result = response;
                IsSuccess = false;
            }

            /// <summary>
            /// Does nothing on success. Otherwise it rethrows an exception Result, wraps any other
            /// Result's text in an Exception, or, with no Result, throws InvalidOperationException
            /// with the resource message.
            /// </summary>
            public void EnsureSuccess()
            {
                if (!IsSuccess)
                {
                    if (Result is Exception)
                        throw (Exception)Result;
                    else if (Result != null)
                        throw new Exception(Result.ToString());

                    throw new InvalidOperationException(Properties.Resources.FailedNoResponse);
                }
            }
        }


        readonly ThreadBool mIsRunning = new ThreadBool(false);

        public bool IsRunning { get { return mIsRunning.Value; } set { mIsRunning.Value = value; } }

        /// <summary>
        /// Holds the cancel reason, where zero means not cancelled. Cancel(0) therefore acts as
        /// Reset, and any non-zero reason, such as 3, makes IsCancelled true.
        /// </summary>
        readonly ThreadInt mVal = new ThreadInt(0);
        public bool IsCancelled { get { return mVal.Value != 0; } }
        public int CancelReason { get { return mVal.Value; } }

        public void Cancel(int reason)
        {
            mVal.Value = reason;
        }

        public void Reset()
        {
            Cancel(0);
        }

        /// <summary>
        /// mUnprocessedRequestCount counts requests added by RequestStart and not yet claimed by
        /// RequestProcessNext.
        /// </summary>
        readonly ThreadInt mNextReqID = new ThreadInt();
        /// <summary>
        /// Keeps tasks in insertion order, and the list itself is the lock object for every access
        /// to it.
        /// </summary>
        List<RequestedTask> mRequests = new List<RequestedTask>();
        ThreadInt mUnprocessedRequestCount = new ThreadInt();
        public int UnprocessedRequestCount { get { return mUnprocessedRequestCount.Value; } }

        public RequestedTaskID RequestStart(Request request)
        {
            // Reading and incrementing happen together under the list lock, so each request gets
            // its own ID.
            RequestedTaskID id;

            lock (mRequests)
            {
                id = new RequestedTaskID(mNextReqID.Value);
                mNextReqID.Increment();
                mRequests.Add(new RequestedTask(this, id, request));
                mUnprocessedRequestCount.Increment();
            }
            return id;
        }

        /// <summary>
        /// An unknown ID, including one already taken or discarded, reports false here and in
        /// IsRequestComplete.
        /// </summary>
        public bool IsRequestProcessing(RequestedTaskID id)
        {
            lock (mRequests)
            {
                var req = mRequests.FirstOrDefault(r => r.ID.IsSameID(id));
                if (req != null && req.IsProcessing)
                    return true;
            }
            return false;
        }

        public bool IsRequestComplete(RequestedTaskID id)
        {
            lock (mRequests)
            {
                var req = mRequests.FirstOrDefault(r => r.ID.IsSameID(id));
                if (req != null && req.IsComplete)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Never waits. Returns false when the ID is unknown or the task isn't complete yet.
        /// </summary>
        public bool TryTakeCompleteResponse(RequestedTaskID id, out Response response)
        {
            return TakeCompleteResponse(id, false, null, out response);
        }

        /// <summary>
        /// Waits until the task completes, with no cancel check. Throws when the ID is unknown or
        /// the response is null.
        /// </summary>
        public Response TakeCompleteResponse(RequestedTaskID id)
        {
            Response response;
            if (!TakeCompleteResponse(id, true, null, out response) || response == null)
                throw new Exception(Properties.Resources.UnableToCompleteRequest);

            return response;
        }

        public bool TakeCompleteResponse(RequestedTaskID id, bool allowBlock, TaskControl blockingMode, out Response response)
        {
            RequestedTask req = null;
            lock (mRequests)
            {
                req = mRequests.FirstOrDefault(r => r.ID.IsSameID(id));
                if (req == null)
                {
                    response = null;
                    return false;
                }

                // The task is removed as its response is taken, so each response can be taken only
                // once.
                if (req.IsComplete)
                {
                    mRequests.Remove(req);
                    response = req.ResponseData;
                    return true;
                }
            }

            if (!allowBlock)
            {
                response = null;
                return false;
            }

            // Waiting polls every 5 ms outside the lock, so the worker can finish the task
            // meanwhile. With a TaskControl, ShouldEnd ends the wait with false and leaves the
            // task queued.
            if (blockingMode != null)
            {
                while (!req.IsComplete)
                {
                    if (blockingMode.ShouldEnd)
                    {
                        response = null;
                        return false;
                    }

                    blockingMode.Sleep(5);
                }
            }
            else
                while (!req.IsComplete)
                    System.Threading.Thread.Sleep(5);


            // If the task has already left the list through IgnoreResponse or OnComplete, this
            // Remove does nothing and the stored response is still returned.
            lock (mRequests)
                mRequests.Remove(req);
            response = req.ResponseData;
            return true;
        }

        public void DiscardCompleted()
        {
            // ToArray copies the matches first, because removing from a list while enumerating it
            // throws.
            lock (mRequests)
                foreach (var r in mRequests.Where(r => r.IsComplete).ToArray())
                    mRequests.Remove(r);
        }

        public void DiscardCompleted(RequestedTask task)
        {
            lock (mRequests)
                mRequests.Remove(task);
        }

        public void SetIgnoreResponse(RequestedTaskID id)
        {
            RequestedTask req = null;
            lock (mRequests)
                req = mRequests.FirstOrDefault(r => r.ID.IsSameID(id));

            // Re-assigning IsComplete on a finished task runs its setter, which now sees
            // IgnoreResponse and removes the task. An unfinished task is removed when it later
            // completes.
            if (req != null && req.RequestData != null)
            {
                req.RequestData.IgnoreResponse = true;
                if (req.IsComplete)
                    req.IsComplete = true;
            }
        }

        public RequestedTask RequestProcessNext()
        {
            lock (mRequests)
            {
                // Claims the oldest task that is neither processing nor complete. Doing this
                // inside the lock stops two workers from claiming the same task.
                var next = mRequests.FirstOrDefault(r => !r.IsProcessing && !r.IsComplete);
                if (next != null)
                {
                    next.StartProcessing();
                    mUnprocessedRequestCount.Decrement();
                    return next;
                }
            }
            return null;
        }

        public void RequestProcessComplete(RequestedTask req, Response response)
        {
            req.EndProcessing(response);
            // With a callback, the task is removed before the callback runs, so
            // TakeCompleteResponse can't find it afterwards, and exceptions from the callback are
            // swallowed. Without a callback, the task stays until it is taken or discarded.
            var onComplete = req.RequestData.OnComplete;
            if (onComplete != null)
            {
                try
                {
                    DiscardCompleted(req);
                    onComplete(req.ID, response);
                }
                catch { }
            }
        }
    }
}
