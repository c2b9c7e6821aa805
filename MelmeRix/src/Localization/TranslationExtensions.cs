/*
 * Shorthand for reading a translation in the built-in Arabic or English language through its
 * indexer.
 */
namespace MelmeRix.Localization
{
	public static class TranslationExtensions
	{
		public static T Arabic<T>(this ITranslation<T> translation) { return translation[Language.BuiltIn.Arabic]; }
		public static T English<T>(this ITranslation<T> translation) { return translation[Language.BuiltIn.English]; }
	}
}
