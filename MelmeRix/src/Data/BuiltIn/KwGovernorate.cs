/*
 * Holds a fixed list of six governorates, each with an English and an Arabic name, and maps free
 * Arabic text to one of them. Each instance computes a fuzzy form of its Arabic name when it is
 * built. Lookup compares fuzzy forms first and only then ranks every entry by distance.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MelmeRix.Localization;
using MelmeRix.Localization.NaturalLanguage.Arabic;

namespace MelmeRix.Data.BuiltIn
{
    public sealed class KwGovernorate : ReadOnlyTranslation<string>
    {
        private readonly string _ArabicNameFuzzyForm;

        public KwGovernorate(string nameEn, string nameAr)
            : this(new Translation<string>().WithValue(Language.BuiltIn.English, nameEn).WithValue(Language.BuiltIn.Arabic, nameAr))
        {
        }

        public KwGovernorate(ITranslation<string> name)
            : base(name)
        {
            // Computed once so exact fuzzy lookups need no per-call work; the translation must
            // hold an Arabic value here.
            _ArabicNameFuzzyForm = FuzzyLookupForm.Fuzzify(name[Language.BuiltIn.Arabic]);
        }

        public static KwGovernorate FuzzyLookupByArabicName(string arabicName)
        {
            var f = FuzzyLookupForm.Fuzzify(arabicName);
            var r = All.FirstOrDefault(x => x._ArabicNameFuzzyForm == f);

            if (r == null)
            {
                // Because All is never empty, this fallback always yields an entry, so unmatched
                // input still maps to the closest name; OrderBy is stable, so ties go to the
                // earlier entry in All.
                r = All
                    .Select(x => new {Distance = x[Language.BuiltIn.Arabic].DistanceFrom(arabicName, false), Item = x})
                    .OrderBy(x => x.Distance)
                    .Select(x => x.Item)
                    .FirstOrDefault();
            }

            return r;
        }

        /// <summary>
        /// A collection of all the known <see cref="KwGovernorate"/>s.
        /// </summary>
        public static IList<KwGovernorate> All { get; } = new ReadOnlyCollection<KwGovernorate>(new KwGovernorate[]
        {
            new KwGovernorate("Capital", "العاصمة")
            , new KwGovernorate("Hawally", "حولي")
            , new KwGovernorate("Ahmadi", "الاحمدي")
            , new KwGovernorate("Jahra", "الجهراء")
            , new KwGovernorate("Farwaniya", "الفروانية")
            , new KwGovernorate("Mubarak AlKabeer", "مبارك الكبير")
        });
    }
}
