/*
 * Holds an ABO blood group and Rh sign as strings, either taken as given or parsed from text, and
 * keeps their concatenation in Full, which ToString returns and serialization writes out.
 */
using System;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace MelmeRix.Data.BuiltIn {
    [DataContract(Name = "bloodType", Namespace = "http://data.melmerix.com")]
    public sealed class BloodType {
        #region Constructors
        /// <summary>
        /// Stores both parts exactly as passed, without checking or uppercasing them, so Full is
        /// just their joined text.
        /// </summary>
        public BloodType(string bloodGroup, string bloodRh) {
            BloodGroup = bloodGroup;
            BloodRh = bloodRh;
            Full = BloodGroup + BloodRh;
        }

        /// <summary>
        /// Parses text such as " ab+ " into BloodGroup "AB", BloodRh "+" and Full "AB+". Either
        /// part may be missing, and text that does not fit the pattern throws ArgumentException.
        /// </summary>
        public BloodType(string bloodType) {
            var match = _MatchingRegex.Match(bloodType);

            if(!match.Success) {
                throw new ArgumentException("Unable to parse '" + bloodType + "' information.", nameof(bloodType));
            }

            var groupGroup = match.Groups["bloodGroup"];

            if(groupGroup.Success) {
                BloodGroup = groupGroup.Value.ToUpper();
            }

            var rhGroup = match.Groups["bloodRh"];

            if(rhGroup.Success) {
                BloodRh = rhGroup.Value.ToUpper();
            }

            Full = BloodGroup + BloodRh;
        }
        #endregion

        [DataMember(Name = "group", EmitDefaultValue = false)]
        public string BloodGroup { get; private set; }

        [DataMember(Name = "rh", EmitDefaultValue = false)]
        public string BloodRh { get; private set; }

        [DataMember(Name = "full", EmitDefaultValue = false)]
        public string Full { get; private set; }

        #region Overrides of Object

        public override string ToString() {
            return Full;
        }
        #endregion

        #region Matchers
        /// <summary>
        /// Anchored, with optional whitespace on both sides and both named groups optional, so
        /// whitespace-only input matches and leaves both properties null.
        /// </summary>
        private static readonly Regex _MatchingRegex = new Regex(@"^\s*(?<bloodGroup>AB|ab|Ab|aB|A|a|B|b|O|o)?(?<bloodRh>[+-])?\s*$", RegexOptions.Compiled);
        #endregion
    }
}
