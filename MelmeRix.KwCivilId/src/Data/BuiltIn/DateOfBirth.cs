/*
 * Parses a date-of-birth string that may hold a full date, only a year and month, or only a year,
 * and records which parts were present. Formats are tried from most to least precise. The first
 * one that parses sets Value, whichever of Year, Month and Day it covers, and a DisplayText
 * showing just those parts. Parts that are absent stay null and are left out of the serialized
 * output.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace MelmeRix.Data.BuiltIn
{
    [DataContract(Name = "dateOfBirth", Namespace = "http://data.melmerix.com")]
    public sealed class DateOfBirth
    {
        /// <summary>
        /// Exact parsing means a format must match the whole string. "19850312" takes the first
        /// branch. "198503" fails both eight-digit patterns and lands in the yyyyMM branch, with
        /// Day null and Value on the first of the month. If no format matches, every property keeps
        /// its default: Value is DateTime.MinValue and the rest are null.
        /// </summary>
        internal DateOfBirth(string dobText)
        {
            DateTime date;

            if (DateTime.TryParseExact(dobText,
                                        "yyyyMMdd",
                                        CultureInfo.InvariantCulture,
                                        DateTimeStyles.AssumeLocal,
                                        out date))
            {
                Value = date;

                Year = date.Year;

                Month = date.Month;

                Day = date.Day;

                // ToString is given no culture here, so month names follow the current culture
                // even though parsing used the invariant one.
                DisplayText = date.ToString("dd MMMM, yyyy");
            }
            else if (DateTime.TryParseExact(dobText,
                                            "yyyy/MM/dd",
                                            CultureInfo.InvariantCulture,
                                            DateTimeStyles.AssumeLocal,
                                            out date))
            {
                Value = date;

                Year = date.Year;

                Month = date.Month;

                Day = date.Day;

                DisplayText = date.ToString("dd MMMM, yyyy");
            }
            else if (DateTime.TryParseExact(dobText,
                                            "yyyyMM",
                                            CultureInfo.InvariantCulture,
                                            DateTimeStyles.AssumeLocal,
                                            out date))
            {
                Value = date;

                Year = date.Year;

                Month = date.Month;

                DisplayText = date.ToString("MMMM, yyyy");
            }
            else if (DateTime.TryParseExact(dobText,
                                            "yyyy/MM",
                                            CultureInfo.InvariantCulture,
                                            DateTimeStyles.AssumeLocal,
                                            out date))
            {
                Value = date;

                Year = date.Year;

                Month = date.Month;

                DisplayText = date.ToString("MMMM, yyyy");
            }
            else if (DateTime.TryParseExact(dobText,
                                            "yyyy",
                                            CultureInfo.InvariantCulture,
                                            DateTimeStyles.AssumeLocal,
                                            out date))
            {
                // A bare year gives Value on January 1 of that year, with Month and Day left null.
                Value = date;

                Year = date.Year;

                DisplayText = date.ToString("yyyy");
            }
        }


        /// <summary>
        /// This is always serialized, even when nothing parsed and it holds the default date; a
        /// null Year tells that case apart.
        /// </summary>
        [DataMember(Name = "value", IsRequired = true, EmitDefaultValue = true)]
        public DateTime Value { get; private set; }


        [DataMember(Name = "year", EmitDefaultValue = false)]
        public int? Year { get; private set; }


        [DataMember(Name = "month", EmitDefaultValue = false)]
        public int? Month { get; private set; }


        [DataMember(Name = "day", EmitDefaultValue = false)]
        public int? Day { get; private set; }


        [DataMember(Name = "displayText", EmitDefaultValue = false)]
        public string DisplayText { get; private set; }
    }
}
