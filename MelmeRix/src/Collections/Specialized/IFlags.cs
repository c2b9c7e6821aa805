/*
 * A set of named switches; a flag never set reads false.
 */
namespace MelmeRix.Collections.Specialized
{
	public interface IFlags<T>
	{
		bool this[T flag] { get; set; }
	}
}
