/*
 * Holds a card's registration details: serial numbers, issue and expiry dates, document number,
 * guardian, residence article and sponsor. One internal constructor takes dates already parsed,
 * and the other parses date strings through ParseDate. Both pull ResidenceArticleNumber out of the
 * article text with a regex. Validity is computed against today's date on each read and is also
 * written into the serialized form through a private property.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace MelmeRix.Data.BuiltIn
{
    [DataContract(Name = "kwRegistration", Namespace = "http://data.melmerix.com")]
    public sealed class KwRegistrationInfo
    {
        internal KwRegistrationInfo(string cardSerialNumber, string chipSerialNumber, DateTime issuedDate, DateTime expiryDate, string documentNumber, string guardianCivilID, string residenceArticle, string sponsor)
        {
            CardSerialNumber = cardSerialNumber;
            ChipSerialNumber = chipSerialNumber;
            IssuedDate = issuedDate;
            ExpiryDate = expiryDate;
            // Only this constructor turns a guardian value of "0" into an empty string.
            GuardianCivilID = guardianCivilID == "0" ? "" : guardianCivilID;
            ResidenceArticle = residenceArticle;
            ResidenceArticleNumber = TryParseResidenceArticleNumber(residenceArticle);
            Sponsor = sponsor;
            DocumentNumber = documentNumber;
        }

        internal KwRegistrationInfo(string cardSerialNumber, string chipSerialNumber, string issuedDate, string expiryDate, string documentNumber, string guardianCivilID, string residenceArticle, string sponsor)
        {
            CardSerialNumber = cardSerialNumber;
            ChipSerialNumber = chipSerialNumber;
            GuardianCivilID = guardianCivilID;
            ResidenceArticle = residenceArticle;
            ResidenceArticleNumber = TryParseResidenceArticleNumber(residenceArticle);
            Sponsor = sponsor;
            DocumentNumber = documentNumber;
            IssuedDate = ParseDate(issuedDate);
            ExpiryDate = ParseDate(expiryDate);
        }

        /// <summary>
        /// Accepts "yyyy/MM/dd" or "yyyyMMdd" in the invariant culture, read as local time. If
        /// neither format matches, TryParseExact leaves the date at DateTime.MinValue, and the date
        /// members then drop it from serialized output because EmitDefaultValue is false.
        /// </summary>
        private static DateTime ParseDate(string dateString)
        {
            DateTime date;
            DateTime.TryParseExact(dateString, new[] { "yyyy/MM/dd", "yyyyMMdd" }, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeLocal, out date);
            return date;
        }

        [DataMember(Name = "cardSerialNumber", EmitDefaultValue = false)]
        public string CardSerialNumber { get; private set; }

        [DataMember(Name = "chipSerialNumber", EmitDefaultValue = false)]
        public string ChipSerialNumber { get; private set; }

        [DataMember(Name = "issued", EmitDefaultValue = false)]
        public DateTime IssuedDate { get; private set; }

        [DataMember(Name = "expires", EmitDefaultValue = false)]
        public DateTime ExpiryDate { get; private set; }

        /// <summary>
        /// Recomputed from DateTime.Today on every read, so the same instance can turn from true to
        /// false as days pass.
        /// </summary>
        public bool IsWithinValidityPeriod => DateTime.Today.IsBetween(IssuedDate, ExpiryDate, true, true);

        [DataMember(Name = "isWithinValidityPeriod", EmitDefaultValue = false)]
        private bool IsWithinValidityPeriodShim
        {
            get { return IsWithinValidityPeriod; }
            set { }
        }

        [DataMember(Name = "documentNumber", EmitDefaultValue = false)]
        public string DocumentNumber { get; private set; }

        [DataMember(Name = "guardianCivilID", EmitDefaultValue = false)]
        public string GuardianCivilID { get; private set; }

        [DataMember(Name = "residenceArticle", EmitDefaultValue = false)]
        public string ResidenceArticle { get; private set; }

        [DataMember(Name = "ResidenceArticleNumber", EmitDefaultValue = false)]
        public string ResidenceArticleNumber { get; private set; }

        /// <summary>
        /// Captures the digits between the two fixed Arabic text segments; ExplicitCapture keeps
        /// only the named group.
        /// </summary>
        static readonly Regex _ArticleNumberRegex =
            new Regex(@"اساس الاقامه/الماده ـ (?<articleNum>\d+)/العمل/الكفيل:",
                RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);

        [DataMember(Name = "sponsor", EmitDefaultValue = false)]
        public string Sponsor { get; private set; }

        private static string TryParseResidenceArticleNumber(string residenceArticle)
        {
            // Returns null when nothing matches, which leaves ResidenceArticleNumber out of
            // serialized output. A null argument makes Regex.Match throw ArgumentNullException.
            var m = _ArticleNumberRegex.Match(residenceArticle);
            return m.Success ? m.Groups["articleNum"].Value : null;
        }
    }
}
