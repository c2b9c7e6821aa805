/*
 * Builds a Kuwaiti address record from raw card fields and derives bilingual text for it. The
 * constructor stores the fields, then resolves the Arabic district name to an area and its
 * governorate. Last, it composes one-line English and Arabic addresses from those values.
 * ITranslation properties are serialized through private shim properties that convert to and from
 * ArabicEnglishTextPair.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using MelmeRix.Linq;
using MelmeRix.Localization;

namespace MelmeRix.Data.BuiltIn
{
    [DataContract(Name = "kwAddress", Namespace = "http://data.melmerix.com")]
    public sealed class KwAddress
    {
        /// <summary>
        /// These labels are index-aligned with _PartNamesEn and with the value array in
        /// GenerateOneLineAddress: block, street, building, floor, unit.
        /// </summary>
        private static readonly string[] _PartNamesAr = { "قطعة ", "شارع ", "بناية ", "طابق ", "وحدة " };

        private static readonly string[] _PartNamesEn = { "Block ", "Street ", "Building ", "Floor ", "Unit " };

        internal KwAddress(string uniqueKey,
                           string district,
                           string street,
                           string building,
                           string block,
                           string unitType,
                           string unitNumber,
                           string floor)
        {
            UniqueKey = uniqueKey;

            // The stored street drops a leading copy of the same label as _PartNamesAr[1], so the
            // Arabic one-line text does not repeat it.
            Street = street.StripFromStart("شارع ");

            Building = building;

            Block = block;

            UnitType = unitType;

            UnitNumber = unitNumber;

            Floor = floor;

            SetAreaAndGovernorateFromArabicText(district);

            // This must run last, because it reads Area, Governorate and the five part fields set
            // above.
            OneLine = GenerateOneLineAddress();
        }

        private void SetAreaAndGovernorateFromArabicText(string arabicAreaName)
        {
            var kwArea = KwArea.FuzzyLookupByArabicName(arabicAreaName);

            if (kwArea != null)
            {
                // A found KwArea is stored directly as Area, which is what lets the KwArea and
                // KwGovernorate properties cast back to the concrete types.
                Area = kwArea;
                Governorate = kwArea.Governorate;
            }
            else
            {
                // When the lookup fails, Area keeps the raw Arabic name with an empty English
                // value, and Governorate is empty in both languages. The one-line text then has no
                // governorate part, and the English text has no area either.
                Area = new ReadOnlyTranslation<string>(new Translation<string>().WithValue(Language.BuiltIn.English, "")
                                                                                .WithValue(Language.BuiltIn.Arabic, arabicAreaName));

                Governorate = new ReadOnlyTranslation<string>(new Translation<string>().WithValue(Language.BuiltIn.English, "")
                                                                                       .WithValue(Language.BuiltIn.Arabic, ""));
            }
        }

        private ITranslation<string> GenerateOneLineAddress()
        {
            var result = new Translation<string>();

            var enPartsList = new List<string>(7);

            var arPartsList = new List<string>(7);

            var enGovName = Governorate[Language.BuiltIn.English];

            var enAreaName = Area[Language.BuiltIn.English];

            if (!enGovName.IsNullOrWhiteSpace())
            {
                enPartsList.Add($"{enGovName} Governorate");
            }

            if (!enAreaName.IsNullOrWhiteSpace())
            {
                enPartsList.Add($"{enAreaName}");
            }

            var arGovName = Governorate[Language.BuiltIn.Arabic];

            var arAreaName = Area[Language.BuiltIn.Arabic];

            if (!arGovName.IsNullOrWhiteSpace())
            {
                arPartsList.Add($"محافظة {arGovName}");
            }

            if (!arAreaName.IsNullOrWhiteSpace())
            {
                arPartsList.Add($"{arAreaName}");
            }

            var partValuesToCheck = new[] { Block, Street, Building, Floor, UnitNumber };

            // Null or empty parts map to null and are dropped. For example, Block "3", Street
            // null, Building "12", Floor "" and UnitNumber "5" give "Block 3", "Building 12",
            // "Unit 5". UnitType never appears in the one-line text.
            enPartsList.AddRange(partValuesToCheck.Select((x, i) => string.IsNullOrEmpty(x) ? null : $"{_PartNamesEn[i]}{x}").WhereNotNullOrEmpty());

            arPartsList.AddRange(partValuesToCheck.Select((x, i) => string.IsNullOrEmpty(x) ? null : $"{_PartNamesAr[i]}{x}").WhereNotNullOrEmpty());

            // Both languages use the same order, governorate, area, then block through unit,
            // joined with a comma and a space.
            result[Language.BuiltIn.English] = enPartsList.WhereNotNullOrWhiteSpace().ConcatString(", ");

            result[Language.BuiltIn.Arabic] = arPartsList.WhereNotNullOrWhiteSpace().ConcatString(", ");


            return new ReadOnlyTranslation<string>(result);
        }


        [DataMember(Name = "uniqueKey", EmitDefaultValue = false)]
        public string UniqueKey { get; private set; }


        public ITranslation<string> Governorate { get; private set; }

        /// <summary>
        /// This is null when the area lookup failed, since Governorate then holds a plain
        /// translation.
        /// </summary>
        public KwGovernorate KwGovernorate => Governorate as KwGovernorate;


        /// <summary>
        /// DataContract serialization sees only this text pair. The getter builds a fresh pair from
        /// Governorate on every read. The setter restores Governorate during deserialization, which
        /// does not run the constructor.
        /// </summary>
        [DataMember(Name = "governorate", EmitDefaultValue = false)]
        private ArabicEnglishTextPair GovernorateShim
        {
            get { return new ArabicEnglishTextPair(Governorate); }
            set { Governorate = value.ToTranslation(); }
        }


        public ITranslation<string> Area { get; private set; }

        public KwArea KwArea => Area as KwArea;


        [DataMember(Name = "area", EmitDefaultValue = false)]
        private ArabicEnglishTextPair AreaShim
        {
            get { return new ArabicEnglishTextPair(Area); }
            set { Area = value.ToTranslation(); }
        }
        
        
        [DataMember(Name = "block", EmitDefaultValue = false)]
        public string Block { get; private set; }


        [DataMember(Name = "street", EmitDefaultValue = false)]
        public string Street { get; private set; }

        
        [DataMember(Name = "building", EmitDefaultValue = false)]
        public string Building { get; private set; }

        [DataMember(Name = "unitType", EmitDefaultValue = false)]
        public string UnitType { get; private set; }

        [DataMember(Name = "unitNumber", EmitDefaultValue = false)]
        public string UnitNumber { get; private set; }

        [DataMember(Name = "Floor", EmitDefaultValue = false)]
        public string Floor { get; private set; }


        public ITranslation<string> OneLine { get; private set; }

        [DataMember(Name = "oneLine", EmitDefaultValue = false)]
        private ArabicEnglishTextPair OneLineShim
        {
            get { return new ArabicEnglishTextPair(OneLine); }
            set { OneLine = value.ToTranslation(); }
        }
    }
}
