/*
 * Pairs an integer value with a display name.
 */
namespace Lorletor.Utils
{
    public class ValueString
    {
        public int Value { get; set; }
        public string Name { get; set; }

        public ValueString(int value, string name)
        {
            Value = value;
            Name = name;
        }

        public ValueString()
        {
        }

        /// <summary>
        /// Returns the name, or an empty string when none is set, instead of the default type name.
        /// </summary>
        public override string ToString()
        {
            if (Name != null)
                return Name;

            return string.Empty;
        }
    }
}
