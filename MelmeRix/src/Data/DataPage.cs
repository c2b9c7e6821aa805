using System.Collections.Generic;
using System.Runtime.Serialization;

using MelmeRix.Validation;

namespace MelmeRix.Data
{
  /// <summary>Envelope for a page of data.</summary>
  /// <typeparam name="T">Type of the content.</typeparam>
  [DataContract( Name = "Page", Namespace = "http://schemas.melmerix.com/data/v2" )]
  public class DataPage<T>
  {

    #region Constructors

    /// <summary>Initializes a new instance of the <see cref="DataPage{T}"/> class.</summary>
    public DataPage() { }

    /// <summary>Initializes a new instance of the <see cref="DataPage{T}"/> class.</summary>
    /// <param name="totalCount">The total count.</param>
    /// <param name="data">The data.</param>
    public DataPage( int totalCount, IEnumerable<T> data )
    {
      ArgumentValidation.VerifyGreaterThanOrEquals( totalCount, 0, nameof( totalCount ) );

      TotalCount = totalCount;
      Data = data;
    }

    #endregion Constructors

    #region Fields And Properties

    private int _TotalCount;

    /// <summary>
    /// Gets or sets the total count.
    /// </summary>
    [DataMember( EmitDefaultValue = false )]
    public int TotalCount
    {
      get { return _TotalCount; }
      set
      {
        ArgumentValidation.VerifyGreaterThanOrEquals( value, 0, nameof( value ) );
        _TotalCount = value;
      }
    }

    /// <summary>
    /// Gets or sets the data.
    /// </summary>
    [DataMember( EmitDefaultValue = false )]
    public IEnumerable<T> Data { get; set; }

    #endregion Fields And Properties
  }
}
