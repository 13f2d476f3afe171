/*
 * Wraps a reference, an int and a bool so that writes go through Interlocked operations while
 * reads return the field directly. ThreadBool builds on ThreadInt, storing 1 for true and 0 for
 * false.
 */
using System.Threading;

namespace Lorletor.Utils
{
    public class ThreadValue<T> : IThreadSafe
        where T : class
    {
        private T mValue = null;
        public T Value
        {
            set
            {
                // Interlocked.Exchange swaps in the new reference atomically; the previous value
                // it returns is discarded.
                Interlocked.Exchange<T>(ref mValue, value);
            }
            get
            {
                return mValue;
            }
        }

        public ThreadValue()
        { }

        public ThreadValue(T value)
        {
            mValue = value;
        }
    }

    public class ThreadInt : IThreadSafe
    {
        private int mValue = 0;
        public int Value
        {
            set
            {
                Interlocked.Exchange(ref mValue, value);
            }
            get
            {
                return mValue;
            }
        }

        public ThreadInt()
        { }

        public ThreadInt(int value)
        {
            mValue = value;
        }

        /// <summary>
        /// Increment and Decrement are atomic read-modify-write steps, so concurrent calls do not
        /// lose updates the way Value = Value + 1 could.
        /// </summary>
        public void Increment()
        {
            Interlocked.Increment(ref mValue);
        }

        public void Decrement()
        {
            Interlocked.Decrement(ref mValue);
        }
    }

    public class ThreadBool : IThreadSafe
    {
        private ThreadInt mValue = new ThreadInt();
        public bool Value
        {
            set
            {
                mValue.Value = (value) ? 1 : 0;
            }
            get
            {
                // Any positive stored value reads as true; the setter only ever writes 0 or 1.
                return mValue.Value > 0;
            }
        }

        public ThreadBool()
        {
            Value = false;
        }

        public ThreadBool(bool value)
        {
            Value = value;
        }
    }


}
