/*
 * Declares the collection-access kinds and a one-byte weekday set.
 */
namespace JetBrains.Annotations {
/// <seealso cref="CollectionAccessAttribute"/>
public enum CollectionAccessType
{
      None,
      PureAccess,
      ReadAccess,
      ModifyExistingContent,
      UpdatedContent,
}
}

namespace MelmeRix {
/// <summary>
/// Each day owns one bit, Sunday lowest, so days combine with OR; None means no days.
/// </summary>
public enum DayOfWeekFlags : byte
{
      None = 0x0,
      Sunday = 0x1,
      Monday = 0x2,
      Tuesday = 0x4,
      Wednesday = 0x8,
      Thursday = 0x10,
      Friday = 0x20,
      Saturday = 0x40
}
}
