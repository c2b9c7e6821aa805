/*
 * An event handler that holds its listener weakly.
 */
namespace MelmeRix.Events
{
	public interface IWeakEventHandler
	{
	}
}
