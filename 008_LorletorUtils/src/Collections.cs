/*
 * Static helpers for collections: sorted copies, reflection and equality predicates,
 * null-terminated lengths, in-place de-duplication, element-wise equality and order-independent
 * hash codes. Each AllEquals overload treats two nulls as equal and exactly one null as unequal,
 * and compares with object.Equals. The sequence forms match by position, the dictionary forms by
 * key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lorletor.Utils {
  public class Collections {
    /// <summary>
    /// Returns a new list in default order; the input is left unchanged.
    /// </summary>
    public static ICollection<T> Sorted<T>(ICollection<T> t) {
      List<T> l = new List<T>(t);
      l.Sort();
      return l;
    }

    public static ICollection<T> Sorted<T>(ICollection<T> t, IComparer<T> c) {
      List<T> l = new List<T>(t);
      l.Sort(c);
      return l;
    }

    public class ContainsField<CType, VType> {
      private PropertyInfo member;
      private readonly VType val;

      public ContainsField(PropertyInfo mem, VType v) {
        this.member = mem;
        this.val = v;
      }

      /// <summary>
      /// Reads the property through reflection from the given object and compares its value with
      /// the stored one using Equals.
      /// </summary>
      public bool Test(CType kvp) {
        return member.GetValue(kvp, null).Equals(val);
      }
    }

    public class PredicateEquals<T> {
      private T Value;

      public PredicateEquals(T value) {
        this.Value = value;
      }

      /// <summary>
      /// Equals is called on the stored value, not on the argument.
      /// </summary>
      public bool Comp(T comp) {
        return Value.Equals(comp);
      }
    }

    /// <summary>
    /// Counts the length of a null terminated byte array or returns the remaining length if null termination is not found.
    /// </summary>
    public static int LengthToNull(byte[] data, int offset) {
      // Example: {65, 66, 0, 67} from offset 0 gives 2; from offset 3, with no zero left, it gives
      // the remaining 1.
      for(int i = offset; i < data.Length; i++) {
        if(0 == data[i])
          return i - offset;
      }
      return data.Length - offset;
    }

    public static void Dedupe<T>(List<T> list) where T : IComparable<T> {
      // Sorting first puts equal items next to each other so one pass can remove them; the list
      // ends sorted, e.g. {3, 1, 3, 2} becomes {1, 2, 3}.
      list.Sort();
      int cur = 0;
      // The index only advances when a pair differs, so a run of three equal items is cut to one.
      while(cur < list.Count - 1) {
        if(0 == list[cur].CompareTo(list[cur + 1]))
          list.RemoveAt(cur);
        else
          ++cur;
      }
    }

    public static bool AllEquals<T>(SettingsListObservable<T> lhs, SettingsListObservable<T> rhs) where T : Settings {
      // Casting to IEnumerable<T> sends these lists to the general sequence overload.
      return AllEquals((IEnumerable<T>)lhs, rhs);
    }

    public static bool AllEquals<T>(IEnumerable<T> lhs, IEnumerable<T> rhs) {
      if(lhs == null && rhs != null || lhs != null && rhs == null)
        return false;
      if(lhs == null)
        return true;

      // Both sides are copied to arrays once so lengths can be compared before any element.
      T[] ltors = lhs.ToArray();
      T[] rtors = rhs.ToArray();
      if(ltors.Length != rtors.Length)
        return false;
      for(int i = 0; i < ltors.Length; i++) {
        if(!object.Equals(ltors[i], rtors[i]))
          return false;
      }
      return true;
    }

    public static bool AllEquals<T>(SettingsStructListObservable<T> lhs, SettingsStructListObservable<T> rhs) {
      return AllEquals((IEnumerable<T>)lhs, rhs);
    }

    public static bool AllEquals<T>(T[] lhs, T[] rhs) {
      if(lhs == null && rhs != null || lhs != null && rhs == null)
        return false;
      if(lhs == null)
        return true;
      if(lhs.Length != rhs.Length)
        return false;
      for(int i = 0; i < lhs.Length; i++) {
        if(!object.Equals(lhs[i], rhs[i]))
          return false;
      }
      return true;
    }

    public static bool AllEquals<T>(List<T> lhs, List<T> rhs) {
      if(lhs == null && rhs != null || lhs != null && rhs == null)
        return false;
      if(lhs == null)
        return true;
      if(lhs.Count != rhs.Count)
        return false;
      for(int i = 0; i < lhs.Count; i++) {
        if(!object.Equals(lhs[i], rhs[i]))
          return false;
      }
      return true;
    }

    public static bool AllEquals(IList lhs, IList rhs) {
      if(lhs == null && rhs != null || lhs != null && rhs == null)
        return false;
      if(lhs == null)
        return true;
      if(lhs.Count != rhs.Count)
        return false;
      for(int i = 0; i < lhs.Count; i++) {
        if(!object.Equals(lhs[i], rhs[i]))
          return false;
      }
      return true;
    }

    public static bool AllEquals<T1, T2>(Dictionary<T1, T2> lhs, Dictionary<T1, T2> rhs) {
      if(lhs == null && rhs != null || lhs != null && rhs == null)
        return false;
      if(lhs == null)
        return true;
      if(lhs.Count != rhs.Count)
        return false;
      // Equal counts plus every left key present with an equal value means no right key is extra.
      foreach(T1 x in lhs.Keys) {
        if(!rhs.ContainsKey(x))
          return false;

        if(!object.Equals(lhs[x], rhs[x]))
          return false;
      }
      return true;
    }

    public static bool AllEquals(IDictionary lhs, IDictionary rhs) {
      if(lhs == null && rhs != null || lhs != null && rhs == null)
        return false;
      if(lhs == null)
        return true;
      if(lhs.Count != rhs.Count)
        return false;
      foreach(object x in lhs.Keys) {
        if(!rhs.Contains(x))
          return false;

        if(!object.Equals(lhs[x], rhs[x]))
          return false;
      }
      return true;
    }

    /// <summary>
    /// XOR makes the result independent of order, and equal hashes cancel: two entries with
    /// identical key and value hashes add nothing, as does a pair whose key and value hash alike.
    /// </summary>
    public static int GetHashCode<T1, T2>(IEnumerable<KeyValuePair<T1, T2>> gen) {
      if(gen == null)
        return 0;
      int ret = 0;

      foreach(KeyValuePair<T1, T2> kvp in gen) {
        ret ^= kvp.Key.GetHashCode();
        ret ^= kvp.Value.GetHashCode();
      }

      return ret;
    }

    public static int GetHashCode<T>(IEnumerable<T> gen) {
      if(gen == null)
        return 0;

      int ret = 0;

      // Example: items hashing to 5, 3 and 5 give 3, since the two 5s cancel.
      foreach(T item in gen) {
        ret ^= item.GetHashCode();
      }

      return ret;
    }

    /// <summary>
    /// Folds the items into an existing hash, so several sequences can be combined; a null sequence
    /// leaves it unchanged.
    /// </summary>
    public static void GetHashCode<T>(IEnumerable<T> gen, ref int hash) {
      if(gen == null) {
        return;
      }

      foreach(T item in gen) {
        hash = hash ^ item.GetHashCode();
      }
    }
  }
}
