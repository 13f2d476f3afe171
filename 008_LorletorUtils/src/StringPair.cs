namespace Lorletor.Utils
{
    /// <summary>
    /// Convenience class to hold two strings.
    /// </summary>
    public class StringPair
    {
        /// <summary>
        /// Both strings stay null until set.
        /// </summary>
        public StringPair()
        {
        }

        public StringPair(string first, string second)
        {
            First = first;
            Second = second;
        }

        public string First { get; set; }
        public string Second { get; set; }
    }
}
