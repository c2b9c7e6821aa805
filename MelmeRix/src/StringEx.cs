/*
 * Converts byte sequences to and from hex or Base64 text, hashes strings with MD5, and fills named
 * placeholders such as "{Name}" or "{Items[0].Id:N2}" from a dictionary or an object. Both named
 * formatters rewrite a named format into an ordinary composite format string once and cache the
 * result. They then call String.Format with the shared format provider and an argument array whose
 * order matches the indices written into that format. The dictionary path looks each value up by
 * key, while the object path compiles one expression-tree getter per distinct member path.
 * NamedFormatObject reaches the object formatter through reflection, so the formatter is closed
 * over the object's runtime type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using MelmeRix.Collections;
using MelmeRix.Validation;
using System.Security.Cryptography;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

namespace MelmeRix
{
    public static class StringEx
    {
        /// <summary>
        /// Shared by both named formatters and passed to every String.Format call they make.
        /// </summary>
        private static readonly IFormatProvider __CoalesceNullAndStringNullOrWhitespaceFormatProvider =
            new CoalesceNullAndStringNullOrWhitespaceFormatProvider();

        /// <summary>
        /// Matches each brace placeholder; the lazy arg group stops at the first colon or closing
        /// brace, so "{Total:N2}" captures "Total" and leaves ":N2" in place as the format spec.
        /// </summary>
        private static readonly Regex __ArgParser = new Regex(@"\{(?<arg>.+?)(\:.+?)?\}", RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);

        /// <summary>
        /// Accepts a dotted member path whose segments are letters, digits or underscores, each
        /// optionally followed by a bracketed integer; "Items[2].Name" yields the captures
        /// "Items[2]" and "Name" in the repeated mem group, and surrounding whitespace is ignored.
        /// </summary>
        private static readonly Regex __MemberParser = new Regex(@"^\s*((?<mem>[_A-Za-z0-9]+(?<indexed>\[\d+\])?)(\.)?)+\s*$",
           RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);

        /// <summary>
        /// Used when one name resolves to several members and an index follows, so that a field or
        /// property of list type is preferred.
        /// </summary>
        private static readonly Type __TypeOfIList = typeof(IList);
        private static readonly Type __TypeOfIListGeneric = typeof(IList<>);

        public static string BytesToHexString(IEnumerable<byte> bytes)
        {
            ArgumentValidation.VerifyNotNull(bytes, "bytes");

            // A byte array is passed straight through; any other sequence is first materialized
            // with ToArray.
            return new SoapHexBinary((bytes as byte[]) ?? bytes.ToArray()).ToString();
        }

        public static string ToHexString(this IEnumerable<byte> bytes)
        {
            return BytesToHexString(bytes);
        }

        public static byte[] HexStringToBytes(string value)
        {
            ArgumentValidation.VerifyNotNullOrWhiteSpace(value, "value");
            // SoapHexBinary does the decoding, so its rules on accepted characters and length
            // apply.
            return SoapHexBinary.Parse(value).Value;
        }

        public static string ToBase64String(this IEnumerable<byte> bytes)
        {
            ArgumentValidation.VerifyNotNull(bytes, "bytes");
            return Convert.ToBase64String((bytes as byte[]) ?? bytes.ToArray());
        }
        /// <summary>
        /// Encodes the input as UTF-16 little-endian (Encoding.Unicode) unless another encoding is
        /// given, so the same text hashed under a different encoding gives a different digest.
        /// </summary>
        public static string Md5HashAndGetHexString(string input, Encoding encoding = null)
        {
            if (encoding == null)
            {
                encoding = Encoding.Unicode;
            }
            var inputBytes = encoding.GetBytes(input);

            return BytesToHexString(MD5.Create().ComputeHash(inputBytes));
        }

        public static string Md5HashAndGetBase64String(string input, Encoding encoding = null)
        {
            if (encoding == null)
            {
                encoding = Encoding.Unicode;
            }
            var inputBytes = encoding.GetBytes(input);

            return Convert.ToBase64String(MD5.Create().ComputeHash(inputBytes));
        }

        public static string Md5HashAndGetFileSystemFriendlyBase64String(string input, Encoding encoding = null)
        {
            if (encoding == null)
            {
                encoding = Encoding.Unicode;
            }
            var inputBytes = encoding.GetBytes(input);

            // An MD5 digest is 16 bytes, which Base64 writes as 22 characters plus "==" padding;
            // dropping the padding and mapping '+' to '-' and '/' to '_' leaves 22 characters with
            // no path separators.
            return (new StringBuilder(Convert.ToBase64String(MD5.Create().ComputeHash(inputBytes)))).Replace("=", "").Replace('+', '-').Replace('/', '_').ToString();
        }

        public static string NamedFormatDictionary(string format, IDictionary<string, object> dictionary)
        {
            ArgumentValidation.VerifyNotNull(format, "format");
            ArgumentValidation.VerifyNotNull(dictionary, "dictionary");

            return DictionaryNamedStringFormatter.Format(format, dictionary);
        }

        public static string NamedFormatObject(string format, object obj)
        {
            ArgumentValidation.VerifyNotNull(format, "format");
            ArgumentValidation.VerifyNotNull(obj, "obj");

            // The runtime type, not the static type object, is needed so the generic formatter can
            // resolve member paths on the actual class.
            Type objType = obj.GetType();

            // Closes ObjectNamedStringFormatter over that type and invokes its static Format;
            // exceptions thrown inside reach the caller wrapped in TargetInvocationException.
            return
                typeof(ObjectNamedStringFormatter<>).MakeGenericType(objType).GetMethod("Format",
                    BindingFlags.Static | BindingFlags.Public).Invoke(null, new[] { format, obj }) as string;
        }

        /// <summary>
        /// Resolves member paths against the compile-time type T, so members that exist only on a
        /// derived runtime type cannot be named here.
        /// </summary>
        public static string NamedFormat<T>(string format, T obj)
        {
            return ObjectNamedStringFormatter<T>.Format(format, obj);
        }

        /// <summary>
        /// Formats by dictionary key, keeping one compiled FormatInfo per distinct format string.
        /// </summary>
        private static class DictionaryNamedStringFormatter
        {
            private static readonly WeakKeyDictionary<string, FormatInfo> _CompiledFormats = new WeakKeyDictionary<string, FormatInfo>();

            public static string Format(string format, IDictionary<string, object> dictionary)
            {
                ArgumentValidation.VerifyNotNullOrWhiteSpace(format, "format");
                ArgumentValidation.VerifyNotNull(dictionary, "dictionary");

                FormatInfo compiledInfo;

                // Compilation happens only on a cache miss; later calls with the same format reuse
                // the rewritten format and its name list.
                if (!_CompiledFormats.TryGetValue(format, out compiledInfo))
                {
                    _CompiledFormats[format] = compiledInfo = FormatInfo.Compile(format);
                }

                // Each name in IndexedEntries is read through the dictionary's indexer, so its
                // position in the argument array matches the number written into the compiled
                // format.
                return String.Format(__CoalesceNullAndStringNullOrWhitespaceFormatProvider,
                    compiledInfo.CompiledFormat, compiledInfo.IndexedEntries.Select(x => dictionary[x]).ToArray());
            }

            /// <summary>
            /// Holds a named format rewritten into positional form, plus the names in the order of
            /// their new indices.
            /// </summary>
            private class FormatInfo
            {
                public readonly string CompiledFormat;
                public readonly string[] IndexedEntries;

                private FormatInfo(string compiledFormat, string[] indexedEntries)
                {
                    CompiledFormat = compiledFormat;
                    IndexedEntries = indexedEntries;
                }

                public static FormatInfo Compile(string namedFormat)
                {
                    StringBuilder builder = new StringBuilder(namedFormat);

                    // Groups placeholder names by text in order of first appearance, so a repeated
                    // name shares one index; each group keeps every occurrence's Group, whose
                    // Index and Length cover only the name, not the braces or the format spec.
                    var argSets =
                       (__ArgParser.Matches(namedFormat).Cast<Match>().Select(x => x.Groups["arg"])
                           .Where(x => x.Success).GroupBy(x => x.Value)
                           .Select(
                                g => new Tuple<string, Group[]>(g.Key,
                                    g.ToArray()))).ToArray();

                    // Replaces each name with its group position, working from the last occurrence
                    // backwards so that changing the text length never shifts the offsets of
                    // occurrences not yet replaced; "{b} {a} {b:N2}" becomes "{0} {1} {0:N2}" with
                    // entries ["b","a"].
                    foreach (
                        var changeGroup in
                            argSets.SelectMany((tup, i) => tup.Item2.Select(y => new Tuple<Group, int>(y, i)))
                                .OrderByDescending(x => x.Item1.Index))
                    {
                        builder.Remove(changeGroup.Item1.Index, changeGroup.Item1.Length);
                        builder.Insert(changeGroup.Item1.Index, changeGroup.Item2);
                    }

                    string[] indexedEntries = argSets.Select(tup => tup.Item1).ToArray();

                    return new FormatInfo(builder.ToString(), indexedEntries);
                }
            }
        }

        /// <summary>
        /// Formats by member path; T fixes the type at which paths start, and each closed generic
        /// type has its own cache.
        /// </summary>
        private static class ObjectNamedStringFormatter<T>
        {
            /// <summary>
            /// The cache key pairs the format with the object's runtime type, so one format used
            /// with several runtime types is compiled once per type.
            /// </summary>
            private static readonly WeakKeyDictionary<Tuple<string, Type>, FormatInfo> _CompiledFormats =
                new WeakKeyDictionary<Tuple<string, Type>, FormatInfo>();

            public static string Format(string format, T obj)
            {
                ArgumentValidation.VerifyNotNullOrWhiteSpace(format, "format");
                ArgumentValidation.VerifyGenericNotNull(obj, "obj");

                var objType = obj.GetType();

                var compiledKey = new Tuple<string, Type>(format, objType);

                FormatInfo compiledInfo;

                if (!_CompiledFormats.TryGetValue(compiledKey, out compiledInfo))
                {
                    _CompiledFormats[compiledKey] = compiledInfo = FormatInfo.Compile(format);
                }

                // Calls every getter on obj in index order to build the argument array.
                return String.Format(__CoalesceNullAndStringNullOrWhitespaceFormatProvider,
                    compiledInfo.CompiledFormat,
                    compiledInfo.IndexedMemberGetters.Select(x => x(obj)).ToArray());
            }

            private class FormatInfo
            {
                public readonly string CompiledFormat;
                public readonly Func<T, object>[] IndexedMemberGetters;

                private FormatInfo(string compiledFormat, Func<T, object>[] indexedMemberGetters)
                {
                    CompiledFormat = compiledFormat;
                    IndexedMemberGetters = indexedMemberGetters;
                }

                public static FormatInfo Compile(string namedFormat)
                {
                    StringBuilder builder = new StringBuilder(namedFormat);

                    var argSets =
                        (__ArgParser.Matches(namedFormat).Cast<Match>().Select(x => x.Groups["arg"])
                            .Where(x => x.Success).GroupBy(x => x.Value)
                            .Select(
                                g => new Tuple<string, Group[]>(g.Key,
                                    g.ToArray()))).ToArray();
                    // Uses the same backward rewrite as the dictionary formatter; here each
                    // distinct path becomes a compiled getter instead of a key.
                    foreach (
                        var changeGroup in
                            argSets.SelectMany((tup, i) => tup.Item2.Select(y => new Tuple<Group, int>(y, i)))
                                .OrderByDescending(x => x.Item1.Index))
                    {
                        builder.Remove(changeGroup.Item1.Index, changeGroup.Item1.Length);
                        builder.Insert(changeGroup.Item1.Index, changeGroup.Item2);
                    }

                    // One getter per distinct path, in the same order as the indices written into
                    // the format.
                    Func<T, object>[] indexedMemberGetters =
                        argSets.Select(tup => GenerateGetter(tup.Item1)).ToArray();

                    return new FormatInfo(builder.ToString(), indexedMemberGetters);
                }


                /// <summary>
                /// Builds and compiles a lambda of the form obj =&gt; (object)obj.A.B[n] by walking
                /// the path member by member, starting from the parameter.
                /// </summary>
                private static Func<T, object> GenerateGetter(string path)
                {
                    var parser = StringEx.__MemberParser.Match(path);
                    var parameter = Expression.Parameter(typeof(T), "obj");

                    Group group = parser.Groups["mem"];
                    // A path the member parser rejects, such as "a-b", has no mem captures and
                    // fails here.
                    if (!group.Success)
                    {
                        throw new ArgumentException("Unable to parse expression '" + path + "'");
                    }
                    Expression current = parameter;

                    foreach (Capture capture in group.Captures)
                    {
                        string name;
                        int index = 0;
                        bool isIndexed = false;

                        // A segment like "Items[3]" splits into the name "Items" and the index 3;
                        // a digit run beyond the Int32 range makes int.Parse throw.
                        int indexPosition = capture.Value.IndexOf('[');
                        if (indexPosition >= 0)
                        {
                            name = capture.Value.Substring(0, indexPosition);
                            index = int.Parse(capture.Value.Substring(indexPosition + 1, capture.Value.IndexOf(']') - indexPosition - 1));
                            isIndexed = true;
                        }
                        else
                        {
                            name = capture.Value;
                        }

                        // GetMember without binding flags finds public members only, and it can
                        // return several when the name is overloaded or shared.
                        var members = current.Type.GetMember(name);

                        if (members.Length == 0)
                        {
                            throw new ArgumentException("Unable to locate member '" + name + "' on type '" + current.Type.FullName + "' in expression '" + path + "'");
                        }

                        MemberInfo member = null;

                        // Only when an index follows and several members share the name does the
                        // search prefer one whose type is a list; if none matches, the first
                        // member is used, and reaching a member that is neither a field nor a
                        // property throws ArgumentOutOfRangeException.
                        if (members.Length > 1 & isIndexed)
                        {
                            member = members.FirstOrDefault(x =>
                            {
                                switch (x.MemberType)
                                {
                                    case MemberTypes.Field:
                                        var fInfo = (FieldInfo)x;

                                        return __TypeOfIList.IsAssignableFrom(fInfo.FieldType)
                                            || __TypeOfIListGeneric.IsAssignableFrom(fInfo.FieldType);
                                    case MemberTypes.Property:
                                        var pInfo = (PropertyInfo)x;

                                        return __TypeOfIList.IsAssignableFrom(pInfo.PropertyType)
                                            || __TypeOfIListGeneric.IsAssignableFrom(pInfo.PropertyType);
                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }
                            });
                        }

                        if (member == null)
                        {
                            member = members[0];
                        }

                        current = Expression.MakeMemberAccess(current, member);

                        // Arrays are indexed with ArrayIndex; other types use the first public
                        // property that takes index parameters, with the parsed integer as a
                        // constant argument.
                        if (isIndexed)
                        {
                            var indexerProperty = current.Type.GetProperties().FirstOrDefault(x => x.GetIndexParameters().Length != 0);

                            if (indexerProperty == null && !current.Type.IsArray)
                            {
                                throw new ArgumentException("Cannot find indexer on type '" + current.Type.FullName + "' in expression '" + path + "'");
                            }

                            current = current.Type.IsArray ? Expression.ArrayIndex(current, Expression.Constant(index)) : Expression.MakeIndex(current, indexerProperty, new[] { Expression.Constant(index) });
                        }
                    }

                    // Converting to object boxes value-type results, so every getter shares the
                    // signature Func<T, object>.
                    return Expression.Lambda<Func<T, object>>(Expression.Convert(current, typeof(object)), parameter).Compile();
                }
            }
        }
    }
}
