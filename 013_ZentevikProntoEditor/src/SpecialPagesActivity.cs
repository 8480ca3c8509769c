namespace Zentevik.Pronto.Editor
{
  using System;
  using Zentevik.Pronto.Editor.CFInterfaces;

  /// <summary>
  /// Represents an activity that has special pages.
  /// </summary>
  public class SpecialPagesActivity : Activity, ICfSpecialPagesActivity
  {
    #region Public Methods

    /// <summary>
    /// Initializes a new instance of the <see cref="SpecialPagesActivity"/> class.
    /// </summary>
    /// <param name="dataManager">A back pointer to the data manager that holds this object.</param>
    /// <param name="id">the unique id of the new object.</param>
    public SpecialPagesActivity(DataManager dataManager, uint id)
      : base(dataManager, id)
    {
    }

    /// <summary>
    /// The activity type is fixed and cannot be changed.
    /// </summary>
    public override ActivityType Type
    {
      get
      {
        return ActivityType.SpecialPages;
      }
    }

    /// <param name="overlayFirmKey"></param>
    /// <returns></returns>
    public override bool ConvertToWallPanel(KeyId overlayFirmKey)
    {
      // Every overlay key is accepted, because this activity already holds wall panels.
      return true;  // Converting Wall Panels into a Wall Panel is ok.
    }

    /// <summary>
    /// Gets the more keys page.
    /// </summary>
    /// <returns></returns>
    public Page GetMoreKeysPage()
    {
      Page page = null;
      // The first page whose script name matches exactly (case-sensitive) is returned, or null if
      // no page matches.
      foreach (Page aPage in GetPages())
      {
        if (aPage.ProntoScriptName == "PS_MORE_KEYS_PAGE")
        {
          page = aPage;
          break;
        }
      }

      return page;
    }

    #endregion Public Methods
  }
}
