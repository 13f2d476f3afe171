/*
 * Remembers items for ExpireMS milliseconds so repeats can be spotted. Add and Exists first drop
 * entries older than that, measured from the caller-supplied time, and a found entry keeps its
 * first time.
 */
using System;
using System.Collections.Generic;

namespace Lorletor.Utils
{
  public class Cache<T>
  {
    protected class Entry
    {
      public readonly DateTime Created;
      public readonly T Content;

      public Entry(DateTime now, T content)
      {
        this.Created = now;
        this.Content = content;
      }
    };

    List<Entry> mEntries = new List<Entry>();

    private int mExpireMS;
    public int ExpireMS { get { return mExpireMS; } set { mExpireMS = value; } }

    public Cache(int expireMS)
    {
      mExpireMS = expireMS;
    }

    public void Add(DateTime now, T item)
    {
      xClearOld(now);

      mEntries.Add(new Entry(now, item));
    }

    public bool Exists(DateTime now, T item, bool autoAdd)
    {
      xClearOld(now);

      foreach(Entry e in mEntries)
      {
        T c = e.Content;
        if(c.Equals(item))
          return true;
      }

      if(autoAdd)
        mEntries.Add(new Entry(now, item));

      return false;
    }

    private void xClearOld(DateTime now)
    {
      // Example: ExpireMS 1000 at 5.000 s cuts off at 4.000 s, so an entry from 3.999 s goes and
      // one from 4.000 s stays.
      DateTime compareTime = now.AddMilliseconds(-1 * mExpireMS);
      foreach(Entry e in mEntries.ToArray())
      {
        if(e.Created < compareTime)
          mEntries.Remove(e);
      }
    }
  }
}
