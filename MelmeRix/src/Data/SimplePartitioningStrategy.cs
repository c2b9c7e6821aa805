/*
 * Splits indexes into pages of a fixed size, ten by default.
 */
namespace MelmeRix.Data
{
  internal class SimplePartitioningStrategy : PartitioningStrategy
  {
    private readonly int _PageSize;

    public SimplePartitioningStrategy( int pageSize = 10 ) { this._PageSize = pageSize; }

    public override PageDescription GetPartitionInfo( int index )
    {
      // Integer division rounds down: index 23 gives start 20 and length 10.
      return new PageDescription( ( index / _PageSize ) * _PageSize, this._PageSize );
    }
  }
}
