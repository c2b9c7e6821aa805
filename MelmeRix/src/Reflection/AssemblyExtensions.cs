/*
 * Reads descriptive attributes from an assembly's metadata, and also reads the version resource of
 * the file it was loaded from. Each attribute reader checks its argument through
 * ArgumentValidation, then fetches one attribute with GetCustomAttribute. When that attribute is
 * absent, the reader returns the caller's default, which is an empty string unless one is given.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using MelmeRix.Validation;

namespace MelmeRix.Reflection
{
    public static class AssemblyExtensions
    {
        /// <summary>
        /// The default applies only when the attribute is missing. With no AssemblyTitleAttribute,
        /// GetTitleOrDefault("App") returns "App". An attribute whose title is empty returns ""
        /// instead.
        /// </summary>
        public static string GetTitleOrDefault(this Assembly assembly, string defaultValue = "")
        {
            ArgumentValidation.VerifyNotNull(assembly, "assembly");
            var attrib = assembly.GetCustomAttribute<AssemblyTitleAttribute>();
            return attrib == null ? defaultValue : attrib.Title;
        }

        public static string GetDescriptionOrDefault(this Assembly assembly, string defaultValue = "")
        {
            ArgumentValidation.VerifyNotNull(assembly, "assembly");
            var attrib = assembly.GetCustomAttribute<AssemblyDescriptionAttribute>();
            return attrib == null ? defaultValue : attrib.Description;
        }

        public static string GetConfigurationOrDefault(this Assembly assembly, string defaultValue = "")
        {
            ArgumentValidation.VerifyNotNull(assembly, "assembly");
            var attrib = assembly.GetCustomAttribute<AssemblyConfigurationAttribute>();
            return attrib == null ? defaultValue : attrib.Configuration;
        }

        public static string GetCompanyOrDefault(this Assembly assembly, string defaultValue = "")
        {
            ArgumentValidation.VerifyNotNull(assembly, "assembly");
            var attrib = assembly.GetCustomAttribute<AssemblyCompanyAttribute>();
            return attrib == null ? defaultValue : attrib.Company;
        }

        public static string GetProductOrDefault(this Assembly assembly, string defaultValue = "")
        {
            ArgumentValidation.VerifyNotNull(assembly, "assembly");
            var attrib = assembly.GetCustomAttribute<AssemblyProductAttribute>();
            return attrib == null ? defaultValue : attrib.Product;
        }

        public static string GetCopyrightOrDefault(this Assembly assembly, string defaultValue = "")
        {
            ArgumentValidation.VerifyNotNull(assembly, "assembly");
            var attrib = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>();
            return attrib == null ? defaultValue : attrib.Copyright;
        }

        public static string GetTrademarkOrDefault(this Assembly assembly, string defaultValue = "")
        {
            ArgumentValidation.VerifyNotNull(assembly, "assembly");
            var attrib = assembly.GetCustomAttribute<AssemblyTrademarkAttribute>();
            return attrib == null ? defaultValue : attrib.Trademark;
        }

        /// <summary>
        /// An assembly that declares AssemblyCultureAttribute with an empty string gets that empty
        /// string back, not the default.
        /// </summary>
        public static string GetCultureOrDefault(this Assembly assembly, string defaultValue = "")
        {
            ArgumentValidation.VerifyNotNull(assembly, "assembly");
            var attrib = assembly.GetCustomAttribute<AssemblyCultureAttribute>();
            return attrib == null ? defaultValue : attrib.Culture;
        }

        /// <summary>
        /// Reads from the file on disk, not from attributes, so it depends on Location naming a
        /// file. Assemblies loaded from bytes, as EmbeddedReferenceManager does, have an empty
        /// Location.
        /// </summary>
        public static FileVersionInfo GetFileVersionInfo(this Assembly assembly)
        {
            return FileVersionInfo.GetVersionInfo(assembly.Location);
        }
    }
}
