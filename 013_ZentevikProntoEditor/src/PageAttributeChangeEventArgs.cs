namespace Zentevik.Pronto.Editor
{
  /// <summary>
  /// Represents the attribute changes in a Page.
  /// </summary>
  public class PageAttributeChangeEventArgs : System.EventArgs
  {
    #region Enumerations

    /// <summary>
    /// Defines flags of the Page that have changed.
    /// </summary>
    [System.Flags]
    public enum ChangeFlags : short
    {
      /// <summary>
      /// Each flag occupies its own bit, so several flags can be combined in a single value.
      /// </summary>
      NoChange = 0x0000,
      Visibility = 0x0001,
      Name = 0x0002,
      ProntoScriptName = 0x0004,
      ProntoScript = 0x0008,
      ProntoScriptRepeatInterval = 0x0010,
      Lock = 0x0020,
      /// <summary>
      /// Because the bits do not overlap, the sum equals a bitwise OR: 0x01+0x02+0x04+0x08+0x20 =
      /// 0x2F. ProntoScriptRepeatInterval (0x10) is not part of this value.
      /// </summary>
      AllNew = Visibility + Name + ProntoScriptName + ProntoScript + Lock
    }
    #endregion Enumerations

    #region Member Data

    /// <summary>
    /// Describes what has changed.
    /// </summary>
    public ChangeFlags WhatChanged;

    /// <summary>
    /// Event Initiator.
    /// </summary>
    public object Initiator;

    #endregion Member Data

    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="PageAttributeChangeEventArgs"/> class.
    /// </summary>
    /// <param name="change">The type of attribute change that occured.</param>
    public PageAttributeChangeEventArgs(PageAttributeChangeEventArgs.ChangeFlags change)
    {
      // Initiator is not set here and stays null until the caller assigns it.
      WhatChanged = change;
    }

    #endregion Construction and Destruction

    #region Accessors

    /// <summary>
    /// Gets a value indicating whether visibility changed.
    /// </summary>
    /// <value><c>true</c> if visibility changed; otherwise, <c>false</c>.</value>
    public bool VisibilityChanged
    {
      get
      {
        // Each accessor tests a single bit, so it is also true when other flags are set together
        // with it.
        return ((WhatChanged & ChangeFlags.Visibility) == ChangeFlags.Visibility);
      }
    }

    /// <summary>
    /// Gets a value indicating whether name changed.
    /// </summary>
    /// <value><c>true</c> if name changed; otherwise, <c>false</c>.</value>
    public bool NameChanged
    {
      get
      {
        return ((WhatChanged & ChangeFlags.Name) == ChangeFlags.Name);
      }
    }

    /// <summary>
    /// Gets a value indicating whether ProntoScriptName changed.
    /// </summary>
    /// <value><c>true</c> if ProntoScriptName changed; otherwise, <c>false</c>.</value>
    public bool ProntoScriptNameChanged
    {
      get
      {
        return ((WhatChanged & ChangeFlags.ProntoScriptName) == ChangeFlags.ProntoScriptName);
      }
    }

    /// <summary>
    /// Gets a value indicating whether ProntoScript changed.
    /// </summary>
    /// <value><c>true</c> if ProntoScript changed; otherwise, <c>false</c>.</value>
    public bool ProntoScriptChanged
    {
      get
      {
        return ((WhatChanged & ChangeFlags.ProntoScript) == ChangeFlags.ProntoScript);
      }
    }

    /// <summary>
    /// Gets a value indicating whether Lock mechanism changed.
    /// </summary>
    /// <value><c>true</c> if the Lock mechanism changed; otherwise, <c>false</c>.</value>
    public bool LockChanged
    {
      get
      {
        return ((WhatChanged & ChangeFlags.Lock) == ChangeFlags.Lock);
      }
    }

    /// <summary>
    /// Gets a value indicating whether the operation repeat interval changed.
    /// </summary>
    /// <value></value>
    public bool ProntoScriptRepeatIntervalChanged
    {
      get
      {
        return ((WhatChanged & ChangeFlags.ProntoScriptRepeatInterval) == ChangeFlags.ProntoScriptRepeatInterval);
      }
    }

    #endregion Accessors
  }
}
