/*
 * Holds a person's mobile, home and work phones plus an email, and keeps the numbers as first
 * supplied in OriginalNumbers. The card-data constructor classifies two raw numbers by type and
 * fills any missing slot with an empty phone of that type, so on that path Mobile, Home and Work
 * are never null.
 */
using System.Linq;
using System.Runtime.Serialization;
using MelmeRix.Localization;

namespace MelmeRix.Data.BuiltIn
{
    [DataContract(Name = "kwContacts", Namespace = "http://data.melmerix.com")]
    public class KwContactInfo
    {
        internal KwContactInfo(string phone1,
                               string phone2,
                               string email)
        {
            var phones = new[] { new KwPhoneInfo(phone1), new KwPhoneInfo(phone2) };

            OriginalNumbers = new System.Collections.ObjectModel.ReadOnlyCollection<KwPhoneInfo>(phones);

            // Only the first number of each type fills its slot. If both numbers are mobiles, the
            // second survives only in OriginalNumbers.
            Mobile = phones.FirstOrDefault(x => x.Type == PhoneType.Mobile) ?? new KwPhoneInfo(PhoneType.Mobile);

            Home = phones.FirstOrDefault(x => x.Type == PhoneType.Home) ?? new KwPhoneInfo(PhoneType.Home);

            Work = phones.FirstOrDefault(x => x.Type == PhoneType.Work) ?? new KwPhoneInfo(PhoneType.Work);

            Email = email;
        }

        public KwContactInfo(KwPhoneInfo mobile,
                             KwPhoneInfo home,
                             KwPhoneInfo work,
                             string email)
        {
            // The phones are stored as passed, in mobile, home, work order, with no placeholder
            // substitution.
            OriginalNumbers = new System.Collections.ObjectModel.ReadOnlyCollection<KwPhoneInfo>(new[] { mobile, home, work });
            
            Mobile = mobile;
            Home = home;
            Work = work;
            Email = email;
        }

        public KwContactInfo()
        {
            OriginalNumbers = new KwPhoneInfo[] { };

            Mobile = new KwPhoneInfo(PhoneType.Mobile);

            Home = new KwPhoneInfo(PhoneType.Home);

            Work = new KwPhoneInfo(PhoneType.Work);

            Email = "";
        }
        

        [DataMember(Name = "mobile", EmitDefaultValue = false)]
        public KwPhoneInfo Mobile { get; private set; }


        [DataMember(Name = "home", EmitDefaultValue = false)]
        public KwPhoneInfo Home { get; private set; }


        [DataMember(Name = "work", EmitDefaultValue = false)]
        public KwPhoneInfo Work { get; private set; }


        /// <summary>
        /// This falls back to Home whenever Work is unknown, even when Home is unknown too.
        /// </summary>
        public KwPhoneInfo WorkOrHome => Work.IsUnknown ? Home : Work;


        [DataMember(Name = "originalNumbers", EmitDefaultValue = false)]
        public System.Collections.Generic.IList<KwPhoneInfo> OriginalNumbers { get; private set; }


        public KwPhoneInfo GetFirstAvailablePhone(bool preferMobile = true)
        {
            // Searches OriginalNumbers for the first known mobile, then for any known number, and
            // otherwise returns a new KwPhoneInfo. With the parameterless constructor the list is
            // empty, so the last case always applies.
            return OriginalNumbers.FirstOrDefault(x => x.Type == PhoneType.Mobile && !x.IsUnknown) ?? OriginalNumbers.FirstOrDefault(x => !x.IsUnknown) ?? new KwPhoneInfo();
        }


        [DataMember(Name = "email", EmitDefaultValue = false)]
        public string Email { get; private set; }
    }
}
