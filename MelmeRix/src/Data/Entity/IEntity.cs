/*
 * Exposes an entity's original property values in a dictionary keyed by name.
 */
namespace MelmeRix.Data.Entity
{
    using System.Collections.Generic;

    public interface IEntity
    {
        IDictionary<string, object> OriginalValues { get; }
    }
}
