namespace Lorletor.Utils
{
    /// <summary>
    /// A job run by Begin on the caller's thread; another thread may set cancelled, and the job
    /// keeps its current stage in Stage.
    /// </summary>
    public abstract class LongRunningTask
    {
        protected volatile bool cancelled;

        public abstract string JobName { get; }

        public string Stage { get; private set; }

        public abstract void Begin();

        protected void UpdateStage(string stage)
        {
            Stage = stage;
        }
    }

    /// <summary>
    /// The base of the legacy XModemRecvOld; it behaves as LongRunningTask.
    /// </summary>
    public abstract class LongRunningTaskOld : LongRunningTask
    {
    }
}
