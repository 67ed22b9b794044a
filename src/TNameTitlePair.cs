namespace AtomMediaVisualizer
{
    /// <summary>
    /// One entry of a filter list: Name is the key the list merges by, Title what the user reads, and
    /// NumberOf how many pictures the entry stands for.
    /// </summary>
    public class TNameTitlePair
    {
        public string Name;
        public string Title;
        public int NumberOf;

        /// <summary>
        /// How a filter list shows the entry, e.g. "steel (2)".
        /// </summary>
        public override string ToString()
        {
            return Title + " (" + NumberOf + ")";
        }
    }
}
