/*
 * A read-only view of a set of named switches; a flag never set reads false.
 */
namespace MelmeRix.Collections.Specialized
{
	public interface IReadOnlyFlags<T>
	{
		bool this[T flag] { get; }
	}
}
