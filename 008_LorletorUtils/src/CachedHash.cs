/*
 * Wraps a value with a hash code computed once in the constructor. A null reference throws there,
 * and later mutation of the value doesn't change the hash.
 */
namespace Lorletor.Utils
{
    public class CachedHash<T>
    {
        private int mHashCode;

        public T Value { get; private set; }

        public CachedHash(T value)
        {
            Value = value;
            mHashCode = value.GetHashCode();
        }

        public override int GetHashCode()
        {
            return mHashCode;
        }
    }
}
