/*
 * Data-contract enum of phone kinds, serialized by its EnumMember strings rather than its numbers.
 * Unknown is 0, so an unset value reads as Unknown. The other members follow as 1 to 5 in
 * declaration order, so reordering them changes their numbers but not their serialized names.
 */
namespace MelmeRix.Data.BuiltIn
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://data.melmerix.com", Name = "phoneType")]
    public enum PhoneType
    {
        /// <summary>
        ///   The default value.
        /// </summary>
        [EnumMember(Value = "unknown")]
        Unknown = 0,

        /// <summary>
        ///   Indicates a mobile or cell phone.
        /// </summary>
        [EnumMember(Value = "mobile")]
        Mobile,

        [EnumMember(Value = "home")]
        Home,

        [EnumMember(Value = "work")]
        Work,

        [EnumMember(Value = "homeFax")]
        HomeFax,

        [EnumMember(Value = "workFax")]
        WorkFax,
    }
}
