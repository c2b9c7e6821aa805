/*
 * Groups everything read from a Kuwaiti civil ID card into one serializable record, with each part
 * held by its own type. Properties have private setters, so values come only from the internal
 * constructor or from deserialization.
 */
using System.Runtime.Serialization;
using MelmeRix.Data.BuiltIn;

namespace MelmeRix.Data
{
    /// <summary>
    /// The contract name and namespace, together with the DataMember names, fix the serialized
    /// element names, so properties can be renamed without changing the output.
    /// </summary>
    [DataContract(Name = "kwCivilIdData", Namespace = "http://data.melmerix.com")]
    public sealed class KwCivilIdData
    {
        /// <summary>
        /// Arguments are stored as given, with no checks. A null part stays null and, because every
        /// member sets EmitDefaultValue to false, is left out of the serialized output.
        /// </summary>
        internal KwCivilIdData(string civilId,
                               Name arabicName,
                               Name englishName,
                               Sex sex,
                               DateOfBirth dateOfBirth,
                               Country nationality,
                               BloodType bloodType,
                               KwAddress address,
                               KwRegistrationInfo registration,
                               KwContactInfo contacts)
        {
            CivilId = civilId;

            ArabicName = arabicName;

            EnglishName = englishName;

            Sex = sex;

            DateOfBirth = dateOfBirth;

            Nationality = nationality;

            BloodType = bloodType;

            Address = address;

            Registration = registration;

            Contacts = contacts;
        }


        /// <summary>
        /// The ID is held as a string, so the serialized value keeps exactly the characters passed
        /// in.
        /// </summary>
        [DataMember(Name = "civilId", EmitDefaultValue = false)]
        public string CivilId { get; private set; }


        [DataMember(Name = "arabicName", EmitDefaultValue = false)]
        public Name ArabicName { get; private set; }


        [DataMember(Name = "englishName", EmitDefaultValue = false)]
        public Name EnglishName { get; private set; }


        [DataMember(Name = "sex", EmitDefaultValue = false)]
        public Sex Sex { get; private set; }


        [DataMember(Name = "dateOfBirth", EmitDefaultValue = false)]
        public DateOfBirth DateOfBirth { get; private set; }


        [DataMember(Name = "nationality", EmitDefaultValue = false)]
        public Country Nationality { get; private set; }


        [DataMember(Name = "bloodType", EmitDefaultValue = false)]
        public BloodType BloodType { get; private set; }


        [DataMember(Name = "address", EmitDefaultValue = false)]
        public KwAddress Address { get; private set; }


        [DataMember(Name = "registration", EmitDefaultValue = false)]
        public KwRegistrationInfo Registration { get; private set; }


        [DataMember(Name = "contacts", EmitDefaultValue = false)]
        public KwContactInfo Contacts { get; private set; }
    }
}
