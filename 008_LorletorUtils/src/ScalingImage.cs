/*
 * Keeps one image per pixel size and answers any size request with the nearest stored fit,
 * preferring larger over smaller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorletor.Utils
{
  /// <summary>
  /// Multi sized object of say icons or similar.
  /// </summary>
  public class ScalingImage<T>
  {
    private SortedDictionary<int, T> mSizes = new SortedDictionary<int, T>();

    public T Image16
    {
      get { return this[16]; }
      set { this[16] = value; }
    }

    public T Image32
    {
      get { return this[32]; }
      set { this[32] = value; }
    }

    public T Image64
    {
      get { return this[64]; }
      set { this[64] = value; }
    }

    public T Image128
    {
      get { return this[128]; }
      set { this[128] = value; }
    }

    public T Image256
    {
      get { return this[256]; }
      set { this[256] = value; }
    }

    public T this[int size]
    {
      get
      {
        T r;
        if(mSizes.TryGetValue(size, out r))
          return r;

        // Example: with 16 and 64 stored, 32 and 128 both return 64, and 8 returns 16; with
        // nothing stored the result is default(T).
        foreach(KeyValuePair<int, T> i in from i0 in mSizes where i0.Key > size select i0)
          return i.Value;

        foreach(KeyValuePair<int, T> i in from i1 in mSizes.Reverse() where i1.Key < size select i1)
          return i.Value;

        return default(T);
      }
      set
      {
        mSizes[size] = value;
      }
    }

    public T ImageBiggest
    {
      get
      {
        // int.MaxValue has no larger entry, so the largest stored size is returned.
        return this[int.MaxValue];
      }
    }

    public T ImageSmallest
    {
      get
      {
        // With only positive sizes stored, this gives the smallest one.
        return this[1];
      }
    }
  }
}
