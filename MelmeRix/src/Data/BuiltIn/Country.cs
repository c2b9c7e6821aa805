/*
 * Defines a country record whose properties callers can read but not set: ISO 3166-1 codes,
 * English and Arabic names and nationality adjectives, a sovereignty flag, a currency and an
 * international dialing code. It also holds a fixed in-memory table of such records, keyed by
 * three-letter code. Table entries are built with the private constructor, which turns plain
 * English and Arabic strings into read-only translations and resolves a currency code through the
 * built-in currency lookup while the table is being initialized. Callers reach the table through
 * Country.BuiltIn, either enumerating every record in key order or looking one up by exact key.
 * For data-contract serialization, the two translation properties go through private shim
 * properties that convert to and from an Arabic/English text pair; the other properties are
 * written directly.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelmeRix.Linq;
using MelmeRix.Localization;

namespace MelmeRix.Data.BuiltIn
{
    /// <summary>
    /// Data-contract serialization is opt-in: only members marked DataMember are written or read,
    /// so Name and NationalityAdjective travel only through their private shims. When reading,
    /// DataContractSerializer fills private setters and private members directly and does not run
    /// either constructor. The currency lookup and the translation wrapping in the private
    /// constructor therefore never happen on deserialization. Every value comes from the payload or
    /// stays at its type default. The nested BuiltIn class carries no data members and is not part
    /// of the contract.
    /// </summary>
    [DataContract(Name = "country", Namespace = "http://data.melmerix.com")]
    public sealed class Country
    {
        /// <summary>
        /// Stores each argument as given, with no checks. Null codes, a null translation or a null
        /// currency are kept as-is and only show up later, wherever the values are read or
        /// serialized. Unlike the private constructor, this one does not limit the names to English
        /// and Arabic: whatever languages the passed translations hold are kept. The currency is a
        /// ready object rather than a code to resolve.
        /// </summary>
        public Country(string iso3LetterCode, string iso2LetterCode, ITranslation<string> name,
            ITranslation<string> nationalityAdjective, bool isSovereign, Currency currency, string internationalDialingCode)
        {
            // Codes are stored verbatim, with no check on length or letter case. Lookups in the
            // built-in table go by dictionary key, not by this property, so a country built here
            // is never found by FindByISO43DigitCode.
            ISO3LetterCode = iso3LetterCode;
            ISO2LetterCode = iso2LetterCode;
            // The translation is stored by reference. If the caller passes a mutable translation
            // and later changes it, Name shows that change, because nothing here copies or wraps
            // it.
            Name = name;
            // Stored by reference like Name, with the same effect if the caller keeps changing the
            // object it passed in.
            NationalityAdjective = nationalityAdjective;
            // Kept exactly as passed; the class never derives this flag from the codes, the
            // currency or any other field.
            IsSovereign = isSovereign;
            // The caller's Currency object is kept directly, so it need not come from the built-in
            // currency table.
            Currency = currency;
            // There is no format check: the value may start with "+" and contain spaces, as the
            // built-in entries do, or be any other string, including null.
            InternationalDialingCode = internationalDialingCode;
        }

        /// <summary>
        /// Only the built-in table below calls this constructor. Taking the English and Arabic
        /// texts and a currency code as plain strings keeps each table entry a single line of
        /// literals. Because it runs during the static initialization of that table, any exception
        /// thrown here, for example from the currency lookup, reaches callers as a
        /// TypeInitializationException on their first use of Country.BuiltIn. After that the type
        /// stays unusable for the rest of the process.
        /// </summary>
        private Country(string iso3LetterCode, string iso2LetterCode, string nameEn , string nameAr,
            string nationalityAdjectiveEn, string nationalityAdjectiveAr, bool isSovereign, string currencyISO4217Alpha, string internationalDialingCode)
        {
            // The two codes are copied from the table literals unchanged; for example, the Jordan
            // entry stores "JOR" here and "JO" on the next line.
            ISO3LetterCode = iso3LetterCode;
            ISO2LetterCode = iso2LetterCode;
            // Builds a two-entry translation keyed by the built-in English and Arabic languages
            // and wraps it in a ReadOnlyTranslation. The inner Translation is created inline and
            // no other reference to it is kept here, so the stored value is reached only through
            // the wrapper. For example, the Albania entry yields a name whose English text is
            // "Albania" and whose Arabic text is the literal beside it.
            Name = new ReadOnlyTranslation<string>(new Translation<string>
            {
                [MelmeRix.Localization.Language.BuiltIn.English] = nameEn,
                [MelmeRix.Localization.Language.BuiltIn.Arabic] = nameAr
            });
            // Follows the same pattern as the name. Several entries pass the place name itself as
            // the adjective in one or both languages, such as "Cayman Islander" paired with the
            // Arabic place name, and the value is stored without change.
            NationalityAdjective = new ReadOnlyTranslation<string>(new Translation<string>
            {
                [MelmeRix.Localization.Language.BuiltIn.English] = nationalityAdjectiveEn,
                [MelmeRix.Localization.Language.BuiltIn.Arabic] = nationalityAdjectiveAr
            });
            // Taken directly from the entry's seventh argument; for example, Bermuda passes false
            // and Belgium passes true.
            IsSovereign = isSovereign;
            // Resolves the code through the built-in currency table at construction time, so the
            // stored Currency is whatever FindByISO4217Alpha returns for it; the code string
            // itself is not kept. Each entry makes its own call: every entry passing "EUR" gets
            // the result of its own FindByISO4217Alpha("EUR"). This makes the currency table a
            // dependency of this table's initialization.
            Currency = MelmeRix.Data.BuiltIn.Currency.BuiltIn.FindByISO4217Alpha(currencyISO4217Alpha);
            // Dialing codes are kept as plain strings, including any inner or trailing spaces. For
            // example, "+1 684 " for American Samoa and "+358 18" for the Åland Islands are stored
            // as written, with nothing trimmed or normalized, so comparing them with user input
            // needs its own normalization.
            InternationalDialingCode = internationalDialingCode;
        }
        /// <summary>
        /// As per ISO 3166-1 Alpha 3
        /// </summary>
        [DataMember(Name = "iso3Letter", EmitDefaultValue = false)]
        public string ISO3LetterCode { get; private set; }
        /// <summary>
        /// As per ISO 3166-1 Alpha 2
        /// </summary>
        [DataMember(Name = "iso2Letter", EmitDefaultValue = false)]
        public string ISO2LetterCode { get; private set; }

        /// <summary>
        /// Not a data member itself: its serialized form is produced and consumed only through
        /// NameShim. The setter is private, so outside code can read the translation but cannot
        /// replace it.
        /// </summary>
        public ITranslation<string> Name { get; private set; }

        /// <summary>
        /// Private property marked as the "name" data member, so the serializer can write the
        /// translation as an ArabicEnglishTextPair and rebuild it on read. DataContractSerializer
        /// reads and writes private members that carry DataMember, so this does not need to be
        /// public.
        /// </summary>
        [DataMember(Name = "name", EmitDefaultValue = false)]
        private ArabicEnglishTextPair NameShim
        {
            // Creates a new pair from the current Name on each read. Serializing twice builds two
            // separate pair objects, and changing a pair afterwards never flows back into Name.
            get { return new ArabicEnglishTextPair(Name); }
            // Runs during deserialization and replaces Name with whatever ToTranslation returns.
            // Which languages the rebuilt translation holds is decided by ArabicEnglishTextPair,
            // so a name built with other languages through the public constructor may not
            // round-trip unchanged.
            set { Name = value.ToTranslation(); }
        }

        /// <summary>
        /// Serialized only through NationalityAdjectiveShim, just as Name goes through NameShim;
        /// callers can read but not set it.
        /// </summary>
        public ITranslation<string> NationalityAdjective { get; private set; }

        /// <summary>
        /// Exposes the adjective to the serializer under the "nationalityAdjective" member name in
        /// the same Arabic/English pair form used for the name.
        /// </summary>
        [DataMember(Name = "nationalityAdjective", EmitDefaultValue = false)]
        private ArabicEnglishTextPair NationalityAdjectiveShim
        {
            // A new pair is built from the current adjective on each read; later changes to that
            // pair do not reach the property.
            get { return new ArabicEnglishTextPair(NationalityAdjective); }
            // Replaces the adjective with the converted translation when a payload is read; the
            // private constructor's ReadOnlyTranslation wrapping does not take part here.
            set { NationalityAdjective = value.ToTranslation(); }
        }

        /// <summary>
        /// With EmitDefaultValue set to false, a false value is left out of the output entirely.
        /// Reading a payload without the member leaves the property at false. For example, the
        /// Antarctica entry round-trips as non-sovereign without the flag ever being written, while
        /// Albania writes true.
        /// </summary>
        [DataMember(Name = "isSovereign", EmitDefaultValue = false)]
        public bool IsSovereign { get; private set; }

        /// <summary>
        /// A null currency is omitted on write and stays null on read. A non-null one is written
        /// through the Currency type's own data contract, so its shape is decided there.
        /// </summary>
        [DataMember(Name = "currency", EmitDefaultValue = false)]
        public Currency Currency { get; private set; }
        /// <summary>
        /// ITU dialing code
        /// </summary>
        [DataMember(Name = "internationalDialingCode", EmitDefaultValue = false)]
        public string InternationalDialingCode { get; private set; }

        /// <summary>
        /// Static holder for the fixed country table. Its one field is initialized before All or
        /// FindByISO43DigitCode can read it, and nothing in the class adds, removes or replaces
        /// entries afterwards.
        /// </summary>
        public static class BuiltIn
        {
            /// <summary>
            /// Returns every table entry ordered by dictionary key, not by the order of the
            /// initializer below. For example, "ABW" (Aruba) comes before "AFG" even though Aruba
            /// is listed much later, and "DZA" (Algeria) comes after "ATA" and "ARM", which it
            /// precedes or follows in the listing.
            /// </summary>
            public static IEnumerable<Country> All
            {
                // The dictionary's value collection is passed through HideBehindEnumerable on each
                // call. Since the table never changes after initialization, repeated calls yield
                // the same entries in the same order.
                get { return _Countries.Values.HideBehindEnumerable(); }
            }

            /// <summary>
            /// Finds a country by dictionary key; in the entries the key repeats the three-letter
            /// code passed as the first constructor argument. The default string comparer of the
            /// sorted dictionary is case-sensitive, so "usa" or " USA" finds nothing while "USA"
            /// returns the United States entry. Two-letter codes are not keys either: "US" finds
            /// nothing.
            /// </summary>
            public static Country FindByISO43DigitCode(string iso3DigitCode)
            {
                // Passing null as the fallback means an unmatched code yields null instead of
                // throwing a KeyNotFoundException, so each caller must check the result before
                // using it.
                return _Countries.GetValueOrDefault(iso3DigitCode, null);
            }

            /// <summary>
            /// Keys are three-letter codes. The collection initializer calls Add for each pair, so
            /// a repeated key would throw ArgumentException while this static field is initialized,
            /// and callers would see a TypeInitializationException. Several entries share a dialing
            /// code, such as "+61" for Australia, Christmas Island, Cocos (Keeling) Islands and
            /// Heard Island, and many share a currency code, so neither works as a unique key. The
            /// listing order has no effect on lookup or enumeration because the sorted dictionary
            /// orders entries by key.
            /// </summary>
            private static readonly SortedDictionary<string, Country> _Countries = new SortedDictionary<string, Country>
            {
                {"AFG", new Country("AFG", "AF", "Afghanistan", "أفغانستان", "Afghani", "أفغاني", true, "AFN", "+93")},
                {"ALB", new Country("ALB", "AL", "Albania", "ألبانيا", "Albanian", "ألباني", true, "ALL", "+355")},
                {"ATA", new Country("ATA", "AQ", "Antarctica", "القطب الجنوبي", "Antarctic", "القطب الجنوبي", false, "AQD", "+672")},
                {"DZA", new Country("DZA", "DZ", "Algeria", "الجزائر", "Algerian", "جزائري", true, "DZD", "+213")},
                {"ASM", new Country("ASM", "AS", "American Samoa", "ساموا الأمريكية", "American Samoan", "ساموا الأمريكية", false, "USD", "+1 684 ")},
                {"AND", new Country("AND", "AD", "Andorra", "أندورا", "Andorran", "أندوري", true, "EUR", "+376")},
                {"AGO", new Country("AGO", "AO", "Angola", "أنغولا", "Angolan", "أنغولي", true, "AOA", "+244")},
                {"ATG", new Country("ATG", "AG", "Antigua and Barbuda", "أنتيغوا وبربودا", "Antiguan, Barbudan", "أنتيغوا وبربودي", true, "XCD", "+1 268 ")},
                {"AZE", new Country("AZE", "AZ", "Azerbaijan", "أذربيجان", "Azerbaijani", "أذربيجاني", true, "AZN", "+994")},
                {"ARG", new Country("ARG", "AR", "Argentina", "الأرجنتين", "Argentinian", "أرجنتيني", true, "ARS", "+54")},
                {"AUS", new Country("AUS", "AU", "Australia", "أستراليا", "Australian", "أسترالي", true, "AUD", "+61")},
                {"AUT", new Country("AUT", "AT", "Austria", "النمسا", "Austrian", "نمساوي", true, "EUR", "+43")},
                {"BHS", new Country("BHS", "BS", "Bahamas", "جزر البهاما", "Bahamian", "جزر البهاماوي", true, "BSD", "+1 242 ")},
                {"BHR", new Country("BHR", "BH", "Bahrain", "البحرين", "Bahraini", "بحريني", true, "BHD", "+973")},
                {"BGD", new Country("BGD", "BD", "Bangladesh", "بنغلاديش", "Bangladeshi", "بنغلاديشي", true, "BDT", "+880")},
                {"ARM", new Country("ARM", "AM", "Armenia", "أرمينيا", "Armenian", "أرميني", true, "AMD", "+374")},
                {"BRB", new Country("BRB", "BB", "Barbados", "بربادوس", "Barbadian", "بربادوسي", true, "BBD", "+1 246 ")},
                {"BEL", new Country("BEL", "BE", "Belgium", "بلجيكا", "Belgian", "بلجيكي", true, "EUR", "+32")},
                {"BMU", new Country("BMU", "BM", "Bermuda", "برمودا", "Bermudan", "برمودي", false, "BMD", "+1 441 ")},
                {"BTN", new Country("BTN", "BT", "Bhutan", "بوتان", "Bhutanese", "بوتاني", true, "BTN", "+975")},
                {"BOL", new Country("BOL", "BO", "Bolivia", "بوليفيا", "Bolivian", "بوليفي", true, "BOB", "+591")},
                {"BIH", new Country("BIH", "BA", "Bosnia and Herzegovina", "البوسنة والهرسك", "Bosnian, Herzegovinian", "بوسني", true, "BAM", "+387")},
                {"BWA", new Country("BWA", "BW", "Botswana", "بوتسوانا", "Batswana", "بوتسواني", true, "BWP", "+267")},
                {"BVT", new Country("BVT", "BV", "Bouvet Island", "جزيرة بوفيه", "Bouvet Islander", "جزيرة بوفيه", false, "NOK", "+47")},
                {"BRA", new Country("BRA", "BR", "Brazil", "البرازيل", "Brazilian", "برازيلي", true, "BRL", "+55")},
                {"BLZ", new Country("BLZ", "BZ", "Belize", "بليز", "Belizean", "بليزي", true, "BZD", "+501")},
                {"IOT", new Country("IOT", "IO", "British Indian Ocean Territory", "إقليم المحيط الهندي البريطاني", "British Indian Oceanic", "إقليم المحيط الهندي البريطاني", false, "USD", "+246")},
                {"SLB", new Country("SLB", "SB", "Solomon Islands", "جزر سليمان", "Solomon Islandser", "جزر سليماني", true, "SBD", "+677")},
                {"VGB", new Country("VGB", "VG", "Virgin Islands, British", "جزر فيرجن البريطانية", "Virgin Islands, British", "جزر فيرجن البريطانية", false, "USD", "+1 284 ")},
                {"BRN", new Country("BRN", "BN", "Brunei", "بروناي", "Bruneian", "بروناي", true, "BND", "+673")},
                {"BGR", new Country("BGR", "BG", "Bulgaria", "بلغاريا", "Bulgarian", "بلغاري", true, "BGL", "+359")},
                {"MMR", new Country("MMR", "MM", "Myanmar", "ميانمار", "Myanmari", "ميانماري", true, "MMK", "+95")},
                {"BDI", new Country("BDI", "BI", "Burundi", "بوروندي", "Burundian", "بوروندي", true, "BIF", "+257")},
                {"BLR", new Country("BLR", "BY", "Belarus", "بيلاروس", "Belarusian", "بيلاروسي", true, "BYR", "+375")},
                {"KHM", new Country("KHM", "KH", "Cambodia", "كمبوديا", "Cambodian", "كمبودي", true, "KHR", "+855")},
                {"CMR", new Country("CMR", "CM", "Cameroon", "الكاميرون", "Cameroonian", "الكاميروني", true, "XAF", "+237")},
                {"CAN", new Country("CAN", "CA", "Canada", "كندا", "Canadian", "كندي", true, "CAD", "+1")},
                {"CPV", new Country("CPV", "CV", "Cape Verde", "الرأس الأخضر", "Cape Verdean", "الرأس الأخضر", true, "CVE", "+238")},
                {"CYM", new Country("CYM", "KY", "Cayman Islands", "جزر كايمان", "Cayman Islander", "جزر كايمان", false, "KYD", "+1 345 ")},
                {"CAF", new Country("CAF", "CF", "Central African Republic", "جمهورية أفريقيا الوسطى", "Central African Republican", "جمهورية أفريقيا الوسطى", true, "XAF", "+236")},
                {"LKA", new Country("LKA", "LK", "Sri Lanka", "سريلانكا", "Sri Lankan", "سريلانكي", true, "LKR", "+94")},
                {"TCD", new Country("TCD", "TD", "Chad", "تشاد", "Chadian", "تشادي", true, "XAF", "+235")},
                {"CHL", new Country("CHL", "CL", "Chile", "شيلي", "Chilean", "شيلي", true, "CLP", "+56")},
                {"CHN", new Country("CHN", "CN", "China", "الصين", "Chinese", "صيني", true, "CNY", "+86")},
                {"TWN", new Country("TWN", "TW", "Taiwan, Republic of China", "تايوان", "Taiwanese", "تايواني", false, "TWD", "+886")},
                {"CXR", new Country("CXR", "CX", "Christmas Island", "جزيرة الكريسماس", "Christmas Islander", "جزيرة الكريسماس", false, "AUD", "+61")},
                {"CCK", new Country("CCK", "CC", "Cocos (Keeling) Islands", "جزر كوكوس (كيلينغ)", "Cocos (Keeling) Islander", "جزر كوكوس (كيلينغ)", false, "AUD", "+61")},
                {"COL", new Country("COL", "CO", "Colombia", "كولومبيا", "Colombian", "كولومبي", true, "COP", "+57")},
                {"COM", new Country("COM", "KM", "Comoros", "جزر القمر", "Comorian", "جزر القمر", true, "KMF", "+269")},
                {"MYT", new Country("MYT", "YT", "Mayotte", "مايوت", "Mahoran", "مايوتي", false, "EUR", "+262")},
                {"COG", new Country("COG", "CG", "Congo", "الكونغو", "Congolese", "كونغوي", true, "XAF", "+242")},
                {"COD", new Country("COD", "CD", "Congo, The Democratic Republic of the", "كونغو الديمقراطية", "Congolese, The Democratic Republic of the", "كونغو الديمقراطية", true, "CDF", "+243")},
                {"COK", new Country("COK", "CK", "Cook Islands", "جزر كوك", "Cook Islander", "جزر كوك", false, "NZD", "+682")},
                {"CRI", new Country("CRI", "CR", "Costa Rica", "كوستاريكا", "Costa Rican", "كوستاريكي", true, "CRC", "+506")},
                {"HRV", new Country("HRV", "HR", "Croatia", "كرواتيا", "Croatian", "كرواتي", true, "HRK", "+385")},
                {"CUB", new Country("CUB", "CU", "Cuba", "كوبا", "Cuban", "كوبي", true, "CUP", "+53")},
                {"CYP", new Country("CYP", "CY", "Cyprus", "قبرص", "Cypriot", "قبرصي", true, "EUR", "+357")},
                {"CZE", new Country("CZE", "CZ", "Czech Republic", "الجمهورية التشيكية", "Czech", "تشيكي", true, "CZK", "+420")},
                {"BEN", new Country("BEN", "BJ", "Benin", "بنبن", "Beninese", "بنبني", true, "XOF", "+229")},
                {"DNK", new Country("DNK", "DK", "Denmark", "الدانمرك", "Danish", "دانمركي", true, "DKK", "+45")},
                {"DMA", new Country("DMA", "DM", "Dominica", "دومينيكا", "Dominican", "دومينيكاني", true, "XCD", "+1 767 ")},
                {"DOM", new Country("DOM", "DO", "Dominican Republic", "الجمهورية الدومينيكية", "Dominican Republican", "الجمهورية الدومينيكية", true, "DOP", "+1 809 ")},
                {"ECU", new Country("ECU", "EC", "Ecuador", "إكوادور", "Ecuadorian", "إكوادوري", true, "USD", "+593")},
                {"SLV", new Country("SLV", "SV", "El Salvador", "السلفادور", "Salvadorian", "سلفادوري", true, "SVC", "+503")},
                {"GNQ", new Country("GNQ", "GQ", "Equatorial Guinea", "غينيا الاستوائية", "Equatorial Guinean", "غينيا الاستوائية", true, "XAF", "+240")},
                {"ETH", new Country("ETH", "ET", "Ethiopia", "إثيوبيا", "Ethiopian", "إثيوبي", true, "ETB", "+251")},
                {"ERI", new Country("ERI", "ER", "Eritrea", "إريتريا", "Eritrean", "إريتري", true, "ERN", "+291")},
                {"EST", new Country("EST", "EE", "Estonia", "إستونيا", "Estonian", "إستوني", true, "EEK", "+372")},
                {"FRO", new Country("FRO", "FO", "Faroe Islands", "جزر فارو", "Faroe Islander", "جزر فارو", false, "DKK", "+298")},
                {"FLK", new Country("FLK", "FK", "Falkland Islands", "جزر فوكلاند", "Falkland Islander", "جزر فوكلاند", false, "FKP", "+500")},
                {"SGS", new Country("SGS", "GS", "South Georgia and the South Sandwich Islands", "جورجيا الجنوبية وجزر ساندويتش الجنوبية", "South Georgia and the South Sandwich Islands", "جورجيا الجنوبية وجزر ساندويتش الجنوبية", false, "GBP", "+500")},
                {"FJI", new Country("FJI", "FJ", "Fiji Islands", "جزر فيجي", "Fiji Islander", "جزر فيجي", true, "FJD", "+679")},
                {"FIN", new Country("FIN", "FI", "Finland", "فنلندا", "Finnish", "فنلندي", true, "EUR", "+358")},
                {"ALA", new Country("ALA", "AX", "Åland Islands", "جزر الآلاند", "Ålandic", "آلاندي", false, "EUR", "+358 18")},
                {"FRA", new Country("FRA", "FR", "France", "فرنسا", "French", "فرنسي", true, "EUR", "+33")},
                {"GUF", new Country("GUF", "GF", "French Guiana", "غيانا الفرنسية", "French Guianese", "غيانا الفرنسية", false, "EUR", "+594")},
                {"PYF", new Country("PYF", "PF", "French Polynesia", "بولينيزيا الفرنسية", "French Polynesian", "بولينيزيا الفرنسية", false, "XPF", "+689")},
                {"ATF", new Country("ATF", "TF", "French Southern territories", "الأراضي الجنوبية الفرنسية", "French Southerner", "الأراضي الجنوبية الفرنسية", false, "EUR", "+262")},
                {"DJI", new Country("DJI", "DJ", "Djibouti", "جيبوتي", "Djiboutian", "جيبوتي", true, "DJF", "+253")},
                {"GAB", new Country("GAB", "GA", "Gabon", "غابون", "Gabonese", "غابوني", true, "XAF", "+241")},
                {"GEO", new Country("GEO", "GE", "Georgia", "جورجيا", "Georgian", "جورجي", true, "GEL", "+995")},
                {"GMB", new Country("GMB", "GM", "Gambia", "غامبيا", "Gambian", "غامبي", true, "GMD", "+220")},
                {"PSE", new Country("PSE", "PS", "Palestinian Territory, Occupied", "فلسطين", "Palestinian", "فلسطيني", false, "JOD", "+970")},
                {"DEU", new Country("DEU", "DE", "Germany", "ألمانيا", "German", "ألماني", true, "EUR", "+49")},
                {"GHA", new Country("GHA", "GH", "Ghana", "غانا", "Ghanaian", "غاني", true, "GHC", "+233")},
                {"GIB", new Country("GIB", "GI", "Gibraltar", "جبل طارق", "Gibraltarian", "جبل طارق", false, "GIP", "+350")},
                {"KIR", new Country("KIR", "KI", "Kiribati", "كيريباس", "Kiribati", "كيريباسي", true, "AUD", "+686")},
                {"GRC", new Country("GRC", "GR", "Greece", "اليونان", "Greek", "يوناني", true, "EUR", "+30")},
                {"GRL", new Country("GRL", "GL", "Greenland", "جرينلاند", "Greenlander", "جرينلاندي", false, "DKK", "+299")},
                {"GRD", new Country("GRD", "GD", "Grenada", "غرينادا", "Grenadian", "غرينادي", true, "XCD", "+1 473 ")},
                {"GLP", new Country("GLP", "GP", "Guadeloupe", "جوادلوب", "Guadeloupian", "جوادلوبي", false, "EUR", "+590")},
                {"GUM", new Country("GUM", "GU", "Guam", "غوام", "Guamanian", "غوامي", false, "USD", "+1 671 ")},
                {"GTM", new Country("GTM", "GT", "Guatemala", "غواتيمالا", "Guatemalan", "غواتيمالي", true, "GTQ", "+502")},
                {"GIN", new Country("GIN", "GN", "Guinea", "غينيا", "Guinean", "غيني", true, "GNF", "+224")},
                {"GUY", new Country("GUY", "GY", "Guyana", "غيانا", "Guyanese", "غياني", true, "GYD", "+592")},
                {"HTI", new Country("HTI", "HT", "Haiti", "هايتي", "Haitian", "هايتي", true, "HTG", "+509")},
                {"HMD", new Country("HMD", "HM", "Heard Island and McDonald Islands", "جزيرة هيرد وجزر مكدونالد", "Heard Island and McDonald Islander", "جزيرة هيرد وجزر مكدونالد", false, "AUD", "+61")},
                {"VAT", new Country("VAT", "VA", "Holy See (Vatican City State)", "الكرسي الرسولي (دولة الفاتيكان)", "Holy See (Vatican City State)", "الكرسي الرسولي (دولة الفاتيكان)", true, "EUR", "+39")},
                {"HND", new Country("HND", "HN", "Honduras", "هندوراس", "Honduran", "هندوراسي", true, "HNL", "+504")},
                {"HKG", new Country("HKG", "HK", "Hong Kong", "هونغ كونغ", "Hongkonger", "هونغ كونغي", false, "HKD", "+852")},
                {"HUN", new Country("HUN", "HU", "Hungary", "هنغاريا", "Hungarian", "هنغاري", true, "HUF", "+36")},
                {"ISL", new Country("ISL", "IS", "Iceland", "أيسلندا", "Icelandic", "أيسلندي", true, "ISK", "+354")},
                {"IND", new Country("IND", "IN", "India", "الهند", "Indian", "هندي", true, "INR", "+91")},
                {"IDN", new Country("IDN", "ID", "Indonesia", "إندونيسيا", "Indonesian", "إندونيسي", true, "IDR", "+62")},
                {"IRN", new Country("IRN", "IR", "Iran", "إيران", "Iranian", "إيراني", true, "IRR", "+98")},
                {"IRQ", new Country("IRQ", "IQ", "Iraq", "العراق", "Iraqi", "عراقي", true, "IQD", "+964")},
                {"IRL", new Country("IRL", "IE", "Ireland", "أيرلندا", "Irish", "أيرلندي", true, "EUR", "+353")},
                {"ISR", new Country("ISR", "IL", "Israel", "إسرائيل", "Israeli", "إسرائيلي", true, "ILS", "+972")},
                {"ITA", new Country("ITA", "IT", "Italy", "إيطاليا", "Italian", "إيطالي", true, "EUR", "+39")},
                {"CIV", new Country("CIV", "CI", "Côte d’Ivoire", "كوت ديفوار (ساحل العاج)", "Ivorian", "كوت ديفوار (ساحل العاج)", true, "XOF", "+225")},
                {"JAM", new Country("JAM", "JM", "Jamaica", "جامايكا", "Jamaican", "جامايكي", true, "JMD", "+1 876 ")},
                {"JPN", new Country("JPN", "JP", "Japan", "اليابان", "Japanese", "ياباني", true, "JPY", "+81")},
                {"KAZ", new Country("KAZ", "KZ", "Kazakhstan", "كازاخستان", "Kazakhstani", "كازاخستاني", true, "KZT", "+7")},
                {"JOR", new Country("JOR", "JO", "Jordan", "الأردن", "Jordanian", "أردني", true, "JOD", "+962")},
                {"KEN", new Country("KEN", "KE", "Kenya", "كينيا", "Kenyan", "كيني", true, "KES", "+254")},
                {"PRK", new Country("PRK", "KP", "Korea, Democratic People's Republic of", "كوريا الشمالية", "North Korean", "كوري شمالي", true, "KPW", "+850")},
                {"KOR", new Country("KOR", "KR", "South Korea", "كوريا الجنوبية", "South Korean", "كوري جنوبي", true, "KRW", "+82")},
                {"KWT", new Country("KWT", "KW", "Kuwait", "الكويت", "Kuwaiti", "كويتي", true, "KWD", "+965")},
                {"KGZ", new Country("KGZ", "KG", "Kyrgyzstan", "قيرغيزستان", "Kyrgyzstani", "قيرغيزستاني", true, "KGS", "+996")},
                {"LAO", new Country("LAO", "LA", "Lao PDR", "لاوس", "Laos", "لاوسي", true, "LAK", "+856")},
                {"LBN", new Country("LBN", "LB", "Lebanon", "لبنان", "Lebanese", "لبناني", true, "LBP", "+961")},
                {"LSO", new Country("LSO", "LS", "Lesotho", "ليسوتو", "Lesotho", "ليسوتوي", true, "LSL", "+266")},
                {"LVA", new Country("LVA", "LV", "Latvia", "لاتفيا", "Latvian", "لاتفي", true, "LVL", "+371")},
                {"LBR", new Country("LBR", "LR", "Liberia", "ليبريا", "Liberian", "ليبري", true, "LRD", "+231")},
                {"LBY", new Country("LBY", "LY", "Libyan Arab Jamahiriya", "الجماهيرية العربية الليبية", "Libyan", "ليبي", true, "LYD", "+218")},
                {"LIE", new Country("LIE", "LI", "Liechtenstein", "ليختنشتاين", "Liechtensteiner", "ليختنشتايني", true, "CHF", "+423")},
                {"LTU", new Country("LTU", "LT", "Lithuania", "ليتوانيا", "Lithuanian", "ليتواني", true, "LTL", "+370")},
                {"LUX", new Country("LUX", "LU", "Luxembourg", "لكسمبرغ", "Luxembourger", "لكسمبرغي", true, "EUR", "+352")},
                {"MAC", new Country("MAC", "MO", "Macau", "ماكاو", "Macanese", "ماكاوي", false, "MOP", "+853")},
                {"MDG", new Country("MDG", "MG", "Madagascar", "مدغشقر", "Malagasy", "مدغشقري", true, "MGF", "+261")},
                {"MWI", new Country("MWI", "MW", "Malawi", "ملاوي", "Malawian", "ملاوي", true, "MWK", "+265")},
                {"MYS", new Country("MYS", "MY", "Malaysia", "ماليزيا", "Malaysian", "ماليزي", true, "MYR", "+60")},
                {"MDV", new Country("MDV", "MV", "Maldives", "جزر المالديف", "Maldivian", "جزر المالديف", true, "MVR", "+960")},
                {"MLI", new Country("MLI", "ML", "Mali", "مالي", "Malian", "مالي", true, "XOF", "+223")},
                {"MLT", new Country("MLT", "MT", "Malta", "مالطة", "Maltese", "مالطي", true, "MTL", "+356")},
                {"MTQ", new Country("MTQ", "MQ", "Martinique", "جزر المارتينيك", "Martiniquais", "جزر المارتينيك", false, "EUR", "+596")},
                {"MRT", new Country("MRT", "MR", "Mauritania", "موريتانيا", "Mauritanian", "موريتاني", true, "MRO", "+222")},
                {"MUS", new Country("MUS", "MU", "Mauritius", "موريشيوس", "Mauritian", "موريشيوسي", true, "MUR", "+230")},
                {"MEX", new Country("MEX", "MX", "Mexico", "المكسيك", "Mexican", "مكسيكي", true, "MXN", "+52")},
                {"MCO", new Country("MCO", "MC", "Monaco", "موناكو", "Monegasque", "موناكو", true, "EUR", "+377")},
                {"MNG", new Country("MNG", "MN", "Mongolia", "منغوليا", "Mongolian", "منغولي", true, "MNT", "+976")},
                {"MDA", new Country("MDA", "MD", "Moldova", "مولدوفا", "Moldovan", "مولدوفي", true, "MDL", "+373")},
                {"MNE", new Country("MNE", "ME", "Montenegro", "الجبل الأسود", "Montenegrin", "الجبل الأسود", true, "EUR", "+382")},
                {"MSR", new Country("MSR", "MS", "Montserrat", "مونتسيرات", "Montserratian", "مونتسيراتي", false, "XCD", "+1 664 ")},
                {"MAR", new Country("MAR", "MA", "Morocco", "المغرب", "Moroccan", "مغربي", true, "MAD", "+212")},
                {"MOZ", new Country("MOZ", "MZ", "Mozambique", "موزامبيق", "Mozambican", "موزامبيقي", true, "MZM", "+258")},
                {"OMN", new Country("OMN", "OM", "Oman", "سلطنة عمان", "Omani", "عماني", true, "OMR", "+968")},
                {"NAM", new Country("NAM", "NA", "Namibia", "ناميبيا", "Namibian", "ناميبي", true, "ZAR", "+264")},
                {"NRU", new Country("NRU", "NR", "Nauru", "ناورو", "Nauruan", "ناوروي", true, "AUD", "+674")},
                {"NPL", new Country("NPL", "NP", "Nepal", "نيبال", "Nepali", "نيبالي", true, "NPR", "+977")},
                {"NLD", new Country("NLD", "NL", "Netherlands", "هولندا", "Dutch", "هولندي", true, "EUR", "+31")},
                {"ANT", new Country("ANT", "AN", "Netherlands Antilles", "جزر الأنتيل الهولندية", "Dutch Antillean", "جزر الأنتيل الهولندية", false, "ANG", "+599")},
                {"ABW", new Country("ABW", "AW", "Aruba", "أروبا", "Aruban", "أروباوي", false, "AWG", "+297")},
                {"BES", new Country("BES", "BQ", "Bonaire, Saint Eustatius and Saba", "بونير، سانت أوستاتيوس و سابا", "Dutch", "هولندي", false, "USD", "+599")},
                {"NCL", new Country("NCL", "NC", "New Caledonia", "كاليدونيا الجديدة", "New Caledonian", "كاليدونيا الجديدة", false, "XPF", "+687")},
                {"VUT", new Country("VUT", "VU", "Vanuatu", "فانواتو", "Vanuatuan", "فانواتوي", true, "VUV", "+678")},
                {"NZL", new Country("NZL", "NZ", "New Zealand", "نيوزيلندا", "New Zealander", "نيوزيلندي", true, "NZD", "+64")},
                {"NIC", new Country("NIC", "NI", "Nicaragua", "نيكاراغوا", "Nicaraguan", "نيكاراغوي", true, "NIO", "+505")},
                {"NER", new Country("NER", "NE", "Niger", "النيجر", "Nigerien", "النيجر", true, "XOF", "+227")},
                {"NGA", new Country("NGA", "NG", "Nigeria", "نيجيريا", "Nigerian", "نيجيري", true, "NGN", "+234")},
                {"NIU", new Country("NIU", "NU", "Niue", "نيوي", "Niuean", "نيوي", false, "NZD", "+683")},
                {"NFK", new Country("NFK", "NF", "Norfolk Island", "جزيرة نورفولك", "Norfolk Islander", "جزيرة نورفولك", false, "AUD", "+672")},
                {"NOR", new Country("NOR", "NO", "Norway", "النرويج", "Norwegian", "نرويجي", true, "NOK", "+47")},
                {"MNP", new Country("MNP", "MP", "Northern Mariana Islands", "جزر ماريانا الشمالية", "Northern Mariana Islander", "جزر ماريانا الشمالية", false, "USD", "+1 670 ")},
                {"UMI", new Country("UMI", "UM", "United States Minor Outlying Islands", "الجزر الصغيرة البعيدة عن الولايات المتحدة", "United States Minor Outlying Islander", "الجزر الصغيرة البعيدة عن الولايات المتحدة", false, "USD", "+699")},
                {"FSM", new Country("FSM", "FM", "Micronesia, Federated States of", "ميكرونيزيا", "Micronesia, Federated States of", "ميكرونيزي", true, "USD", "+691")},
                {"MHL", new Country("MHL", "MH", "Marshall Islands", "جزر مارشال", "Marshall Islander", "جزر مارشال", true, "USD", "+692")},
                {"PLW", new Country("PLW", "PW", "Palau", "بالاو", "Palauan", "بالاوي", true, "USD", "+680")},
                {"PAK", new Country("PAK", "PK", "Pakistan", "باكستان", "Pakistani", "باكستاني", true, "PKR", "+92")},
                {"PAN", new Country("PAN", "PA", "Panama", "بنما", "Panamanian", "بنمي", true, "PAB", "+507")},
                {"PNG", new Country("PNG", "PG", "Papua New Guinea", "بابوا غينيا الجديدة", "Papua New Guinean", "بابوا غينيا الجديدة", true, "PGK", "+675")},
                {"PRY", new Country("PRY", "PY", "Paraguay", "باراغواي", "Paraguayan", "باراغواي", true, "PYG", "+595")},
                {"PER", new Country("PER", "PE", "Peru", "بيرو", "Peruvian", "بيروفي", true, "PEN", "+51")},
                {"PHL", new Country("PHL", "PH", "Philippines", "الفلبين", "Pilipino", "فلبيني", true, "PHP", "+63")},
                {"PCN", new Country("PCN", "PN", "Pitcairn", "بيتكيرن", "Pitcairn", "بيتكيرني", false, "NZD", "+64")},
                {"POL", new Country("POL", "PL", "Poland", "بولندا", "Polish", "بولندي", true, "PLN", "+48")},
                {"PRT", new Country("PRT", "PT", "Portugal", "البرتغال", "Portugese", "برتغالي", true, "EUR", "+351")},
                {"GNB", new Country("GNB", "GW", "Guinea-Bissau", "غينيا-بيساو", "Bissau-Ginean", "غينيا-بيساوي", true, "GWP", "+245")},
                {"TMP", new Country("TMP", "TL", "East Timor", "تيمور الشرقية", "Timorese", "تيمور الشرقية", true, "USD", "+670")},
                {"PRI", new Country("PRI", "PR", "Puerto Rico", "بورتو ريكو", "Puerto Rican", "بورتو ريكوي", false, "USD", "+1")},
                {"QAT", new Country("QAT", "QA", "Qatar", "قطر", "Qatari", "قطري", true, "QAR", "+974")},
                {"REU", new Country("REU", "RE", "Réunion", "ريونيون", "Réunion", "ريونيوني", false, "EUR", "+262")},
                {"ROU", new Country("ROU", "RO", "Romania", "رومانيا", "Romanian", "روماني", true, "ROL", "+40")},
                {"RUS", new Country("RUS", "RU", "Russian Federation", "الاتحاد الروسي", "Russian", "روسي", true, "RUR", "+7")},
                {"RWA", new Country("RWA", "RW", "Rwanda", "رواندا", "Rwandan", "رواندي", true, "RWF", "+250")},
                {"SHN", new Country("SHN", "SH", "Saint Helena", "سانت هيلانة", "Saint Helenian", "سانت هيلانة", false, "SHP", "+290")},
                {"KNA", new Country("KNA", "KN", "Saint Kitts and Nevis", "سانت كيتس ونيفيس", "Saint Kitts and Nevis", "سانت كيتس ونيفيس", true, "XCD", "+1 869 ")},
                {"AIA", new Country("AIA", "AI", "Anguilla", "أنغيلا", "Anguillan", "أنغيلي", false, "XCD", "+1 264 ")},
                {"LCA", new Country("LCA", "LC", "Saint Lucia", "سانت لوسيا", "Saint Lucian", "سانت لوسيا", true, "XCD", "+1 758 ")},
                {"SPM", new Country("SPM", "PM", "Saint Pierre and Miquelon", "سانت بيير وميكلون", "Saint Pierre and Miquelon", "سانت بيير وميكلون", false, "EUR", "+508")},
                {"VCT", new Country("VCT", "VC", "Saint Vincent and the Grenadines", "سانت فنسنت وجزر غرينادين", "Saint Vincent and the Grenadines", "سانت فنسنت وجزر غرينادين", true, "XCD", "+1 784 ")},
                {"SMR", new Country("SMR", "SM", "San Marino", "سان مارينو", "Sammarinese", "سان مارينو", true, "EUR", "+378")},
                {"STP", new Country("STP", "ST", "Sao Tome and Principe", "سان تومي وبرينسيبي", "Sao Tome and Principe", "سان تومي وبرينسيبي", true, "STD", "+239")},
                {"SAU", new Country("SAU", "SA", "Saudi Arabia", "المملكة العربية السعودية", "Saudi Arabian", "سعودي", true, "SAR", "+966")},
                {"SEN", new Country("SEN", "SN", "Senegal", "السنغال", "Senegalese", "سنغالي", true, "XOF", "+221")},
                {"SRB", new Country("SRB", "RS", "Serbia", "صربيا", "Serb", "صربي", true, "RSD", "+381")},
                {"SYC", new Country("SYC", "SC", "Seychelles", "سيشيل", "Seychellois", "سيشيلي", true, "SCR", "+248")},
                {"SLE", new Country("SLE", "SL", "Sierra Leone", "سيراليون", "Sierra Leonean", "سيراليوني", true, "SLL", "+232")},
                {"SGP", new Country("SGP", "SG", "Singapore", "سنغافورة", "Singaporean", "سنغافوري", true, "SGD", "+65")},
                {"SVK", new Country("SVK", "SK", "Slovakia", "سلوفاكيا", "Slovakian", "سلوفاكي", true, "SKK", "+421")},
                {"VNM", new Country("VNM", "VN", "Viet Nam", "فييتنام", "Vietnamese", "فييتنامي", true, "VND", "+84")},
                {"SVN", new Country("SVN", "SI", "Slovenia", "سلوفينيا", "Slovenian", "سلوفيني", true, "EUR", "+386")},
                {"SOM", new Country("SOM", "SO", "Somalia", "الصومال", "Somali", "صومالي", true, "SOS", "+252")},
                {"ZAF", new Country("ZAF", "ZA", "South Africa", "جنوب أفريقيا", "South African", "جنوب أفريقي", true, "ZAR", "+27")},
                {"ZWE", new Country("ZWE", "ZW", "Zimbabwe", "زيمبابوي", "Zimbabwean", "زيمبابوي", true, "ZWD", "+263")},
                {"ESP", new Country("ESP", "ES", "Spain", "إسبانيا", "Spanish", "إسباني", true, "EUR", "+34")},
                {"SSD", new Country("SSD", "SS", "South Sudan", "جنوب السودان", "South Sudanese", "سوداني جنوبي", true, "SSP", "+211")},
                {"SDN", new Country("SDN", "SD", "Sudan", "السودان", "Sudanese", "سوداني", true, "SDG", "+249")},
                {"ESH", new Country("ESH", "EH", "Western Sahara", "الصحراء الغربية", "Western Sahara", "الصحراء الغربية", false, "MAD", "+212")},
                {"SUR", new Country("SUR", "SR", "Suriname", "سورينام", "Surinamese", "سورينامي", true, "SRG", "+597")},
                {"SJM", new Country("SJM", "SJ", "Svalbard and Jan Mayen Islands", "سفالبارد وجان مايان", "Svalbard and Jan Mayen Islander", "سفالبارد وجان مايان", false, "NOK", "+47")},
                {"SWZ", new Country("SWZ", "SZ", "Swaziland", "سوازيلند", "Swazi", "سوازيلندي", true, "SZL", "+268")},
                {"SWE", new Country("SWE", "SE", "Sweden", "السويد", "Swede", "سويدي", true, "SEK", "+46")},
                {"CHE", new Country("CHE", "CH", "Switzerland", "سويسرا", "Swiss", "سويسري", true, "CHF", "+41")},
                {"SYR", new Country("SYR", "SY", "Syrian Arab Republic", "سوريا", "Syrian", "سوري", true, "SYP", "+963")},
                {"TJK", new Country("TJK", "TJ", "Tajikistan", "طاجيكستان", "Tajikistani", "طاجيكستاني", true, "TJS", "+992")},
                {"THA", new Country("THA", "TH", "Thailand", "تايلاند", "Thai", "تايلاندي", true, "THB", "+66")},
                {"TGO", new Country("TGO", "TG", "Togo", "توغو", "Togolese", "توغولي", true, "XOF", "+228")},
                {"TKL", new Country("TKL", "TK", "Tokelau", "توكيلاو", "Tokelauan", "توكيلاوي", false, "NZD", "+690")},
                {"TON", new Country("TON", "TO", "Tonga", "تونغا", "Tongan", "تونغاوي", true, "TOP", "+676")},
                {"TTO", new Country("TTO", "TT", "Trinidad and Tobago", "ترينيداد وتوباغو", "Trinidadian, Tobagonian", "ترينيداد وتوباغو", true, "TTD", "+1 868 ")},
                {"ARE", new Country("ARE", "AE", "United Arab Emirates", "الإمارات العربية المتحدة", "United Arab Emirati", "إماراتي", true, "AED", "+971")},
                {"TUN", new Country("TUN", "TN", "Tunisia", "تونس", "Tunisian", "تونسي", true, "TND", "+216")},
                {"TUR", new Country("TUR", "TR", "Turkey", "تركيا", "Turkish", "تركي", true, "TRY", "+90")},
                {"TKM", new Country("TKM", "TM", "Turkmenistan", "تركمانستان", "Turkmen", "تركمانستاني", true, "TMM", "+993")},
                {"TCA", new Country("TCA", "TC", "Turks and Caicos Islands", "جزر تركس وكايكوس", "Turks and Caicos Islander", "جزر تركس وكايكوس", false, "USD", "+1 649 ")},
                {"TUV", new Country("TUV", "TV", "Tuvalu", "توفالو", "Tuvaluan", "توفالوي", true, "AUD", "+688")},
                {"UGA", new Country("UGA", "UG", "Uganda", "أوغندا", "Ugandan", "أوغندي", true, "UGX", "+256")},
                {"UKR", new Country("UKR", "UA", "Ukraine", "أوكرانيا", "Ukrainian", "أوكراني", true, "UAH", "+380")},
                {"MKD", new Country("MKD", "MK", "Macedonia", "مقدونيا", "Macedonian", "مقدوني", true, "MKD", "+389")},
                {"EGY", new Country("EGY", "EG", "Egypt", "مصر", "Egyptian", "مصري", true, "EGP", "+20")},
                {"GBR", new Country("GBR", "GB", "United Kingdom", "المملكة المتحدة", "British", "بريطاني", true, "GBP", "+44")},
                {"TZA", new Country("TZA", "TZ", "Tanzania", "تنزانيا", "Tanzania", "تنزاني", true, "TZS", "+255")},
                {"USA", new Country("USA", "US", "United States of America", "الولايات المتحدة", "United States of American", "أمريكي", true, "USD", "+1")},
                {"VIR", new Country("VIR", "VI", "Virgin Islands, US", "جزر العذراء، الولايات المتحدة", "Virgin Islands, US", "جزر العذراء، الولايات المتحدة", false, "USD", "+1")},
                {"BFA", new Country("BFA", "BF", "Burkina Faso", "بوركينا فاسو", "Burkinabe", "بوركينا فاسوي", true, "XOF", "+226")},
                {"URY", new Country("URY", "UY", "Uruguay", "أوروغواي", "Uruguayan", "أوروغواتي", true, "UYU", "+598")},
                {"UZB", new Country("UZB", "UZ", "Uzbekistan", "أوزبكستان", "Uzbekistani", "أوزبكستاني", true, "UZS", "+998")},
                {"VEN", new Country("VEN", "VE", "Venezuela", "فنزويلا", "Venezuelan", "فنزويلاني", true, "VEB", "+58")},
                {"WLF", new Country("WLF", "WF", "Wallis and Futuna Islands", "واليس وفوتونا", "Wallis and Futuna Islandser", "واليس وفوتونا", false, "XPF", "+681")},
                {"WSM", new Country("WSM", "WS", "Samoa", "ساموا", "Samoan", "ساموا", true, "WST", "+685")},
                {"YEM", new Country("YEM", "YE", "Yemen", "اليمن", "Yemeni", "يمني", true, "YER", "+967")},
                {"ZMB", new Country("ZMB", "ZM", "Zambia", "زامبيا", "Zambian", "زامبي", true, "ZMK", "+260")}
            };
        }
    }
}
