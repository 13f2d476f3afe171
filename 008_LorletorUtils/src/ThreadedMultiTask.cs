/*
 * Runs a worker loop that serves queued requests one at a time and calls a periodic pulse hook
 * between them. Callers add requests and later poll or take responses through the shared ThreadCom
 * object. Subclasses supply init, per-request work and deinit.
 */
using System;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.IO.Ports;
using System.Linq;

namespace Lorletor.Utils
{
  public abstract class ThreadedMultiTask : ThreadedTask
  {

    private int mPulseFrequenceMS = 1000;

    public ThreadedMultiTask()
      : base()
    {

    }

    protected abstract void xInitProcessing();
    protected abstract void xDeinitProcessing();
    protected abstract ThreadCom.Response xProcessRequest(ThreadCom.Request request);

    public ThreadCom.RequestedTaskID AddRequest(ThreadCom.Request request)
    {
      return mCtrl.ThreadCom.RequestStart(request);
    }

    public bool TryTakeCompletedRequest(ThreadCom.RequestedTaskID id, out ThreadCom.Response response)
    {
      return mCtrl.ThreadCom.TryTakeCompleteResponse(id, out response);
    }

    public bool TakeCompletedRequest(ThreadCom.RequestedTaskID id, bool allowBlock, TaskControl blockingMode,
      out ThreadCom.Response response)
    {
      return mCtrl.ThreadCom.TakeCompleteResponse(id, allowBlock, blockingMode, out response);
    }
    public ThreadCom.Response TakeCompletedRequest(ThreadCom.RequestedTaskID id)
    {
      return mCtrl.ThreadCom.TakeCompleteResponse(id);
    }

    public bool IsRequestProcessing(ThreadCom.RequestedTaskID id)
    {
      return mCtrl.ThreadCom.IsRequestProcessing(id);
    }

    public bool IsRequestComplete(ThreadCom.RequestedTaskID id)
    {
      return mCtrl.ThreadCom.IsRequestComplete(id);
    }

    public void SetIgnoreResponse(ThreadCom.RequestedTaskID id)
    {
      mCtrl.ThreadCom.SetIgnoreResponse(id);
    }

    protected override void xProcess()
    {
      // Runs outside the try, so if init throws, xDeinitProcessing isn't called.
      xInitProcessing();

      DateTime lastPulse = DateTime.UtcNow;

      try
      {
        while(mCtrl.ShouldContinue)
        {
          DateTime nowPulse = DateTime.UtcNow;
          // lastPulse holds the next due time. It starts at the loop start, so the first pulse
          // comes on the first pass after the clock advances. Later pulses come at least the
          // period apart, e.g. 1000 ms after the previous pulse.
          if(nowPulse > lastPulse)
          {
            xProcessPulse(nowPulse);
            lastPulse = nowPulse.AddMilliseconds(mPulseFrequenceMS);
          }

          ThreadCom.RequestedTask req = mCtrl.ThreadCom.RequestProcessNext();
          if(null == req)
          {
            mCtrl.SleepRequests(mPulseFrequenceMS);
          }
          else
          {
            try
            {
              ThreadCom.Response resp = xProcessRequest(req.RequestData);
              mCtrl.ThreadCom.RequestProcessComplete(req, resp);
            }
            catch(Exception_ThreadShouldEnd ex)
            {
              // A request interrupted by a shutdown still gets a failed response, so a waiting
              // caller isn't left without one, and the rethrow ends the loop.
              ThreadCom.Response resp = new ThreadCom.Response.Failed(ex);
              mCtrl.ThreadCom.RequestProcessComplete(req, resp);
              throw;
            }
            catch(Exception ex)
            {
              // Other exceptions become failed responses and the loop keeps serving.
              ThreadCom.Response resp = new ThreadCom.Response.Failed(ex);
              mCtrl.ThreadCom.RequestProcessComplete(req, resp);
            }
          }
        }
      }
      finally
      {
        try
        {
          // Exceptions from deinit are swallowed so they can't replace an exception already
          // leaving the loop.
          xDeinitProcessing();
        }
        catch
        {
        }
      }
    }

    protected virtual void xProcessPulse(DateTime utcNow)
    {
    }

    protected void xSetPulseFrequency(int timeMS)
    {
      // Zero or negative values become 1 ms.
      mPulseFrequenceMS = Math.Max(timeMS, 1);
    }
  }

}
