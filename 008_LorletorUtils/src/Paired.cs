/*
 * Two small generic pair types whose equality and hash come from both members; Paired can be
 * changed after construction, PairedFrozen can't.
 */
using System;

namespace Lorletor.Utils
{
  public class Paired<FirstT, SecondT>
  {
    public FirstT First { get; set; }
    public SecondT Second { get; set; }

    public Paired()
    {
    }

    public Paired(FirstT f, SecondT s)
    {
      First = f;
      Second = s;
    }

    public override bool Equals(object obj)
    {
      Paired<FirstT, SecondT> p = obj as Paired<FirstT, SecondT>;
      if(p == null)
        return false;
      // Only a Paired of the exact same type arguments can be equal, so a PairedFrozen with the
      // same values never is.
      return object.Equals(this.First, p.First) && object.Equals(this.Second, p.Second);
    }

    /// <summary>
    /// The hash is built from First and Second only, so pairs that are Equal hash alike, and
    /// hash-based lookups with a fresh equal pair will find the entry.
    /// </summary>
    public override int GetHashCode()
    {
      int rtn = 0;
      // A null member adds nothing, and XOR is symmetric: for ints, (3, 5) and (5, 3) both hash to
      // 6, and (5, 5) to 0.
      if(this.First != null)
        rtn = rtn ^ this.First.GetHashCode();
      if(this.Second != null)
        rtn = rtn ^ this.Second.GetHashCode();
      return rtn;
    }
  }

  public class PairedFrozen<FirstT, SecondT>
  {
    public FirstT First { get; private set; }
    public SecondT Second { get; private set; }

    /// <summary>
    /// The setters are private, so the pair's own members and hash stay fixed after this
    /// constructor.
    /// </summary>
    public PairedFrozen(FirstT f, SecondT s)
    {
      First = f;
      Second = s;
    }

    public override bool Equals(object obj)
    {
      PairedFrozen<FirstT, SecondT> p = obj as PairedFrozen<FirstT, SecondT>;
      if(p == null)
        return false;
      return object.Equals(this.First, p.First) && object.Equals(this.Second, p.Second);
    }

    public override int GetHashCode()
    {
      int rtn = 0;
      if(this.First != null)
        rtn = rtn ^ this.First.GetHashCode();
      if(this.Second != null)
        rtn = rtn ^ this.Second.GetHashCode();
      return rtn;
    }
  }
}
