/*
 * An event handler for events with arguments of type TArgs that holds its listener weakly.
 */
namespace MelmeRix.Events
{
	public interface IWeakEventHandler<TArgs>
	{
	}
}
