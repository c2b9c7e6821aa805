/*
 * Models a currency as its ISO 4217 alphabetic and numeric codes, an English and Arabic name, a
 * symbol, a symbol placement and one number format, and provides a fixed table of such currencies
 * keyed by alphabetic code. Table rows use the private constructor, which packs each
 * English/Arabic pair into a language-keyed translation; other code builds instances through the
 * public constructor. For data contract serialization the three translated properties are not
 * members themselves: private shim properties turn them into two-language pair objects and back.
 * The nested BuiltIn class fills a sorted dictionary in its static initializer, and both of its
 * members read from it. A row whose key already exists makes the collection initializer's Add
 * throw, so BuiltIn's static initialization fails.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelmeRix.Linq;
using MelmeRix.Localization;

namespace MelmeRix.Data.BuiltIn
{
   /// <summary>Represents a currency.</summary>
   /// <remarks>
   ///    Symbols, and formatting for fractional units etc. will be culture-specific.
   /// </remarks>
   [DataContract(Name = "currency", Namespace = "http://data.melmerix.com")]
   public sealed class Currency
   {
      /// <summary>Initializes a new instance of the <see cref="Currency"/> class.</summary>
      /// <param name="iso4217Alpha">The ISO 4217 alpha currency code.</param>
      /// <param name="iso4217Num">The ISO 4217 number currency code.</param>
      /// <param name="name">The name translations.</param>
      /// <param name="symbol">The symbol.</param>
      /// <param name="symbolPlacement">How prominently the symbol appears.</param>
      /// <param name="numberFormat">Format for a number.</param>
      public Currency( string iso4217Alpha, int? iso4217Num, Translation<string> name, Translation<string> symbol, Translation<CurrencySymbolPlacement> symbolPlacement, string numberFormat )
      {
         // The code is stored exactly as passed, with no check of length, case or membership in
         // the built-in table, so an instance built here can carry a code that FindByISO4217Alpha
         // never returns. The setter is private and no other public member assigns it. The value
         // stays fixed for the life of the object, except when the data contract serializer writes
         // it during deserialization, where this constructor does not run.
         ISO4217Alpha = iso4217Alpha;
         // Null means the currency has no numeric code; the built-in table uses this for AQD and
         // LSL. Because the property has EmitDefaultValue set to false, a null here leaves the
         // iso4217Num element out of serialized output. When such output is read back, the missing
         // element leaves the property at its default of null, so the round trip keeps the value.
         ISO4217Num = iso4217Num;
         // The translation is stored as given, without the ReadOnlyTranslation wrapper the private
         // constructor adds, so whatever the caller passed is what Name returns. Name carries no
         // DataMember attribute, so it reaches serialized output only through NameShim, which
         // reads the translation assigned here each time it is serialized.
         Name = name;
         // Symbol follows the same path as Name: it is stored unwrapped here and serialized
         // through SymbolShim. In the built-in table many rows use the bare alphabetic code as the
         // symbol in both languages, as CHF does. A few, such as AED, pair that code in English
         // with a different Arabic symbol.
         Symbol = symbol;
         // Placement is kept per language because one currency can put its symbol on different
         // sides of the amount in different languages. In the built-in table AED, BHD, KWD, QAR
         // and SAR place it before the number in English and after it in Arabic, while OMR places
         // it before in both. It is serialized through SymbolPlacementShim, which uses the generic
         // pair type instead of the text pair.
         SymbolPlacement = symbolPlacement;
         // Unlike the three properties above, the format is a single string shared by every
         // language. Read as a .NET custom numeric format string, 0.00 shows 12.5 as 12.50, and
         // the 0.000 used by BHD, KWD and OMR shows it as 12.500. Nothing in this class applies
         // the format; it is only stored and serialized under numberFormat.
         NumberFormat = numberFormat;
      }

      /// <summary>Initializes a new instance of the <see cref="Currency"/> class.</summary>
      /// <param name="iso4217Alpha">The ISO 4217 alpha currency code.</param>
      /// <param name="iso4217Num">The ISO 4217 number currency code.</param>
      /// <param name="nameEn">The translated name in English.</param>
      /// <param name="nameAr">The translated name in Arabic.</param>
      /// <param name="symbolEn">The symbol in English.</param>
      /// <param name="symbolAr">The symbol in Arabic.</param>
      /// <param name="symbolPlacementEn">How prominently the symbol appears in English.</param>
      /// <param name="symbolPlacementAr">How prominently the symbol appears in Arabic.</param>
      /// <param name="numberFormat">Format for a number.</param>
      private Currency( string iso4217Alpha, int? iso4217Num, string nameEn, string nameAr, string symbolEn, string symbolAr, CurrencySymbolPlacement symbolPlacementEn, CurrencySymbolPlacement symbolPlacementAr, string numberFormat )
      {
         // This constructor is private, yet the nested BuiltIn class can call it because a nested
         // type may use the private members of its enclosing type; no code outside Currency can
         // reach it. It takes the English and Arabic values as separate arguments so each table
         // row stays one flat call. The alphabetic code is stored unchecked here too, and each row
         // passes the same string as its dictionary key.
         ISO4217Alpha = iso4217Alpha;
         // The parameter is nullable, so table rows can pass a null literal, as AQD and LSL do,
         // while every other row passes a plain int literal that converts implicitly to int?.
         ISO4217Num = iso4217Num;
         // The object initializer creates a fresh Translation and sets its English and Arabic
         // entries through the language indexer. That Translation is then wrapped in a
         // ReadOnlyTranslation, and Name holds the wrapper, not the inner Translation. Only these
         // two languages get entries from this constructor. Each call builds its own Translation
         // and wrapper, so no two currencies share one.
         Name = new ReadOnlyTranslation<string>( new Translation<string>( null ) { [Language.BuiltIn.English] = nameEn, [Language.BuiltIn.Arabic] = nameAr }, false );
         // Built the same way as Name, from the symbol pair. For AED the English entry is the code
         // itself, while the Arabic entry is a separate Arabic string. The symbol a caller gets
         // therefore depends on which language it asks for, even though both come from one row.
         Symbol = new ReadOnlyTranslation<string>( new Translation<string>( null ) { [Language.BuiltIn.English] = symbolEn, [Language.BuiltIn.Arabic] = symbolAr }, false );
         // Here Translation is instantiated with the enum type, so placement is looked up by
         // language the same way as text. For AED the English entry is BeforeNumber and the Arabic
         // entry is AfterNumber. Most rows pass BeforeNumber for both languages.
         SymbolPlacement = new ReadOnlyTranslation<CurrencySymbolPlacement>( new Translation<CurrencySymbolPlacement>( null ) { [Language.BuiltIn.English] = symbolPlacementEn, [Language.BuiltIn.Arabic] = symbolPlacementAr }, false );
         // The format is shared by both languages and is stored without a wrapper, just as in the
         // public constructor.
         NumberFormat = numberFormat;
      }

      /// <summary>Gets the ISO 4217 alpha code.</summary>
      /// <value>The ISO 4217 alpha code.</value>
      /// <seealso cref="ISO4217Num"/>
      [DataMember( Name = "iso4217Alpha", EmitDefaultValue = false )]
      public string ISO4217Alpha { get; private set; }

      /// <summary>Gets the ISO 4217 number code.</summary>
      /// <value>The ISO 4217 number code.</value>
      /// <seealso cref="ISO4217Alpha"/>
      [DataMember( Name = "iso4217Num", EmitDefaultValue = false )]
      public int? ISO4217Num { get; private set; }

      /// <summary>Gets the name translations.</summary>
      /// <value>The name translations.</value>
      public ITranslation<string> Name { get; private set; }

      /// <summary>Gets or sets the backing Name shim.</summary>
      /// <value>The Name shim.</value>
      /// <seealso cref="Name"/>
      [DataMember( Name = "name", EmitDefaultValue = false )]
      private ArabicEnglishTextPair NameShim
      {
         // When serializing, the serializer reads this getter, and its result is what appears
         // under the name element, because Name itself is not a data member. The getter builds a
         // new ArabicEnglishTextPair from the current Name on every call and keeps no state of its
         // own. So the serialized name always reflects whatever translation Name holds at that
         // moment, whichever constructor set it.
         get { return new ArabicEnglishTextPair( Name ); }
         // When deserializing, the serializer calls this setter with the pair it read, and Name is
         // replaced by the pair's ToTranslation result. If the name element is absent, the setter
         // is never called. Name then stays null, because constructors do not run during data
         // contract deserialization.
         set { Name = value.ToTranslation(); }
      }

      /// <summary>Gets the localized symbols, i.e. <c>US$</c>.</summary>
      /// <value>The localized symbols, i.e. <c>US$</c>.</value>
      public ITranslation<string> Symbol { get; private set; }

      /// <summary>Gets or sets the backing Symbol shim.</summary>
      /// <value>The Symbol shim.</value>
      /// <seealso cref="Symbol"/>
      [DataMember( Name = "symbol", EmitDefaultValue = false )]
      private ArabicEnglishTextPair SymbolShim
      {
         // Works the same way as NameShim, for the symbol element. A new ArabicEnglishTextPair is
         // built from the current Symbol on each read, so the output matches whatever translation
         // Symbol holds at the time.
         get { return new ArabicEnglishTextPair( Symbol ); }
         // The setter replaces Symbol with the translation produced from the deserialized pair. If
         // the symbol element is missing, the setter is not called and Symbol keeps its default of
         // null.
         set { Symbol = value.ToTranslation(); }
      }

      /// <summary>Gets the localized symbols, i.e. if the symbol goes before the value.</summary>
      /// <value>The localized symbols.</value>
      /// <seealso cref="CurrencySymbolPlacement"/>
      public ITranslation<CurrencySymbolPlacement> SymbolPlacement { get; private set; }

      /// <summary>Gets or sets the backing Symbol Placement shim.</summary>
      /// <value>The Symbol Placement shim.</value>
      /// <seealso cref="SymbolPlacement"/>
      [DataMember( Name = "symbolPlacement", EmitDefaultValue = false )]
      private ArabicEnglishPair<CurrencySymbolPlacement> SymbolPlacementShim
      {
         // Uses the generic ArabicEnglishPair over CurrencySymbolPlacement instead of the text
         // pair because the values are enum members, not strings. The pair is rebuilt from
         // SymbolPlacement on every read and is written under the symbolPlacement element.
         get { return new ArabicEnglishPair<CurrencySymbolPlacement>( SymbolPlacement ); }
         // On deserialization, SymbolPlacement is replaced by the translation converted from the
         // pair that was read. If the element is absent, the setter is not called and the property
         // stays null.
         set { SymbolPlacement = value.ToTranslation(); }
      }

      /// <summary>Gets the number format, i.e. <c>0.00</c>.</summary>
      /// <value>The number format.</value>
      /// <remarks>So, this will include formatting, i.e. basic punctuation.</remarks>
      [DataMember( Name = "numberFormat", EmitDefaultValue = false )]
      public string NumberFormat { get; private set; }

      /// <summary>Provides access to a collection of built-in currencies.</summary>
      /// <remarks>Ancillary data can be found at <see href="http://web.archive.org/web/20130612201249/http://www.sourceware.org/frysk/manual/FryskWebHelp/Reference/Currencies.htm"/>.</remarks>
      /// <seealso href="http://web.archive.org/web/20130612201249/http://www.sourceware.org/frysk/manual/FryskWebHelp/Reference/Currencies.htm"/>
      /// <seealso href="http://www.iso.org/iso/home/standards/currency_codes.htm">ISO Currency codes</seealso>
      public static class BuiltIn
      {
         /// <summary>The currencies.</summary>
         private static readonly IDictionary<string, Currency> _Currencies =
            new SortedDictionary<string, Currency>
            {
               { "AED", new Currency( "AED", 784, "UAE Dirham", "درهم إماراتي", "AED", "د.إ.", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.AfterNumber, "0.00" ) },
               { "AFN", new Currency( "AFN", 971, "Afghani", "أفغاني", "AFN", "AFN", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "ALL", new Currency( "ALL", 8, "Albanian Lek", "ليك ألباني", "ALL", "ALL", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "AMD", new Currency( "AMD", 51, "Armenian Dram", "درهم أرميني", "AMD", "AMD", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "ANG", new Currency( "ANG", 532, "Netherlands Antillan Guilder", "غيلدر أنتيلي هولندي", "ANG", "ANG", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "AOA", new Currency( "AOA", 973, "Angola Kwanza", "كوانزا أنغولي", "AOA", "AOA", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "AQD", new Currency( "AQD", null, "Antarctican Dollar", "دولار قطب جنوبي", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "ARS", new Currency( "ARS", 32, "Argentine Peso", "بيزو أرجنتيني", "ARS", "ARS", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "AUD", new Currency( "AUD", 36, "Australian Dollar", "دولار أسترالي", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "AWG", new Currency( "AWG", 533, "Aruban Guilder", "غيلدر أروبي", "AWG", "AWG", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "AZN", new Currency( "AZN", 31, "Azerbaijan Manat", "مانات أذربيجاني", "AZN", "AZN", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "BAM", new Currency( "BAM", 977, "Convertible Marks", "مارك قابل للتحويل", "BAM", "BAM", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "BBD", new Currency( "BBD", 52, "Barbados Dollar", "دولار باربادوسي", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "BDT", new Currency( "BDT", 50, "Taka", "تاكا بنجلاديشي", "BDT", "BDT", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "BGL", new Currency( "BGL", 100, "Lev", "ليف بلغاري", "BGL", "BGL", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "BHD", new Currency( "BHD", 48, "Bahraini Dinar", "دينار بحريني", "BHD", "د.ب.", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.AfterNumber, "0.000" ) },
               { "BIF", new Currency( "BIF", 108, "Burundi Franc", "فرنك بوروندي", "BIF", "BIF", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "BMD", new Currency( "BMD", 60, "Bermudian Dollar", "دولار برمودي", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "BND", new Currency( "BND", 96, "Brunei Dollar", "دولار بروناي", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "BOB", new Currency( "BOB", 68, "Boliviano", "بوليفي", "BOB", "BOB", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "BRL", new Currency( "BRL", 986, "Brazilian Real", "ريال برازيلي", "BRL", "BRL", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "BSD", new Currency( "BSD", 44, "Bahamian Dollar", "دولار باهامي", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "BTN", new Currency( "BTN", 64, "Ngultrum", "نولتوم بوتاني", "BTN", "BTN", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "BWP", new Currency( "BWP", 72, "Pula", "بولا بوتسواني", "BWP", "BWP", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "BYR", new Currency( "BYR", 974, "Belarussian Ruble", "روبل روسيا البيضاء", "BYR", "BYR", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "BZD", new Currency( "BZD", 84, "Belize Dollar", "دولار بيليزي", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "CAD", new Currency( "CAD", 124, "Canadian Dollar", "دولار كندي", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "CDF", new Currency( "CDF", 976, "Franc Congolais", "فرنك كونغولي", "CDF", "CDF", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "CHF", new Currency( "CHF", 756, "Swiss Franc", "فرنك سويسري", "CHF", "CHF", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "CLP", new Currency( "CLP", 152, "Chilean Peso", "بيزو تشيلي", "CLP", "CLP", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "CNY", new Currency( "CNY", 156, "Yuan Renminbi", "يوان رنمنبي", "CNY", "CNY", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "COP", new Currency( "COP", 170, "Colombian Peso", "بيزو كولومبي", "COP", "COP", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "CRC", new Currency( "CRC", 188, "Costa Rican Colon", "كولن كوستا ريكي", "CRC", "CRC", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "CUP", new Currency( "CUP", 192, "Cuban Peso", "بيزو كوبي", "CUP", "CUP", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "CVE", new Currency( "CVE", 132, "Cape Verde Escudo", "إسكودو الرأس الأخضر", "CVE", "CVE", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "CZK", new Currency( "CZK", 203, "Czech Koruna", "كورونا تشيكي", "CZK", "CZK", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "DJF", new Currency( "DJF", 262, "Djibouti Franc", "فرنك دجيبوتي", "DJF", "DJF", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "DKK", new Currency( "DKK", 208, "Danish Krone", "كورونا دنمركي", "DKK", "DKK", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "DOP", new Currency( "DOP", 214, "Dominican Peso", "بيزو دومينيكاني", "DOP", "DOP", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "DZD", new Currency( "DZD", 12, "Algerian Dinar", "دينار جزائري", "DZD", "DZD", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "EEK", new Currency( "EEK", 233, "Kroon", "كرون إستوني", "EEK", "EEK", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "EGP", new Currency( "EGP", 818, "Egyptian Pound", "جنيه مصري", "EGP", "EGP", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "ERN", new Currency( "ERN", 232, "Nakfa", "نافكا إريتري", "ERN", "ERN", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "ETB", new Currency( "ETB", 230, "Ethiopian Birr", "بير إثيوبي", "ETB", "ETB", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "EUR", new Currency( "EUR", 978, "Euro", "يورو", "€", "€", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "FJD", new Currency( "FJD", 242, "Fiji Dollar", "دولار فيجي", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "FKP", new Currency( "FKP", 238, "Falkland Islands Pound", "جنيه جزر الفولكلاند", "FKP", "FKP", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "GBP", new Currency( "GBP", 826, "Pound Sterling", "جنيه استرليني", "£", "£", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "GEL", new Currency( "GEL", 981, "Lari", "لاري جورجيا", "GEL", "GEL", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "GHC", new Currency( "GHC", 288, "Cedi", "سيدي غاني", "GHC", "GHC", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "GIP", new Currency( "GIP", 292, "Gibraltar Pound", "جنيه جبل طارق", "GIP", "GIP", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "GMD", new Currency( "GMD", 270, "Dalasi", "دالاسي غامبي", "GMD", "GMD", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "GNF", new Currency( "GNF", 324, "Guinea Franc", "فرنك غيني", "GNF", "GNF", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "GTQ", new Currency( "GTQ", 320, "Quetzal", "كوازال غواتيمالي", "GTQ", "GTQ", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "GWP", new Currency( "GWP", 624, "Guinea-Bissau Peso", "بيزو غينيا بيساو", "GWP", "GWP", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "GYD", new Currency( "GYD", 328, "Guyana Dollar", "دولار غوياني", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "HKD", new Currency( "HKD", 344, "Hong Kong Dollar", "دولار هونغ كونغ", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "HNL", new Currency( "HNL", 340, "Lempira", "ليمبيرا هوندوراسي", "HNL", "HNL", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "HRK", new Currency( "HRK", 191, "Croatian Kuna", "كونا كرواتي", "HRK", "HRK", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "HTG", new Currency( "HTG", 332, "Gourde", "غورد هايتي", "HTG", "HTG", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "HUF", new Currency( "HUF", 348, "Forint", "فورنت هنغاري", "HUF", "HUF", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "IDR", new Currency( "IDR", 360, "Rupiah", "روبية", "IDR", "IDR", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "ILS", new Currency( "ILS", 376, "New Shekel", "شيكل", "ILS", "ILS", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "INR", new Currency( "INR", 356, "Indian Rupee", "روبية هندية", "?", "?", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "IQD", new Currency( "IQD", 368, "Iraqi Dinar", "دينار عراقي", "IQD", "IQD", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "IRR", new Currency( "IRR", 364, "Iranian Rial", "ريال إيراني", "IRR", "IRR", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "ISK", new Currency( "ISK", 352, "Iceland Krona", "كرونا أيسلندي", "ISK", "ISK", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "JMD", new Currency( "JMD", 388, "Jamaican Dollar", "دولار جامايكي", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "JOD", new Currency( "JOD", 400, "Jordanian Dinar", "دينار أردني", "JOD", "JOD", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "JPY", new Currency( "JPY", 392, "Yen", "ين ياباني", "¥", "¥", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "KES", new Currency( "KES", 404, "Kenyan Shilling", "شيلينغ كيني", "KES", "KES", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "KGS", new Currency( "KGS", 417, "Som", "سوم", "KGS", "KGS", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "KHR", new Currency( "KHR", 116, "Riel", "ريال", "KHR", "KHR", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "KMF", new Currency( "KMF", 174, "Comoro Franc", "فرنك جرز القمر", "KMF", "KMF", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "KPW", new Currency( "KPW", 408, "North Korean Won", "ون كوري شمالي", "KPW", "KPW", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "KRW", new Currency( "KRW", 410, "Won", "ون كوري جنوبي", "KRW", "KRW", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "KWD", new Currency( "KWD", 414, "Kuwaiti Dinar", "دينار كويتي", "KWD", "د.ك.", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.AfterNumber, "0.000" ) },
               { "KYD", new Currency( "KYD", 136, "Cayman Islands Dollar", "دولار جزر الكيمن", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "KZT", new Currency( "KZT", 398, "Tenge", "تنغ كازاخستاني", "KZT", "KZT", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "LAK", new Currency( "LAK", 418, "Kip", "كيب لاوسي", "LAK", "LAK", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "LBP", new Currency( "LBP", 422, "Lebanese Pound", "ليرة لبنانية", "LBP", "LBP", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "LKR", new Currency( "LKR", 144, "Sri Lanka Rupee", "روبية سريلانكية", "LKR", "LKR", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "LRD", new Currency( "LRD", 430, "Liberian Dollar", "دولار ليبيري", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "LSL", new Currency( "LSL", null, "Loti (plural Maloti)", "لوتي ليسيتو", "LSL", "LSL", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "LTL", new Currency( "LTL", 440, "Lithuanian Litas", "ليتاس ليتواني", "LTL", "LTL", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "LVL", new Currency( "LVL", 428, "Latvian Lats", "لاتس لاتفي", "LVL", "LVL", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "LYD", new Currency( "LYD", 434, "Lybian Dinar", "دينار ليبي", "LYD", "LYD", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "MAD", new Currency( "MAD", 504, "Moroccan Dirham", "درهم مغربي", "MAD", "MAD", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "MDL", new Currency( "MDL", 498, "Moldovan Leu", "ليو مولدوفي", "MDL", "MDL", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "MGF", new Currency( "MGF", 450, "Malagasy Franc", "فرنك مالاغاسي", "MGF", "MGF", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "MKD", new Currency( "MKD", 807, "Denar", "دينار مقدوني", "MKD", "MKD", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "MMK", new Currency( "MMK", 104, "Kyat", "كيات ميانمار", "MMK", "MMK", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "MNT", new Currency( "MNT", 496, "Tugrik", "توغروغ منغولي", "MNT", "MNT", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "MOP", new Currency( "MOP", 446, "Pataca", "باتاكا ماكاو", "MOP", "MOP", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "MRO", new Currency( "MRO", 478, "Ouguiya", "أوغويا موريتاني", "MRO", "MRO", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "MTL", new Currency( "MTL", 470, "Maltese Lira", "ليرة مالطية", "MTL", "MTL", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "MUR", new Currency( "MUR", 480, "Mauritius Rupee", "روبية موريشيوسية", "MUR", "MUR", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "MVR", new Currency( "MVR", 462, "Rufiyaa", "روفية جزر المالديف", "MVR", "MVR", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "MWK", new Currency( "MWK", 454, "Kwacha", "كواتشا مالاوي", "MWK", "MWK", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "MXN", new Currency( "MXN", 484, "Mexican Peso", "بيزو مكسيكي", "MXN", "MXN", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "MYR", new Currency( "MYR", 458, "Malaysian Ringgit", "رينغيت ماليزي", "MYR", "MYR", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "MZM", new Currency( "MZM", 508, "Metical", "متيكال كوزمبيقي", "MZM", "MZM", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "NGN", new Currency( "NGN", 566, "Naira", "نايرا نيجيري", "NGN", "NGN", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "NIO", new Currency( "NIO", 558, "Cordoba Oro", "أورو قرطبة نيكاراغوي", "NIO", "NIO", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "NOK", new Currency( "NOK", 578, "Norwegian Krone", "كرون نرويجي", "NOK", "NOK", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "NPR", new Currency( "NPR", 524, "Nepalese Rupee", "روبية نيبالية", "NPR", "NPR", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "NZD", new Currency( "NZD", 554, "New Zealand Dollar", "دولار نيو زيلندية", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "OMR", new Currency( "OMR", 512, "Rial Omani", "ريال عماني", "OMR", "ر.ع.", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.000" ) },
               { "PAB", new Currency( "PAB", 590, "Balboa", "بالبوا بنمي", "PAB", "PAB", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "PEN", new Currency( "PEN", 604, "Nuevo Sol", "سول بيروفي", "PEN", "PEN", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "PGK", new Currency( "PGK", 598, "Kina", "كينا بابوي", "PGK", "PGK", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "PHP", new Currency( "PHP", 608, "Philippine Peso", "بيزو فيليبيني", "PHP", "PHP", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "PKR", new Currency( "PKR", 586, "Pakistan Rupee", "روبية باكستانية", "PKR", "PKR", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "PLN", new Currency( "PLN", 985, "Zloty", "زلوتي بولندي", "PLN", "PLN", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "PYG", new Currency( "PYG", 600, "Guarani", "غواراني باراغواي", "PYG", "PYG", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "QAR", new Currency( "QAR", 634, "Qatari Rial", "ريال قطري", "QAR", "ر.ق.", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.AfterNumber, "0.00" ) },
               { "ROL", new Currency( "ROL", 642, "Leu", "ليو روماني", "ROL", "ROL", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "RSD", new Currency( "RSD", 941, "Serbian Dinar", "دينار صربي", "RSD", "RSD", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "RUR", new Currency( "RUR", 810, "Russian Ruble", "روبل روسي", "RUR", "RUR", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "RWF", new Currency( "RWF", 646, "Rwanda Franc", "فرنك رواندي", "RWF", "RWF", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "SAR", new Currency( "SAR", 682, "Saudi Riyal", "ريال سعودي", "SAR", "ر.س.", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.AfterNumber, "0.00" ) },
               { "SBD", new Currency( "SBD", 90, "Solomon Islands Dollar", "دولار جزر سليمان", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "SCR", new Currency( "SCR", 690, "Seychelles Rupee", "روبية سيشيلية", "SCR", "SCR", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "SDG", new Currency( "SDG", 938, "Sudanese Pound", "جنيه سوداني", "SDG", "SDG", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "SEK", new Currency( "SEK", 752, "Swedish Krona", "كرونا سويدية", "SEK", "SEK", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "SGD", new Currency( "SGD", 702, "Singapore Dollar", "دولار سنغافوري", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "SHP", new Currency( "SHP", 654, "Saint Helena Pound", "جنيه سانت هيليني", "SHP", "SHP", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "SKK", new Currency( "SKK", 703, "Slovak Koruna", "كورونا سلوفاكية", "SKK", "SKK", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "SLL", new Currency( "SLL", 694, "Leone", "ليوني سييراليوني", "SLL", "SLL", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "SOS", new Currency( "SOS", 706, "Somali Shilling", "شيلينغ صومالي", "SOS", "SOS", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "SRG", new Currency( "SRG", 740, "Suriname Guilder", "غيلدر سورينامي", "SRG", "SRG", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "SSP", new Currency( "SSP", 728, "South Sudanese pound", "جنيه جنوب سوداني", "SSP", "SSP", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "STD", new Currency( "STD", 678, "Dobra", "دوبرا ساو تومي", "STD", "STD", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "SVC", new Currency( "SVC", 222, "El Salvador Colon", "كولون سلفادوري", "SVC", "SVC", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "SYP", new Currency( "SYP", 760, "Syrian Pound", "ليرة سورية", "SYP", "SYP", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "SZL", new Currency( "SZL", 748, "Lilangeni", "ليلانغيري سوازيلندي", "SZL", "SZL", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "THB", new Currency( "THB", 764, "Baht", "باهت تايلندي", "THB", "THB", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "TJS", new Currency( "TJS", 972, "Somoni", "سوموني طاجيكستاني", "TJS", "TJS", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "TMM", new Currency( "TMM", 795, "Manat", "مانات تركمانستاني", "TMM", "TMM", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "TND", new Currency( "TND", 788, "Tunisian Dinar", "دينار تونسي", "TND", "TND", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "TOP", new Currency( "TOP", 776, "Pa¥anga", "بايانغا تونغي", "TOP", "TOP", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "TRY", new Currency( "TRY", 949, "Yeni Türk Liras (YTL)", "ليرة تركية", "?", "?", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "TTD", new Currency( "TTD", 780, "Trinidad and Tobago Dollar", "دولار ترينيدادي", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "TWD", new Currency( "TWD", 901, "New Taiwan Dollar", "دولار تايواني جديد", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "TZS", new Currency( "TZS", 834, "Tanzanian Shilling", "شيلينغ تانزاني", "TZS", "TZS", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "UAH", new Currency( "UAH", 980, "Hryvnia", "هرفنيا أوكراني", "UAH", "UAH", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "UGX", new Currency( "UGX", 800, "Uganda Shilling", "شيلينغ أوغندي", "UGX", "UGX", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "USD", new Currency( "USD", 840, "US Dollar", "دولار أمريكي", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "UYU", new Currency( "UYU", 858, "Peso Uruguayo", "بيزو أوروغواني", "UYU", "UYU", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "UZS", new Currency( "UZS", 860, "Uzbekistan Sum", "سوم أوزبكستاني", "UZS", "UZS", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "VEB", new Currency( "VEB", 862, "Bolivar", "بوليفار فنزويلي", "VEB", "VEB", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "VND", new Currency( "VND", 704, "Dong", "دونغ فييتنامي", "VND", "VND", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "VUV", new Currency( "VUV", 548, "Vatu", "فاتو فناتوي", "VUV", "VUV", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "WST", new Currency( "WST", 882, "Tala", "تالا ساموي", "WST", "WST", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "XAF", new Currency( "XAF", 950, "CFA Franc BEAC", "فرنك أفريقيا الوسطى", "XAF", "XAF", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "XCD", new Currency( "XCD", 951, "East Caribbean Dollar", "دولار شرق الكاريبي", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "XOF", new Currency( "XOF", 952, "CFA Franc BCEAO", "فرنك أفريقيا الغربية", "XOF", "XOF", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "XPF", new Currency( "XPF", 953, "CFP Franc", "فرنك أفريقيا الفرنسية", "XPF", "XPF", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "YER", new Currency( "YER", 886, "Yemeni Rial", "ريال يمني", "YER", "YER", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "ZAR", new Currency( "ZAR", 710, "Rand", "راند", "ZAR", "ZAR", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "ZMK", new Currency( "ZMK", 894, "Kwacha", "كواتشا زامبي", "ZMK", "ZMK", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) },
               { "ZWD", new Currency( "ZWD", 716, "Zimbabwe Dollar", "دولار زيمبابوي", "$", "$", CurrencySymbolPlacement.BeforeNumber, CurrencySymbolPlacement.BeforeNumber, "0.00" ) }
            };

         /// <summary>Gets the collection of built-in currencies.</summary>
         /// <value>The currencies.</value>
         public static IEnumerable<Currency> All
         {
            // Reads the values of the shared sorted dictionary, which SortedDictionary enumerates
            // in ascending key order, from AED through ZWD. The value collection is passed through
            // HideBehindEnumerable and not returned directly, so the public type callers see is
            // IEnumerable of Currency, not the dictionary's collection type. Each read of All
            // makes that call again over the same dictionary. No list of the entries is built at
            // this point.
            get { return _Currencies.Values.HideBehindEnumerable(); }
         }

         /// <summary>Finds the currency by ISO 4217 alpha designator.</summary>
         /// <param name="iso4217Alpha">The designator.</param>
         /// <returns>The currency (or null).</returns>
         /// <seealso cref="ISO4217Alpha"/>
         public static Currency FindByISO4217Alpha( string iso4217Alpha )
         {
            // The lookup matches the dictionary key, not the ISO4217Alpha property, although every
            // row in the table sets both to the same code. The second argument is the fallback for
            // a code that is not a key, so XYZ yields null, while USD yields the entry whose
            // numeric code is 840. The table holds only upper-case keys, and the dictionary uses
            // the default string comparer, under which usd and USD are different keys.
            return _Currencies.GetValueOrDefault( iso4217Alpha, null );
         }
      }
   }
}
