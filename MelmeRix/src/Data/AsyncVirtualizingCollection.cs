/*
 * Shows a paged data source as a read-only list of placeholder items, one per index, whose
 * contents arrive asynchronously. Indexing or enumerating returns a Wrapper for each position.
 * Each Wrapper is created on first request and kept in _Wrappers. Reading Item on a wrapper that
 * has no data yet calls TryLoad. TryLoad asks the partitioning strategy for the page, awaits the
 * loader, sets Count from the reported total and passes each returned item to its wrapper. Change
 * events on the collection and on each wrapper keep bound views in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using JetBrains.Annotations;

using MelmeRix.Collections;
using MelmeRix.Linq;

namespace MelmeRix.Data
{
  public class AsyncVirtualizingCollection<T> : IList<IVirtualItem<T>>, IList, INotifyPropertyChanged, INotifyCollectionChanged where T : class
  {
    #region Fields And Properties

    /// <summary>
    /// A Count change larger than this raises one Reset event instead of one Add or Remove event
    /// per position.
    /// </summary>
    private const int _CountChangeCutoff = 22;

    /// <summary>
    /// Gets the page range to fetch and must return the source's total count plus that range's
    /// items in order.
    /// </summary>
    private readonly Func<PageDescription, Task<DataPage<T>>> _Loader;

    private readonly PartitioningStrategy _PartitioningStrategy;

    /// <summary>
    /// Looked up by Index, so each position has at most one wrapper. Entries are only ever added,
    /// so wrappers past a shrunken Count remain.
    /// </summary>
    private readonly DelegateKeyedCollection<int, Wrapper> _Wrappers;

    private bool _IsLoading;

    private int _Count;

    /// <summary>
    /// Ranges whose loads have started but not finished. They block duplicate requests and decide
    /// when IsLoading turns false.
    /// </summary>
    private readonly List<PageDescription> _CurrentlyLoadingChunks;

    #endregion Fields And Properties

    #region Constructors

    public AsyncVirtualizingCollection( Func<PageDescription, Task<DataPage<T>>> loader, PartitioningStrategy partitioningStrategy = null )
    {
      _Loader = loader;
      _PartitioningStrategy = partitioningStrategy ?? PartitioningStrategy.Create();
      _Wrappers = new DelegateKeyedCollection<int, Wrapper>( w => w.Index );
      _CurrentlyLoadingChunks = new List<PageDescription>();

      // TryLoad runs synchronously up to its await, so page 0 is already registered as loading
      // when the constructor returns. Loader failures are absorbed inside TryLoad rather than
      // thrown here.
      TryLoad( 0 );
    }

    #endregion Constructors

    #region Implementation of IEnumerable<IVirtualItem<T>>

    /// <inheritdoc />
    public IEnumerator<IVirtualItem<T>> GetEnumerator()
    {
      // Creates wrappers without reading their Item, so enumerating starts no loads. Before the
      // first page arrives Count is 0, so nothing is yielded.
      for ( var i = 0 ; i < _Count ; i++ )
        yield return GetWrapper( i );
    }

    #endregion

    #region Implementation of IEnumerable

    /// <inheritdoc />
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

    #endregion

    #region Implementation of ICollection<IVirtualItem<T>>

    /// <inheritdoc />
    void ICollection<IVirtualItem<T>>.Add( IVirtualItem<T> item ) { throw new NotSupportedException(); }

    /// <inheritdoc />
    int IList.Add( object value ) { throw new NotSupportedException(); }

    /// <inheritdoc />
    bool IList.Contains( object value ) { return ( (ICollection<IVirtualItem<T>>)this ).Contains( value as IVirtualItem<T> ); }

    void IList.Clear() => throw new NotSupportedException();

    /// <inheritdoc />
    void ICollection<IVirtualItem<T>>.Clear() { throw new NotSupportedException(); }

    /// <inheritdoc />
    int IList.IndexOf( object value ) { return ( (IList<IVirtualItem<T>>)this ).IndexOf( value as IVirtualItem<T> ); }

    /// <inheritdoc />
    void IList.Insert( int index, object value ) { throw new NotSupportedException(); }

    /// <inheritdoc />
    void IList.Remove( object value ) { throw new NotSupportedException(); }

    /// <inheritdoc />
    bool ICollection<IVirtualItem<T>>.Contains( IVirtualItem<T> item ) { return _Wrappers.Contains<IVirtualItem<T>>( item ); }

    /// <inheritdoc />
    void ICollection<IVirtualItem<T>>.CopyTo( IVirtualItem<T>[] array, int arrayIndex ) { throw new NotSupportedException(); }

    /// <inheritdoc />
    bool ICollection<IVirtualItem<T>>.Remove( IVirtualItem<T> item ) { throw new NotSupportedException(); }

    /// <inheritdoc />
    void ICollection.CopyTo( Array array, int index ) { throw new NotSupportedException(); }

    /// <inheritdoc />
    object ICollection.SyncRoot { get; } = new object();

    /// <inheritdoc />
    bool ICollection.IsSynchronized => false;

    /// <inheritdoc />
    bool IList.IsReadOnly => true;

    /// <inheritdoc />
    bool ICollection<IVirtualItem<T>>.IsReadOnly => true;

    /// <inheritdoc />
    bool IList.IsFixedSize => false;

    #endregion Implementation of ICollection<IVirtualItem<T>>

    #region Implementation of IList<IVirtualItem<T>>

    /// <inheritdoc />
    int IList<IVirtualItem<T>>.IndexOf( IVirtualItem<T> item ) { return _Wrappers.Contains<IVirtualItem<T>>( item ) ? item.Index : -1; }

    /// <inheritdoc />
    void IList<IVirtualItem<T>>.Insert( int index, IVirtualItem<T> item ) { throw new NotSupportedException(); }

    /// <inheritdoc />
    void IList.RemoveAt( int index ) { throw new NotSupportedException(); }

    /// <inheritdoc />
    void IList<IVirtualItem<T>>.RemoveAt( int index ) { throw new NotSupportedException(); }

    /// <inheritdoc />
    object IList.this[ int index ] { get { return this[ index ]; } set { throw new NotSupportedException(); } }

    #endregion Implementation of IList<IVirtualItem<T>>

    #region Public

    public int Count
    {
      get { return _Count; }
      private set
      {
        // An unchanged total returns early, so reloading pages with the same total raises no
        // events.
        if ( value == _Count )
          return;

        var oldValue = _Count;
        _Count = value;
        OnPropertyChanged();

        var countChange = Math.Abs( _Count - oldValue );

        // Going from 0 to 100 is a change of 100, which is above 22, so views get a single Reset
        // and re-read the list.
        if ( countChange > _CountChangeCutoff )
        {
          OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
          return;
        }

        if ( _Count > oldValue )
        {
          // Growth from 10 to 15 raises five Add events for indices 10 to 14, and each creates the
          // wrapper it reports.
          for ( var i = oldValue ; i < _Count ; i++ )
          {
            OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add,
                                                                       GetWrapper( i ),
                                                                       i ) );
          }

          return;
        }

        if ( oldValue > _Count )
        {
          // Removals are reported from the highest index down, so each reported index is still
          // valid when the view applies it.
          for ( var i = oldValue - 1 ; i >= _Count ; i-- )
          {
            OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Remove,
                                                                       GetWrapper( i ),
                                                                       i ) );
          }
        }
      }
    }

    public IVirtualItem<T> this[ int index ]
    {
      // There is no check against Count: any index, even a negative one or one past the end, gets
      // a wrapper created and stored.
      get { return GetWrapper( index ); }
      set { throw new NotSupportedException(); }
    }

    #endregion

    #region Private

    private Wrapper GetWrapper( int index )
    {
      EnsureWrapper( index );

      return _Wrappers[ index ];
    }

    private void EnsureWrapper( int index )
    {
      if ( _Wrappers.Contains( index ) )
        return;

      _Wrappers.Add( new Wrapper( this, index ) );
    }

    #endregion Private

    #region Events And Methods

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged( [CallerMemberName] string propertyName = null )
    {
      PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
    }

    #endregion Events And Methods

    #region INotifyCollectionChanged Implementation

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    protected void OnCollectionChanged( NotifyCollectionChangedEventArgs e )
    {
      CollectionChanged?.Invoke( this, e );
    }

    #endregion INotifyCollectionChanged Implementation

    #region Loading

    /// <summary>
    /// Because this is async void, callers cannot await it, and the Item getter returns
    /// immediately.
    /// </summary>
    private async void TryLoad( int index )
    {
      // Drops a request whose index lies inside a page already in flight, so all wrappers of one
      // page together trigger one load. Length is nullable; a null Length makes the lifted
      // comparison false.
      if ( _CurrentlyLoadingChunks.Any( c => c.StartOffset <= index 
                                             && index < c.StartOffset + c.Length ) )
        return;

      // The guard raises the IsLoading notification only when it flips on, not for each
      // overlapping load.
      if ( !IsLoading )
        IsLoading = true;

      // With the default strategy, index 23 maps to the range that starts at 20 and is 10 long.
      var chunk = _PartitioningStrategy.GetPartitionInfo( index );

      // The range is registered before the await, so requests made while the loader runs see it as
      // in flight.
      _CurrentlyLoadingChunks.Add( chunk );

      Trace.WriteLine( "VirtualizingCollection loading range [" + chunk.StartOffset + "," + ( chunk.StartOffset + chunk.Length ) + "), Thread Id " + Thread.CurrentThread.ManagedThreadId );

      try
      {
        var data = await _Loader( chunk );

        // The strategy receives the total before Count changes, so it has the new total if a
        // change handler requests another page.
        _PartitioningStrategy.UpdateTotalCount( data.TotalCount );
        // This may raise Add, Remove or Reset events before the page's items are handed out.
        Count = data.TotalCount;

        var items = data.Data.ToArray();

        // Stops at the page length or at Count, whichever comes first. With a total of 23 and the
        // page starting at 20, only indices 20, 21 and 22 receive items.
        for ( var i = 0 ; i < chunk.Length && i + chunk.StartOffset < _Count ; i++ )
          GetWrapper( i + chunk.StartOffset ).ReceiveItem( items[ i ] );
      }
      catch ( Exception )
      {
        // the page stays unloaded; reading one of its items loads it again
      }
      finally
      {
        // Runs whether the loader succeeded or threw, so the range never stays marked as in
        // flight.
        _CurrentlyLoadingChunks.Remove( chunk );

        if ( !_CurrentlyLoadingChunks.Any() )
          IsLoading = false;
      }
    }

    /// <summary>
    /// Raises PropertyChanged on every assignment. TryLoad sets it true when a load starts while
    /// idle and false when the last load ends.
    /// </summary>
    public bool IsLoading
    {
      get { return _IsLoading; }
      private set
      {
        _IsLoading = value;
        OnPropertyChanged();
      }
    }

    #endregion Loading

    #region Wrapper

    /// <summary>
    /// Placeholder for one index. It holds the item once its page arrives and notifies on Item and
    /// IsLoaded. Equality and hash code use only the index.
    /// </summary>
    private sealed class Wrapper
      : IVirtualItem<T>
        , INotifyPropertyChanged
        , IEquatable<Wrapper>
    {

      #region Fields And Properties

      private readonly AsyncVirtualizingCollection<T> _ParentCollection;

      private readonly int _Index;

      private T _Item;

      private bool _IsLoaded;

      #endregion Fields And Properties

      #region Constructors

      public Wrapper(
        AsyncVirtualizingCollection<T> parentCollection,
        int index )
      {
        _ParentCollection = parentCollection;
        _Index = index;
      }

      #endregion Constructors

      #region Implementation of INotifyPropertyChanged

      /// <inheritdoc />
      public event PropertyChangedEventHandler PropertyChanged;

      [NotifyPropertyChangedInvocator]
      private void OnPropertyChanged( [CallerMemberName] string propertyName = null )
      {
        PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
      }

      #endregion Implementation of INotifyPropertyChanged

      #region Implementation of IVirtualItem<out T>
      
      /// <inheritdoc />
      public int Index => _Index;

      /// <inheritdoc />
      public T Item
      {
        get
        {
          // Each read while unloaded calls TryLoad, and repeats for a page already in flight are
          // dropped there. The getter returns null until the item is delivered; the Item
          // notification then prompts bindings to read again.
          if ( !_IsLoaded )
            _ParentCollection.TryLoad( _Index );
          return _Item;
        }
        private set
        {
          _Item = value;
          OnPropertyChanged();
        }
      }

      /// <inheritdoc />
      public bool IsLoaded
      {
        get { return _IsLoaded; }
        private set
        {
          _IsLoaded = value;
          OnPropertyChanged();
        }
      }

      #endregion Implementation of IVirtualItem<out T>

      /// <summary>
      /// Sets Item before IsLoaded, so a handler of the IsLoaded notification already sees the
      /// item. After this, reads no longer start loads.
      /// </summary>
      internal void ReceiveItem( T item )
      {
        Item = item;
        IsLoaded = true;
      }

      #region Overrides of Object

      /// <inheritdoc />
      public bool Equals( Wrapper other )
      {
        if ( (object)other == null )
          return false;

        if ( ReferenceEquals( this, other ) )
          return true;

        // Wrappers with equal indexes are equal; the parent collection is not compared.
        return _Index == other._Index;
      }

      /// <inheritdoc />
      public override bool Equals( object obj )
      {
        if ( obj == null )
          return false;

        if ( ReferenceEquals( this, obj ) )
          return true;

        if ( obj.GetType() != GetType() )
          return false;

        return Equals( (Wrapper)obj );
      }

      /// <inheritdoc />
      public override int GetHashCode() { return _Index; }

      /// <inheritdoc />
      public static bool operator ==( Wrapper left, Wrapper right ) { return Equals( left, right ); }

      /// <inheritdoc />
      public static bool operator !=( Wrapper left, Wrapper right ) { return !Equals( left, right ); }

      #endregion Overrides of Object
    }

    #endregion Wrapper

  }
}
