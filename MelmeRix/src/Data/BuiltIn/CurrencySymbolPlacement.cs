/*
 * Data-contract enum serialized by its EnumMember strings; BeforeNumber comes first, so it is 0
 * and the default.
 */
namespace MelmeRix.Data.BuiltIn
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://data.melmerix.com", Name = "currencySymbolPlacement")]
    public enum CurrencySymbolPlacement
    {
        [EnumMember(Value = "beforeNumber")]
        BeforeNumber,

        [EnumMember(Value = "afterNumber")]
        AfterNumber,
    }
}
