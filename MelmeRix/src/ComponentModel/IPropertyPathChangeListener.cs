/*
 * Receives Changed, with a tag object, when a property path changes.
 */
namespace MelmeRix.ComponentModel
{
    public interface IPropertyPathChangeListener
    {
        void Changed(object tag);
    }
}
