/*
 * Base class that maps an item index to the page that loads it, and keeps the latest total count
 * for subclasses.
 */
namespace MelmeRix.Data
{
  public abstract class PartitioningStrategy
  {
    public abstract PageDescription GetPartitionInfo( int index );

    protected int TotalCount { get; private set; }

    public virtual void UpdateTotalCount( int newCount )
    {
      this.TotalCount = newCount;
    }

    internal static PartitioningStrategy Create() { return new SimplePartitioningStrategy(); }
  }
}
