using System;
using System.IO;
using Resources = Lorletor.Utils.Properties.Resources;

namespace Lorletor.Utils
{
    /// <summary>
    /// Holds a sync file open with no sharing, and locked against other processes, while an
    /// instance uses its folder. The lock dies with the process, so an orphaned folder can be
    /// locked again later.
    /// </summary>
    public class LockFile : IDisposable
    {
        public class Exception_LockFailed : Exception
        {
            public Exception_LockFailed(string path, Exception inner)
                : base(string.Format(Resources.SyncFiledLockFailed, path), inner)
            {
            }
        }

        private FileStream mStream;

        public bool IsLocked
        {
            get { return mStream != null; }
        }

        /// <summary>
        /// Throws Exception_LockFailed when another instance holds the file.
        /// </summary>
        public void Lock(string path)
        {
            Unlock();
            FileStream fs = null;
            try
            {
                fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                fs.Lock(0, 1);
                mStream = fs;
            }
            catch (IOException ex)
            {
                if (fs != null)
                    fs.Dispose();
                throw new Exception_LockFailed(path, ex);
            }
        }

        public void Unlock()
        {
            if (mStream != null)
            {
                mStream.Dispose();
                mStream = null;
            }
        }

        public void Dispose()
        {
            Unlock();
        }
    }
}
