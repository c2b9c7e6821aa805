/*
 * Splits a person's name parts into prefix, first, middle, last and suffix, and serializes them as
 * a data contract. The constructor title-cases the parts and joins prefix, parts and suffix into
 * Full. It then takes the last and first non-blank parts off a working list and leaves what
 * remains as the middle. Every string property ends non-null, and is empty when absent.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using MelmeRix.Linq;

namespace MelmeRix.Data.BuiltIn
{
    [DataContract(Name = "name", Namespace = "http://data.vendor.example")]
    public sealed class Name
    {
        public Name(IEnumerable<string> nameParts, string prefix = "", string suffix = "")
        {
            // The untouched input is kept before title-casing, so callers can still see the raw
            // parts.
            var origs = nameParts.ToArray();
            this.OriginalFullParts = new ReadOnlyCollection<string>(origs);
            var parts = origs
                .Select(x => x.ToTitleCase())
                .ToArray();

            this.Prefix = prefix ?? "";
            this.Suffix = suffix ?? "";

            // Blank or null entries are dropped before joining with single spaces; the prefix and
            // suffix are not title-cased.
            this.Full = new[] { prefix }.Concat(parts).Concat(suffix).WhereNotNullOrWhiteSpace().ConcatString(" ");

            var rest = parts.WhereNotNullOrWhiteSpace().ToList();

            // Last is taken before First, so a single part such as Smith fills Last and leaves
            // First empty, while the parts John, Paul, Smith give First John, Middle Paul and Last
            // Smith.
            if (rest.Count > 0) this.Last = rest.LastAndRemove();
            if (rest.Count > 0) this.First = rest.FirstAndRemove();
            if (rest.Count > 0)
            {
                this.MiddleParts = new ReadOnlyCollection<string>(rest.ToArray());
                this.Middle = string.Join(" ", rest);
            }

            // Ensure nulls are not allowed:
            if (this.Last == null) this.Last = "";
            if (this.First == null) this.First = "";
            if (this.Middle == null) this.Middle = "";
            if (this.MiddleParts == null) this.MiddleParts = new ReadOnlyCollection<string>(new string[0]);
        }

        [DataMember(Name = "prefix", EmitDefaultValue = false)]
        public string Prefix { get; private set; }

        [DataMember(Name = "first", EmitDefaultValue = false)]
        public string First { get; private set; }

        [DataMember(Name = "middle", EmitDefaultValue = false)]
        public string Middle { get; private set; }

        [DataMember(Name = "middleParts", EmitDefaultValue = false)]
        public IList<string> MiddleParts { get; private set; }

        [DataMember(Name = "last", EmitDefaultValue = false)]
        public string Last { get; private set; }

        [DataMember(Name = "suffix", EmitDefaultValue = false)]
        public string Suffix { get; private set; }

        [DataMember(Name = "full", EmitDefaultValue = false)]
        public string Full { get; private set; }

        [DataMember(Name = "originalParts", EmitDefaultValue = false)]
        public IList<string> OriginalFullParts { get; private set; }

        /// <summary>
        /// Returns the joined form built in the constructor, with blanks already removed.
        /// </summary>
        public override string ToString()
        {
            return this.Full;
        }
    }
}
