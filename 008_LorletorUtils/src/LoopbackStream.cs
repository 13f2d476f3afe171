/*
 * Joins two in-memory Stream endpoints so that bytes written to one can be read from the other.
 * Each direction has its own byte queue and a counting semaphore. Write on one endpoint enqueues
 * bytes and releases the semaphore once per byte. Read or ReadByte on the other endpoint waits on
 * that semaphore once per byte before dequeuing. Both endpoints read the owner's TimeOut at every
 * wait, so a change affects later calls on either side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;

namespace Lorletor.Utils
{
    /*
     * Usage: 
     * LoopBackStream lb = new LoopBackStream();
     * Stream u1 = lb.EndPointA;
     * Stream u2 = lb.EndPointB
     */
    public class LoopBackStream
    {
        /// <summary>
        /// Each endpoint writes into one queue and reads from the other. LoopBackStream passes them
        /// in crossed order, which forms two one-way channels.
        /// </summary>
        private class LoopBackEndPoint : Stream
        {
            private static Random r = new Random(0);
            private Queue<byte> writeBuf;
            private Semaphore writeSem;
            private Queue<byte> readBuf;
            private Semaphore readSem;
            /// <summary>
            /// Held only so TimeOut is read at wait time, not copied at construction.
            /// </summary>
            private LoopBackStream parent;

            public LoopBackEndPoint(Queue<byte> writebuf, Queue<byte> readbuf,
                Semaphore ws, Semaphore rs, LoopBackStream par)
            {
                this.writeBuf = writebuf;
                this.writeSem = ws;
                this.readBuf = readbuf;
                this.readSem = rs;
                this.parent = par;
            }

            #region implemented Stream methods & properties
            public override bool CanRead
            {
                get
                { return true; }
            }

            public override bool CanSeek
            {
                get { return false; }
            }

            public override bool CanWrite
            {
                get { return true; }
            }

            public override void Flush()
            {
                // Ignore flush ops
            }

            /// <summary>
            /// Blocks until at least one byte is available, then takes no more than were queued
            /// when it started, rather than waiting for a full count. With 3 bytes queued and count
            /// 10 it returns 3. With none queued it waits for one. If a wait times out it returns
            /// the bytes gathered so far, which is 0 when the first wait fails.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count)
            {
                int n;
                lock (readBuf)
                {
                    // Math.Max(1, ...) makes the loop run once on an empty queue, so the call
                    // blocks instead of returning 0 at once.
                    count = Math.Min(count, Math.Max(1, readBuf.Count));
                }

                for (n = 0; n < count; n++)
                {
                    // One semaphore unit stands for one queued byte, so a successful wait
                    // guarantees that the Dequeue below finds a byte.
                    if (readSem.WaitOne(parent.TimeOut) == false)
                    {
                        break;
                    }
                    else
                    {
                        // Queue<T> is not thread-safe and the writer may enqueue at the same
                        // moment, so every access locks the queue object.
                        lock (readBuf)
                        {
                            buffer[offset + n] = readBuf.Dequeue();
                        }
                    }
                }
                return n;
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            public override void SetLength(long value)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                // The release comes after the enqueue and inside the same lock, so a reader woken
                // by the semaphore always finds its byte already queued.
                lock (writeBuf)
                {
                    int i;
                    for (i = 0; i < count; i++)
                    { writeBuf.Enqueue(buffer[offset + i]); }
                    // Semaphore.Release throws for a count of zero, so empty writes skip it.
                    if (count > 0)
                    { writeSem.Release(count); }
                }
            }

            public override long Length
            {
                get { throw new Exception("The method or operation is not implemented."); }
            }

            public override long Position
            {
                get
                {
                    throw new Exception("The method or operation is not implemented.");
                }
                set
                {
                    throw new Exception("The method or operation is not implemented.");
                }
            }
            #endregion
            #region Additional methods
            /// <summary>
            /// A timeout raises IOException instead of returning -1. With the default TimeOut of -1
            /// the wait has no limit.
            /// </summary>
            public override int ReadByte()
            {
                if (readSem.WaitOne(parent.TimeOut) == true)
                {
                    lock (readBuf)
                    {
                        byte v = readBuf.Dequeue();
                        return v;
                    }
                }
                throw new IOException("Timedout");
            }
            #endregion
        }

        private LoopBackEndPoint a;
        private LoopBackEndPoint b;

        /// <summary>
        /// Timeout parameter in miliseconds ...
        /// -1 -- infinity ... default
        /// </summary>
        public int TimeOut = -1;

        public Stream EndPointA
        {
            get { return a; }
        }

        public Stream EndPointB
        {
            get { return b; }
        }

        private Queue<byte> aToB = new Queue<byte>();
        private Semaphore sAtoB = new Semaphore(0, Int32.MaxValue);
        private Queue<byte> bToA = new Queue<byte>();
        private Semaphore sBtoA = new Semaphore(0, Int32.MaxValue);

        public LoopBackStream()
        {
            // A writes aToB and reads bToA, and B does the reverse, so each endpoint reads exactly
            // what the other wrote.
            a = new LoopBackEndPoint(aToB, bToA, sAtoB, sBtoA, this);
            b = new LoopBackEndPoint(bToA, aToB, sBtoA, sAtoB, this);
        }
    }
}
