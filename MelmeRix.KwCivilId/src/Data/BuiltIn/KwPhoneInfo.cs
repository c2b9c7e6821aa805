/*
 * Wraps a phone number, keeping its local form, a form with the "+965 " prefix, a phone type and
 * an unknown flag. The internal constructor works out the type from the first digit, while the
 * public constructors take the type from the caller. Setters are private, so an instance is fixed
 * once built and is only read or serialized afterwards.
 */
using System;
using System.Runtime.Serialization;

namespace MelmeRix.Data.BuiltIn
{
    [DataContract(Name = "kwPhone", Namespace = "http://data.melmerix.com")]
    public sealed class KwPhoneInfo
    {
        internal KwPhoneInfo(string number)
        {
            // A value of "0" means no number: both forms become empty, IsUnknown is set and Type
            // keeps its default.
            if (number == "0")
            {
                LocalNumber = "";
                InternationalNumber = "";
                IsUnknown = true;
            }
            else
            {
                LocalNumber = number;
                IsUnknown = string.IsNullOrWhiteSpace(LocalNumber);
                if (IsUnknown) InternationalNumber = "";
                else
                {
                    InternationalNumber = "+965 " + number;
                    // The first digit picks the type. "96512345" gives Mobile with the
                    // international form "+965 96512345". A leading 1 gives Home, and any other
                    // digit gives HomeFax.
                    if (number.StartsWith("9") || number.StartsWith("7") || number.StartsWith("6"))
                        Type = PhoneType.Mobile;
                    else if (number.StartsWith("1"))
                        Type = PhoneType.Home;
                    else
                        Type = PhoneType.HomeFax;
                }
            }
        }

        public KwPhoneInfo(string number, PhoneType type)
        {
            Type = type;
            LocalNumber = number ?? "";
            IsUnknown = string.IsNullOrWhiteSpace(LocalNumber);
            if (IsUnknown) return;

            
            // A number already starting with "+" or "00" is kept as given; otherwise "5551234"
            // becomes "+965 5551234".
            if (!(LocalNumber.StartsWith("+") || LocalNumber.StartsWith("00")))
                InternationalNumber = "+965 " + LocalNumber;
            else
                InternationalNumber = LocalNumber;
        }

        public KwPhoneInfo(PhoneType type)
        {
            Type = type;
            LocalNumber = InternationalNumber = "";
            IsUnknown = true;
        }

        public KwPhoneInfo()
        {
            LocalNumber = InternationalNumber = "";
            IsUnknown = true;
        }

        [DataMember(Name = "isUnknown", EmitDefaultValue = false)]
        public bool IsUnknown { get; private set; }

        [DataMember(Name = "internationalNumber", EmitDefaultValue = false)]
        public string InternationalNumber { get; private set; }

        [DataMember(Name = "number", EmitDefaultValue = false)]
        public string LocalNumber { get; private set; }

        [DataMember(Name = "type", EmitDefaultValue = true)]
        public PhoneType Type { get; private set; }
    }
}
