using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using MelmeRix.Validation;

namespace MelmeRix
{
    /// <summary>
    /// Static utility methods and such for the Enum type.
    /// </summary>
    public static class EnumEx
    {
        /// <summary>
        /// Object used to describe an enum item.
        /// </summary>
        public class EnumItem
        {
            /// <summary>
            /// Creates an instance of the <see cref="EnumItem"/> class.
            /// </summary>
            /// <param name="name"></param>
            /// <param name="value"></param>
            public EnumItem(string name, Enum value)
            {
                Name = name;
                Value = value;
            }

            /// <summary>
            /// The string version of the name of the item.
            /// </summary>
            public string Name { get; private set; }

            /// <summary>
            /// The value of the <see cref="Enum"/> item.
            /// </summary>
            public Enum Value { get; private set; }
        }

        /// <summary>
        /// Parses the given string value into the provided <typeparamref name="TEnum"/> or
        /// default value if unable to be parsed.
        /// </summary>
        /// <typeparam name="TEnum">Type of the <see cref="Enum"/> being converted.</typeparam>
        /// <param name="value">String to try and convert to an enum.</param>
        /// <param name="ignoreCase">Whether this should be case caseinsensitive.  Default is false (casesensitive).</param>
        /// <param name="defaultValue">Value to return if unable to parse. Default is the default value of the enum.</param>
        /// <returns>The enum from the string value or <paramref name="defaultValue"/>.</returns>
        public static TEnum ParseOrDefault<TEnum>(string value, bool ignoreCase = false, TEnum defaultValue = default(TEnum)) where TEnum : struct
        {
            TEnum enumValue;
            return !Enum.TryParse(value, ignoreCase, out enumValue) ? defaultValue : enumValue;
        }

        /// <summary>
        /// Checks to see if a specific <see cref="Enum"/> contains the given value.
        /// </summary>
        /// <param name="value">Value to determine membership of.</param>
        /// <returns>True if <paramref name="value"/> is a part of <paramref name="value"/>'s type.</returns>
        public static bool IsDefinedValue(Enum value)
        {
            return Enum.IsDefined(value.GetType(), value);
        }

        /// <summary>
        /// Checks to see if a specific <paramref name="type"/> contains the given <paramref name="value"/>.
        /// </summary>
        /// <param name="value">Value to determine membership of.</param>
        /// <param name="type">The enum type to compare <paramref name="value"/> to.</param>
        /// <returns>True if <paramref name="value"/> is a part of <paramref name="type"/>.</returns>
        [ContractAnnotation("type:null=>halt")]
        public static bool IsDefinedValue(Enum value, Type type)
        {
            type.VerifyNotNull(nameof(type));

            return Enum.IsDefined(type, value);
        }

        /// <summary>
        /// Checks to see if a specific <paramref name="value"/> contains the given <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">The enum type to compare <paramref name="value"/> to.</typeparam>
        /// <param name="value">Value to determine membership of.</param>
        /// <returns>True if <paramref name="value"/> is a part of <typeparamref name="T"/>.</returns>
        public static bool IsDefinedValue<T>(Enum value)
        {
            return Enum.IsDefined(typeof(T), value);
        }

        static readonly ConcurrentDictionary<Type, IEnumerable<EnumItem>> __CachedResults = new ConcurrentDictionary<Type, IEnumerable<EnumItem>>();

        /// <summary>
        /// Returns a list of all of the members of a given enum.
        /// </summary>
        /// <typeparam name="T">Instances of <see cref="EnumItem"/> class.</typeparam>
        /// <returns>List of Enum items.</returns>
        public static IEnumerable<EnumItem> GetEnumItems<T>()
        {
            return GetEnumItems(typeof(T));
        }

