namespace Core.Db.Mongo
{
    /// <summary>
    /// A dotted section number held as a chain of sections, for example 2, then 3, then 1, which
    /// prints as "2.3.1".
    /// </summary>
    public class NestedSection
    {
        public int Section { get; set; }
        public NestedSection Nested { get; set; }

        public NestedSection() { }

        public NestedSection(int section, NestedSection nested = null)
        {
            Section = section;
            Nested = nested;
        }
        /// <summary>
        /// We only ToString the nested parts that are actual numbers. The nested sections on import SHOULD be going right to left and the leading ones
        /// SHOULD be non-number sections.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (Nested == null)
            {
                // The last link in the chain prints as just its number.
                return Section.ToString();
            }
            else
            {
                return Section + "." + Nested.ToString();
            }
        }

        /// <summary>
        /// Two chains are equal only if they have the same length and the same numbers at each
        /// step, so "2.3" does not equal "2".
        /// </summary>
        public bool Equals(NestedSection other)
        {
            // This is never null inside an instance method, so this branch cannot return true.
            if (this == null && other == null)
            {
                return true;
            }
            else if (other == null)
            {
                return false;
            }
            else if (Nested == null && other.Nested == null)
            {
                return Section == other.Section;
            }
            else
            {
                if (Nested != null && other.Nested != null)
                {
                    return Section == other.Section && Nested.Equals(other.Nested);
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
