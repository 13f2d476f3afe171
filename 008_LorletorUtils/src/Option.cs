/*
 * Pairs a value with display text for a control. Equality and hash depend on Value alone, so two
 * options with different descriptions but equal values count as the same, and ToString shows the
 * description.
 */
using System;

namespace Lorletor.Utils
{
  public class Option
  {
    /// <summary>
    /// The actual value.
    /// </summary>
    public Object Value { get; private set; }

    /// <summary>
    /// Human readable name visible in the control
    /// </summary>
    public String Description { get; private set; }

    public Option(Object value, string description)
    {
      this.Value = value;
      this.Description = description;
    }

    public override bool Equals(object obj)
    {
      Option o = obj as Option;
      if(o == null)
        return false;
      return object.Equals(Value, o.Value);
    }

    public override int GetHashCode()
    {
      if(Value != null)
        return Value.GetHashCode();
      return 0;
    }

    public override string ToString()
    {
      return Description;
    }
  }
}