        /// <summary>
        /// Returns a list of all of the members of a given enum type.
        /// </summary>
        /// <param name="enumType">The <see cref="Type"/> of the enumeration to list public members from.</param>
        /// <returns>List of Enum items.</returns>
        public static IEnumerable<EnumItem> GetEnumItems(Type enumType)
        {
            // Get a cached result ...
            // otherwise update the cache ...
            return __CachedResults.GetOrAdd(enumType, type => new List<EnumItem>( // ... then finally return the results
               
                 // Get a list of ...
                from object val in Enum.GetValues(type) // ... all the members

                    // Create an item for each result
                select new EnumItem(Enum.GetName(type, val), (Enum)val)
                ));
        }

        /// <summary>
        /// Gets the longest item in the enumeration as string.
        /// </summary>
        /// <param name="enumType">Enum to get the longest value for.</param>
        /// <returns>The longest string from this enum. May be null if the enum has no members.</returns>
        public static string GetLongestItemText(Type enumType)
        {
            return Enum.GetNames(enumType).OrderByDescending(x => x.Length).FirstOrDefault();
        }

        /// <summary>
        /// Gets the length of the longest item in the item in the enumeration as string.
        /// </summary>
        /// <param name="enumType">Type of enum to get the length from.</param>
        /// <returns>The length of the longest item in the enumeration.</returns>
        public static int GetLongestItemTextLength(Type enumType)
        {
            return GetLongestItemText(enumType)?.Length ?? 0;
        }
    }

    /// <summary>
    /// Static utility methods and such for the Enum type.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Checks to see if the given value is a defined value of <paramref name="e"/>.
        /// </summary>
        /// <param name="e">The <see cref="Enum" /> value to extend.</param>
        /// <returns>True if the enum <paramref name="e"/> is a valid member.</returns>
        [Obsolete("Use one of the overloads of EnumEx.IsDefinedValue")]
        public static bool IsDefinedEnumValue(this Enum e)
        {
            return EnumEx.IsDefinedValue(e);
        }

        /// <summary>
        /// Given an <see cref="Enum" />, gets a custom attribute attach to it.
        /// </summary>
        /// <typeparam name="T">The type attribute to get.</typeparam>
        /// <param name="e">The <see cref="Enum" /> value containing the attribute.</param>
        /// <param name="throwIfNotFound">Specify whether or not to throw an exception when no corresponding attribute is found.</param>
        /// <returns>Returns an instance of type T.</returns>
        /// <exception cref="ArgumentException">If the member specified by the passed <see cref="Enum"/> is not found and <paramref name="throwIfNotFound"/> is true.</exception>
        public static T GetAttribute<T>(this Enum e, bool throwIfNotFound = false)
            where T : Attribute
        {
            try
            {
                Type type = e.GetType();
                string value = e.ToString();
                FieldInfo field = type.GetField(value);

                if (field == null)
                {
                    throw new ArgumentException(
                        "Invalid enum member. Unable to find enum member '" + value + "' in '" + type.FullName + "'.",
                        nameof(e));
                }

                return field.GetCustomAttribute<T>();
            }
            catch (Exception)
            {
                if (throwIfNotFound)
                {
                    throw;
                }
                return default(T);
            }
        }

        /// <summary>
        /// Given an <see cref="Enum" />, gets a custom attribute of type <see cref="DescriptionAttribute"/>.
        /// </summary>
        /// <param name="e">The <see cref="Enum" /> value containing the attribute.</param>
        /// <param name="throwIfNotFound">Specify whether or not to throw an exception when no corresponding attribute is found.</param>
        /// <returns>Returns the description text of the <see cref="DescriptionAttribute"/>.</returns>
        /// <exception cref="ArgumentException">If the member specified by the passed <see cref="Enum"/> is not found and <paramref name="throwIfNotFound"/> is true.</exception>
        public static string GetDescription(this Enum e, bool throwIfNotFound = false)
        {
            try
            {
                DescriptionAttribute attrib = e.GetAttribute<DescriptionAttribute>(throwIfNotFound);
                if (attrib == null)
                {
                    throw new InvalidOperationException("DescriptionAttribute not defined on enum member.");
                }
                return attrib.Description;
            }
            catch (Exception)
            {
                if (throwIfNotFound)
                {
                    throw;
                }
                return null;
            }
        }
    }
}
