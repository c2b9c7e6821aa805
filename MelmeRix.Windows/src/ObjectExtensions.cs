namespace MelmeRix.Windows
{
	public static class ObjectExtensions
	{
		/// <summary>Returns the value as <typeparamref name="T"/> when it is one, otherwise the fallback.</summary>
		public static T As<T>(this object value, T fallback) => value.OnlyIfIsOfType<T, T>(x => x, fallback);
	}
}
