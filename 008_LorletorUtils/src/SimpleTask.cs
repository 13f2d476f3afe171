/*
 * Runs either a caller-supplied delegate or a TaskUnit as the body of a ThreadedTask. It records
 * an initializing try first, then stores a success or failure result on the shared TaskControl.
 */
using System;
using Lorletor.Utils.Properties;

namespace Lorletor.Utils
{
    public class SimpleTask : ThreadedTask
    {
        public SimpleTask(HandleTask handler)
        {
            mHandler = handler;
        }

        public SimpleTask(TaskUnit unit)
        {
            mUnit = unit;
        }

        protected override void xProcess()
        {
            mCtrl.RecordTry(Resources.Initializing, true);

            try
            {
                // With a null handler or unit nothing runs, and the task still records success.
                if (mHandler != null)
                    mHandler(mCtrl);
                else if (mUnit != null)
                    mUnit.Process(mCtrl);

                mCtrl.RecordResultSuccess(true);
            }
            catch (Exception e)
            {
                // Any exception becomes the failure result here, including ExceptionStopped, so
                // none of them reaches ThreadedTask.xThread.
                mCtrl.RecordResultFailure(e);
            }
        }

        public delegate void HandleTask(TaskControl ctrl);

        private readonly HandleTask mHandler;
        private readonly TaskUnit mUnit;
    }
}
