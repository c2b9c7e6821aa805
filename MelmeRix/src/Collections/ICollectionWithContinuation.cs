/*
 * A collection loaded piece by piece; Current holds the items loaded so far.
 */
namespace MelmeRix.Collections
{
    using System.Collections;

    public interface ICollectionWithContinuation
    {
        IEnumerable Current { get; }
    }
}
