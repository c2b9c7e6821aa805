using System.Runtime.Serialization;

using MelmeRix.Validation;

namespace MelmeRix.Data
{
  /// <summary>
  /// Common Paging Envelope
  /// </summary>
  [DataContract( Name = "Paging", Namespace = "http://schemas.melmerix.com/data/v2" )]
  public class PageDescription
  {

    #region Constructors

    /// <summary>
    /// Constructor needed for serialization.
    /// </summary>
    public PageDescription() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="PageDescription"/> class.
    /// </summary>
    /// <param name="startOffset">Start offset (zero index)</param>
    /// <param name="length">Number of elements to return</param>
    public PageDescription( int startOffset, int length )
    {
      ArgumentValidation.VerifyGreaterThanOrEquals( startOffset, 0, nameof( startOffset ) );
      ArgumentValidation.VerifyGreaterThan( length, 0, nameof( length ) );

      StartOffset = startOffset;
      Length = length;
    }

    #endregion Constructors

    #region Fields And Properties

    private int _StartOffset;

    /// <summary>
    /// Zero index, inclusive
    /// </summary>
    [DataMember( EmitDefaultValue = false, Name = "Start" )]
    public int StartOffset
    {
      get { return _StartOffset; }
      set
      {
        ArgumentValidation.VerifyGreaterThanOrEquals( value, 0, nameof( value ) );
        _StartOffset = value;
      }
    }

    private int? _Length;

    /// <summary>
    /// Page size
    /// </summary>
    [DataMember( EmitDefaultValue = false, Name = "Length" )]
    public int? Length
    {
      get { return _Length; }
      set
      {
        if ( value.HasValue )
          ArgumentValidation.VerifyGreaterThan( value.Value, 0, nameof( value ) );
        _Length = value;
      }
    }

    #endregion Fields And Properties

  }
}
