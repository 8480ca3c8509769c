namespace Zentevik.Pronto.Editor
{
  /// <summary>
  /// Represents the attribute changes in a Panel.
  /// </summary>
  public class PanelAttributeChangeEventArgs : System.EventArgs
  {
    #region Enumerations

    /// <summary>
    /// Defines flags of the Panel that have changed.
    /// </summary>
    [System.Flags]
    public enum ChangeFlags : short
    {
      /// <summary>
      /// No change.
      /// </summary>
      NoChange = 0x0000,

      /// <summary>
      /// The back color changed.
      /// </summary>
      BackColor = 0x0001,

      /// <summary>
      /// The image changed.
      /// </summary>
      Image = 0x0002,

      /// <summary>
      /// The appearance of the panel changed.
      /// </summary>
      Appearance = BackColor + Image,

      /// <summary>
      /// The pronto script label changed.
      /// </summary>
      ProntoScriptName = 0x0004,

      /// <summary>
      /// All flags set.
      /// </summary>
      AllNew = BackColor + Image + ProntoScriptName,
    }

    #endregion Enumerations

    #region Member Data

    /// <summary>
    /// Describes what has changed.
    /// </summary>
    public ChangeFlags WhatChanged;

    /// <summary>
    /// Event initiator.
    /// </summary>
    public object Initiator;

    #endregion Member Data

    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="PanelAttributeChangeEventArgs"/> class.
    /// </summary>
    /// <param name="change">The change flags.</param>
    public PanelAttributeChangeEventArgs(PanelAttributeChangeEventArgs.ChangeFlags change)
    {
      // Initiator is left null unless the caller assigns it.
      WhatChanged = change;
    }

    #endregion Construction and Destruction

    #region Accessors

    /// <summary>
    /// Gets a value indicating whether back color changed.
    /// </summary>
    /// <value><c>true</c> if back color changed; otherwise, <c>false</c>.</value>
    public bool BackColorChanged
    {
      get { return ((WhatChanged & ChangeFlags.BackColor) == ChangeFlags.BackColor); }
    }

    /// <summary>
    /// Gets a value indicating whether image changed.
    /// </summary>
    /// <value><c>true</c> if image changed; otherwise, <c>false</c>.</value>
    public bool ImageChanged
    {
      get { return ((WhatChanged & ChangeFlags.Image) == ChangeFlags.Image); }
    }

    /// <summary>
    /// Gets a value indicating whether appearance changed.
    /// </summary>
    /// <value><c>true</c> if appearance changed; otherwise, <c>false</c>.</value>
    public bool AppearanceChanged
    {
      // Appearance is 0x03, so this is true only when both BackColor and Image are set; BackColor
      // alone gives false.
      get { return ((WhatChanged & ChangeFlags.Appearance) == ChangeFlags.Appearance); }
    }

    /// <summary>
    /// Gets a value indicating whether ProntoScriptName changed.
    /// </summary>
    /// <value><c>true</c> if ProntoScriptName changed; otherwise, <c>false</c>.</value>
    public bool ProntoScriptNameChanged
    {
      get { return ((WhatChanged & ChangeFlags.ProntoScriptName) == ChangeFlags.ProntoScriptName); }
    }

    #endregion Accessors
  }
}
