namespace Zentevik.Pronto.Editor
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Drawing;
  using System.Resources;
  using System.Windows.Forms;
  using Zentevik.Pronto.Common;
  using Zentevik.Pronto.Editor.CFInterfaces;
  using Zentevik.Pronto.Editor.Properties;
  using System.Drawing.Imaging;

  #region Activity
  /// <summary>
  /// Represents an activity composed of a background image, pages and a action list.
  /// </summary>
  public class Activity : Element,
                          ICfActivity,
                          ICfProntoScriptElement,
                          ICfProntoScriptTagElement,
                          ICfElement,
                          ITarget < Activity, ActivityAttributeChangeEventArgs >,
                          ILink < ImageElement, ElementEventArgs >
  {
    // constructor
    public Activity( DataManager dataManager, uint id )
      : base( dataManager, id )
    {
      name        = "";
      pages       = new Collection < Page >();
      hardKeys    = new Collection < HardKey >();
      firmKeys    = new Collection < FirmKey >();
      includes    = new Collection < Include >();
      links       = new Collection < ILink < Activity, ActivityAttributeChangeEventArgs > >();
      prontoScript = "";
      prontoScriptName = "";
      defaultKeysAdded = false;
      ProntoType = dataManager.ProntoType;
    }

    protected override void Dispose( bool disposing )
    {
      if ( !disposed )
      {
        try
        {
          if ( disposing )
          {
            // explicit call by Dispose
            DropAllLinks();
            DropReference( this.backgroundImage );
            // Children are disposed from the end, so removing them does not shift the ones not yet
            // handled.
            int count = this.pages.Count;
            for ( int i = count - 1; i >= 0; i-- )
            {
              this.pages[ i ].Dispose();
              this.pages[ i ] = null;
              this.pages.RemoveAt( i );
            }

            count = this.hardKeys.Count;
            for ( int i = count - 1; i >= 0; i-- )
            {
              this.hardKeys[ i ].Dispose();
              this.hardKeys[ i ] = null;
              this.hardKeys.RemoveAt( i );
            }

            count = this.firmKeys.Count;
            for ( int i = count - 1; i >= 0; i-- )
            {
              this.firmKeys[ i ].Dispose();
              this.firmKeys[ i ] = null;
              this.firmKeys.RemoveAt( i );
            }

            if ( this.actionList != null )
            {
              this.actionList.Dispose();
              actionList = null;
            }
          }
        }
        finally
        {
          base.Dispose( disposing );
          this.disposed = true;
        }
      }
    }

    #region Public Virtual Properties
    /// <summary>
    /// Gets the activity type (normal/home).
    /// </summary>
    /// <see cref="CFInterfaces.ICfActivity.Type"/>
    public virtual ActivityType Type
    {
      get
      {
        return ActivityType.Normal;
      }
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <see cref="CFInterfaces.ICfActivity.Name"/>
    public virtual string Name
    {
      get
      {
        return name;
      }

      set
      {
        // Null is stored as an empty string, and an empty name sets the NoName flag.
        if ( string.IsNullOrEmpty( value ) )
        {
          value = "";
        }

        if ( name == value )
        {
          return;
        }

        name = value;
        if ( string.IsNullOrEmpty( name ) )
        {
          SetState( ActivityStateFlags.NoName );
        }
        else
        {
          ResetState( ActivityStateFlags.NoName );
        }

        ActivityAttributeChangeEventArgs args = new ActivityAttributeChangeEventArgs( ActivityAttributeChangeEventArgs.ChangeFlags.Name );

        // Links are told about the rename before views receive the attribute event.
        for ( int i = 0; i < links.Count; i++ )
        {
          links[ i ].OnTargetAttributeChange( args );
        }

        OnActivityAttributeChanged( this, args );
      }
    }

    /// <summary>
    /// Gets or sets the ProntoScript name.
    /// </summary>
    /// <see cref="CFInterfaces.ICfActivity.ProntoScriptName"/>
    public virtual string ProntoScriptName
    {
      get
      {
        return prontoScriptName;
      }

      set
      {
        if ( string.IsNullOrEmpty( value ) )
        {
          value = "";
        }

        if ( prontoScriptName == value )
        {
          return;
        }

        prontoScriptName = value;

        ActivityAttributeChangeEventArgs args = new ActivityAttributeChangeEventArgs( ActivityAttributeChangeEventArgs.ChangeFlags.ProntoScriptName );

        OnActivityAttributeChanged( this, args );
      }
    }

    /// <summary>
    /// Gets or sets the ProntoScript content.
    /// </summary>
    /// <see cref="CFInterfaces.ICfActivity.ProntoScript"/>
    public virtual string ProntoScript
    {
      get
      {
        return prontoScript;
      }

      set
      {
        if ( string.IsNullOrEmpty( value ) )
        {
          value = "";
        }

        if ( prontoScript == value )
        {
          return;
        }

        prontoScript = value;

        ActivityAttributeChangeEventArgs args = new ActivityAttributeChangeEventArgs( ActivityAttributeChangeEventArgs.ChangeFlags.ProntoScript );

        OnActivityAttributeChanged( this, args );
      }
    }

    /// <summary>
    /// Reports whether this is an overlay page.
    /// </summary>
    /// <param name="pageId">Page Id.</param>
    /// <returns>True if this is an overlay page.</returns>
    /// <see cref="CFInterfaces.ICfActivity.IsOverlayPage"/>
    public virtual bool IsOverlayPage( int pageId )
    {
      var overlay = false;
      var overlayPage = GetOverlayPage();
      if ( overlayPage != null && overlayPage.Id == pageId )
      {
        overlay = true;
      }

      return overlay;
    }

    /// <summary>
    /// Gets the pages.
    /// </summary>
    /// <param name="cfPages">Will contain the pages on return.</param>
    /// <see cref="CFInterfaces.ICfActivity.GetPages"/>
    public virtual void GetPages( out Collection < ICfPage > cfPages )
    {
      cfPages = new Collection < ICfPage >();

      Page page = null;
      for ( int i = 0; i < this.pages.Count; i++ )
      {
        page = this.pages[ i ];
        if ( page != null && !page.Deleted )
        {
          cfPages.Add( this.pages[ i ] );
        }
      }
    }

    /// <summary>
    /// Adds a page.
    /// </summary>
    /// <param name="page">The page to add.</param>
    /// <see cref="CFInterfaces.ICfActivity.AddPage"/>
    public virtual void AddPage( ICfPage page )
    {
      InsertPage( pages.Count, ( Page )page );
    }

    /// <summary>
    /// Gets the keys.
    /// </summary>
    /// <param name="cfKeys">Will contain the keys on return.</param>
    /// <see cref="CFInterfaces.ICfActivity.GetKeys"/>
    public virtual void GetKeys( out Collection < ICfKey > cfKeys )
    {
      cfKeys = new Collection < ICfKey >();

      HardKey hardKey = null;
      for ( int i = 0; i < this.hardKeys.Count; i++ )
      {
        hardKey = this.hardKeys[ i ];
        if ( hardKey != null && !hardKey.Deleted )
        {
          cfKeys.Add( hardKey );
        }
      }

      FirmKey firmKey = null;
      for ( int i = 0; i < this.firmKeys.Count; i++ )
      {
        firmKey = this.firmKeys[ i ];
        if ( firmKey != null && !firmKey.Deleted )
        {
          cfKeys.Add( firmKey );
        }
      }
    }

    /// <summary>
    /// Add a key.
    /// </summary>
    /// <param name="key">The key to add.</param>
    /// <see cref="CFInterfaces.ICfActivity.AddKey"/>
    public virtual void AddKey( ICfKey key )
    {
      // Rotary keys are kept in the hard key list; a key whose runtime type does not match its
      // type is ignored.
      if ( key.Type == KeyType.HardKey ||
           key.Type == KeyType.RotaryKey )
      {
        HardKey hardKey = key as HardKey;
        if ( hardKey != null )
        {
          this.hardKeys.Add( hardKey );
          hardKey.Parent = this;
        }
      }
      else if ( key.Type == KeyType.FirmKey )
      {
        FirmKey firmKey = key as FirmKey;
        if ( firmKey != null )
        {
          this.firmKeys.Add( firmKey );
          firmKey.Parent = this;
        }
      }
    }

    /// <summary>
    /// Gets the action list.
    /// </summary>
    /// <param name="actionlist">Will contains the action list on return.</param>
    /// <see cref="CFInterfaces.ICfActivity.GetActionList"/>
    public virtual void GetActionList( out ICfActionList cfActionList )
    {
      if ( this.actionList != null && !this.actionList.Deleted )
      {
        cfActionList = this.actionList;
      }
      else
      {
        cfActionList = null;
      }
    }

    /// <summary>
    /// Sets the action list.
    /// </summary>
    /// <param name="actionlist">The action list.</param>
    /// <see cref="CFInterfaces.ICfActivity.SetActionList"/>
    public virtual void SetActionList( ICfActionList cfActionList )
    {
      ActionList = (cfActionList as ActionList);
    }

    /// <summary>
    /// Gets the rotary ccw action list.
    /// </summary>
    /// <param name="actionlist">Will contains the action list on return.</param>
    /// <see cref="CFInterfaces.ICfActivity.GetActionList"/>
    public void GetRotaryCCWActionList( out ICfActionList cfActionList )
    {
      if ( this.rotaryCCWActionList != null && !this.rotaryCCWActionList.Deleted )
      {
        cfActionList = this.rotaryCCWActionList;
      }
      else
      {
        cfActionList = null;
      }
    }

    /// <summary>
    /// Sets the rotary ccw action list.
    /// </summary>
    /// <param name="actionlist">The action list.</param>
    /// <see cref="CFInterfaces.ICfActivity.SetActionList"/>
    public void SetRotaryCCWActionList( ICfActionList cfActionList )
    {
      this.rotaryCCWActionList = (cfActionList as ActionList);
    }

    /// <summary>
    /// Gets the rotary cw action list.
    /// </summary>
    /// <param name="actionlist">Will contains the action list on return.</param>
    /// <see cref="CFInterfaces.ICfActivity.GetActionList"/>
    public void GetRotaryCWActionList( out ICfActionList cfActionList )
    {
      if ( this.rotaryCWActionList != null && !this.rotaryCWActionList.Deleted )
      {
        cfActionList = this.rotaryCWActionList;
      }
      else
      {
        cfActionList = null;
      }
    }

    /// <summary>
    /// Sets the rotary cw action list.
    /// </summary>
    /// <param name="actionlist">The action list.</param>
    /// <see cref="CFInterfaces.ICfActivity.SetActionList"/>
    public void SetRotaryCWActionList( ICfActionList cfActionList )
    {
      this.rotaryCWActionList = (cfActionList as ActionList);
    }
    
    /// <summary>
    /// Gets and sets the background image id.
    /// </summary>
    /// <see cref="CFInterfaces.ICfActivity.BackgroundImageId"/>
    public virtual uint BackgroundImageId
    {
      get
      {
        return (this.backgroundImage != null && !this.backgroundImage.Deleted) ? this.backgroundImage.Id : 0;
      }

      set
      {
        this.backgroundImageId = value;
      }
    }

    /// <summary>
    /// Gets the background image.
    /// </summary>
    /// <param name="backgroundImage">Contains the background image on return.</param>
    /// <see cref="CFInterfaces.ICfActivity.GetBackgroundImage"/>
    public virtual void GetBackgroundImage( out ICfImageElement cfImage )
    {
      if ( this.backgroundImage != null && !this.backgroundImage.Deleted )
      {
        cfImage = this.backgroundImage;
      }
      else
      {
        cfImage = null;
      }
    }

    /// <summary>
    /// Insert a library at an index.
    /// </summary>
    /// <param name="index">The index at which to insert.</param>
    /// <param name="library">The library to insert.</param>
    /// <returns>The inserted library index.</returns>
    /// <see cref="CFInterfaces.ICfActivity.AddInclude"/>
    public virtual int InsertInclude( int index, Include include )
    {
      if ( include == null )
      {
        return -1;
      }

      if ( index < 0 )
      {
        index = 0;
      }
      else if ( index > includes.Count )
      {
        index = includes.Count;
      }

      includes.Insert( index, include );

      // get the position of the include minus the deleted ones
      index = IndexOf( include );
      // The include is subscribed to file changes as it is inserted, so deleted ones stop
      // reporting via DeleteInclude.
      SubscribeToLibraryFileChangedEvent(include);
      //Notify any subscribers of the include list change.
      if ( ab && IncludeListChanged != null )
      {
        int[] indexes = new int[1];
        Include[] items = new Include[1];

        indexes[ 0 ] = IndexOf( include );
        items[ 0 ] = include;
        IncludeListChangeEventArgs args = new IncludeListChangeEventArgs( IncludeListChangeEventArgs.ChangeFlags.Added, 1, indexes, items );
        OnIncludeListChanged( this, args );
      }
      return index;
    }

    /// <summary>
    /// Adds a library.
    /// </summary>
    /// <param name="library">The library to add.</param>
    /// <returns>Position of the added library in the collection.</returns>
    /// <see cref="CFInterfaces.ICfActivity.AddInclude"/>
    public virtual int AddInclude( ICfInclude include )
    {
      bool restored;
      return AddInclude( include, out restored );
    }

    /// <summary>
    /// Adds a library.
    /// </summary>
    /// <param name="library">The library to add.</param>
    /// <param name="restored">true if the library is restored instead of newly created.</param>
    /// <returns>The index of the library in the collection.</returns>
    public virtual int AddInclude( ICfInclude include, out bool restored )
    {
      return AddInclude( include as Include, out restored );
    }

    /// <summary>
    /// Adds an array of includes.
    /// No include list event is fired while adding.
    /// </summary>
    /// <param name="coll">The collection with includes to add.</param>
    /// <returns>List with position of the added include in the collection.</returns>
    public virtual int[] AddIncludes( Collection < Include > coll )
    {
      int[] itemsIndex = new int[ coll.Count ];

      // The notification flag is switched off for the batch and put back afterwards, so no event
      // is fired per include.
      bool tmp = ab;
      ab = false;

      for ( int i = 0; i < coll.Count; i++ )
      {
        itemsIndex[ i ] = AddInclude( coll[ i ] );
      }

      ab = tmp;

      return itemsIndex;
    }

    /// <summary>
    /// Adds a library.
    /// </summary>
    /// <param name="library">The library to add.</param>
    /// <param name="restored">true if the library is restored instead of newly created.</param>
    /// <returns>The index of the library in the collection.</returns>
    public virtual int AddInclude( Include include, out bool restored )
    {
      restored = false;
      if ( include == null )
      {
        return -1;
      }

      int outindex = -1;
      for ( int i = 0; i < includes.Count; i++ )
      {
        // An include counts as already present only when path, state and validity all match; in
        // that case it is restored instead of added again.
        if ( include.Path == includes[ i ].Path &&
             include.State == includes[ i ].State &&
             includes[ i ].Valid )
        {
          outindex = i;
          break;
        }
      }

      if ( outindex >= 0 )
      {
        restored = true;
        return RestoreInclude( includes[ outindex ] );
      }

      SubscribeToLibraryFileChangedEvent(include);
      includes.Add( include );

      outindex = IndexOf( include );

      // Notify any subscribers of the include list change.
      if ( ab && IncludeListChanged != null )
      {
        int[] indexes = new int[ 1 ];
        Include[] coladd = new Include[ 1 ];

        indexes[ 0 ] = outindex;
        coladd[ 0 ] = include;
        IncludeListChangeEventArgs args = new IncludeListChangeEventArgs( IncludeListChangeEventArgs.ChangeFlags.Added, 1, indexes, coladd );
        OnIncludeListChanged( this, args );
      }

      return outindex;
    }

    /// <summary>
    /// Restores a library.
    /// </summary>
    /// <param name="library">The library to restore.</param>
    /// <returns>The position of the restored library, or -1 if the library was not restored.</returns>
    public virtual int RestoreInclude( Include include )
    {
      if ( include == null )
      {
        return -1;
      }

      int outindex = includes.IndexOf( include );
      if ( outindex < 0 )
      {
        return outindex;
      }

      SubscribeToLibraryFileChangedEvent(include);
      include.Restore();

      // get the position of the include minus the deleted ones
      outindex = GetIncludes().IndexOf( include );

      // Notify any subscribers of the library list change
      if ( ab && IncludeListChanged != null )
      {
        int[] indexes = new int[ 1 ];
        Include[] coladd = new Include[ 1 ];

        indexes[ 0 ] = IndexOf( include );
        coladd[ 0 ] = include;

        IncludeListChangeEventArgs args = new IncludeListChangeEventArgs( IncludeListChangeEventArgs.ChangeFlags.Restored, 1, indexes, coladd );
        OnIncludeListChanged( this, args );
      }

      return outindex;
    }

    /// <summary>
    /// Restores an array of includes.
    /// Event will be fired only once at the end of restoring all includes.
    /// </summary>
    /// <param name="includes">The collection of includes to restore.</param>
    /// <returns>List with position of the restored includes.</returns>
    /// <see cref="RestoreInclude(Include)"/>
    public virtual int[] RestoreIncludes( Collection < Include > includes )
    {
      if ( includes == null )
      {
        return null;
      }

      // Events are suppressed during the loop and a single Restored event for all restored
      // includes is raised afterwards.
      bool tmp = ab;
      ab = false;

      int[] itemsIndex = new int[ includes.Count ];
      for ( int i = 0; i < includes.Count; i++ )
      {
        itemsIndex[ i ] = RestoreInclude( includes[ i ] );
      }

      ab = tmp;

      // Notify any subscribers of the library list change.
      if ( ab && IncludeListChanged != null )
      {
        int[] indexes = new int[ includes.Count ];
        Include[] items = new Include[ includes.Count ];

        int no2add = 0;
        for ( int i = 0; i < includes.Count; i++ )
        {
          // Includes that could not be restored keep a zero index and a null item in the event
          // arrays.
          if ( itemsIndex[ i ] >= 0 )
          {
            indexes[ i ] = IndexOf( includes[ i ] );
            items[ i ] = includes[ i ];
            no2add++;
          }
        }

        IncludeListChangeEventArgs args = new IncludeListChangeEventArgs( IncludeListChangeEventArgs.ChangeFlags.Restored, no2add, indexes, items );
        OnIncludeListChanged( this, args );
      }

      return itemsIndex;
    }

    /// <summary>
    /// Delete an include.
    /// </summary>
    /// <param name="include">The include to delete.</param>
    /// <returns>The position of the deleted include, or -1 if the include was not deleted.</returns>
    public virtual int DeleteInclude( Include include )
    {
      if ( include == null )
      {
        return -1;
      }

      var outindex = IndexOf( include );
      if ( outindex < 0 )
      {
        return outindex;
      }

      UnsubscribeToLibraryFileChangedEvent(include);
      include.Delete();

      // Notify any subscribers of the include list change.
      if ( ab && IncludeListChanged != null )
      {
        int[] indexes = new int[ 1 ];
        Include[] items = new Include[ 1 ];
        indexes[ 0 ] = outindex;
        items[ 0 ] = include;

        IncludeListChangeEventArgs args = new IncludeListChangeEventArgs( IncludeListChangeEventArgs.ChangeFlags.Deleted, 1, indexes, items );
        OnIncludeListChanged( this, args );
      }

      return outindex;
    }

    /// <summary>
    /// Gets the includes.
    /// </summary>
    /// <param name="includes">Will contain the includes on return.</param>
    /// <see cref="CFInterfaces.ICfActivity.GetIncludes"/>
    public virtual void GetIncludes( out Collection < ICfInclude > library )
    {
      library = new Collection < ICfInclude >();
      if ( includes != null )
      {
        for ( int i = 0; i < includes.Count; i++ )
        {
          Include include = includes[ i ];
          if ( include != null && !include.Deleted )
          {
            library.Add( include );
          }
        }
      }
    }

    /// <summary>
    /// Gets the includes.
    /// </summary>
    public virtual Collection < ICfInclude > GetIncludes()
    {
      Collection <ICfInclude> library = new Collection < ICfInclude >();
      for ( int i = 0; i < includes.Count; i++ )
      {
        Include include = includes[ i ];
        if ( include != null && !include.Deleted )
        {
          library.Add( include);
        }
      }
      return library;
    }
    

    /// <summary>
    /// Gets all script includes that are automatically included.
    /// </summary>
    /// <param name="cfScriptIncludes">Returns a collection of script includes that are automatically included.</param>
    /// <see cref="CFInterfaces.ICfActivity.GetAutoIncludeScriptLibraries"/>    
    public virtual void GetAutoIncludeScriptLibraries( out Collection < ICfScriptInclude > cfScriptIncludes )
    {
      cfScriptIncludes = new Collection < ICfScriptInclude >();

      for ( int i = 0; i < includes.Count; ++i )
      {
        var scriptInclude = includes[ i ] as ScriptInclude;
        if ( scriptInclude != null && !scriptInclude.Deleted )
        {
          if ( scriptInclude.AutoInclude )
          {
            cfScriptIncludes.Add( scriptInclude );
          }
        }
      }
    }
    #endregion

    #region Event handlers, ...

    /// <summary>
    /// IncludeListChanged event.
    /// </summary>
    public event EventHandler < IncludeListChangeEventArgs > IncludeListChanged;

    /// <summary>
    /// Called when the include list changes.
    /// </summary>
    /// <param name="sender">Element that sends the event.</param>
    /// <param name="e">IncludeListChangeEventArgs.</param>
    protected virtual void OnIncludeListChanged( object sender, IncludeListChangeEventArgs e )
    {
      if ( ab && IncludeListChanged != null )
      {
        IncludeListChanged( sender, e );
      }
    }

    /// <summary>
    /// PageListChanged event.
    /// </summary>
    public event EventHandler < PageListChangeEventArgs > PageListChanged;

    /// <summary>
    /// Called when the page list changes.
    /// </summary>
    /// <param name="sender">Element that sends the event.</param>
    /// <param name="e">PageListChangeEventArgs.</param>
    protected virtual void OnPageListChanged( object sender, PageListChangeEventArgs e )
    {
      if ( ab && PageListChanged != null )
      {
        PageListChanged( sender, e );
      }
    }

    /// <summary>
    /// FirmKeyListChanged event.
    /// </summary>
    public event EventHandler < FirmKeyListChangeEventArgs > FirmKeyListChanged;

    /// <summary>
    /// Called when the firm key list changes.
    /// </summary>
    /// <param name="sender">Element that sends the event.</param>
    /// <param name="e">FirmKeyListChangeEventArgs.</param>
    protected virtual void OnFirmKeyListChanged( object sender, FirmKeyListChangeEventArgs e )
    {
      if ( ab && FirmKeyListChanged != null )
      {
        FirmKeyListChanged( sender, e );
      }
    }

    /// <summary>
    /// ActivityAttributeChanged event.
    /// </summary>
    public event EventHandler < ActivityAttributeChangeEventArgs > ActivityAttributeChanged;

    /// <summary>
    /// Called when the activity's attributes change.
    /// </summary>
    /// <param name="sender">Element that sends the event.</param>
    /// <param name="e">ActivitysAttributeChangeEventArgs.</param>
    protected virtual void OnActivityAttributeChanged( object sender, ActivityAttributeChangeEventArgs e )
    {
      if ( ab && ActivityAttributeChanged != null )
      {
        ActivityAttributeChanged( sender, e );
      }
    }

    /// <summary>
    /// MultipleItemAttributeChanged event.
    /// </summary>
    public event EventHandler < MultipleItemAttributeChangeEventArgs > MultipleItemAttributeChanged;

    /// <summary>
    /// Called when one or more item attributes change.
    /// </summary>
    /// <param name="sender">Element that sends the event.</param>
    /// <param name="e">MultipleItemAttributeChangeEventArgs.</param>
    protected virtual void OnMultipleItemAttributeChanged( object sender, MultipleItemAttributeChangeEventArgs e )
    {
      if ( ab && MultipleItemAttributeChanged != null )
      {
        MultipleItemAttributeChanged( sender, e );
      }
    }

    #endregion


    #region Parent, resolution, state

    /// <summary>
    /// Gets or sets the parent (completly overrides base method implementation).
    /// </summary>
    public override Element Parent
    {
      get
      {
        return base.parent;
      }
      set
      {
        if ( base.parent == value )
        {
          return;
        }

        // The system activity's firm key event is moved from the old data manager to the new one;
        // the system activity itself is never subscribed to its own event.
        Activity sysActivity = null;
        if ( base.parent != null )
        {
          sysActivity = (base.parent as DataManager).GetSystemActivity();
          if ( sysActivity != null && sysActivity != this )
          {
            sysActivity.FirmKeyListChanged -= new EventHandler < FirmKeyListChangeEventArgs >( sysactivity_FirmKeyListChanged );
          }
        }

        base.parent = value;
        if ( base.parent != null )
        {
          sysActivity = (base.parent as DataManager).GetSystemActivity();
          if ( sysActivity != null && sysActivity != this )
          {
            sysActivity.FirmKeyListChanged += new EventHandler < FirmKeyListChangeEventArgs >( sysactivity_FirmKeyListChanged );
          }
        }

        // Having no parent marks the activity as Removed.
        if ( base.parent == null )
        {
          base.SetState( ElementStateFlags.Removed );
        }
        else
        {
          base.ResetState( ElementStateFlags.Removed );
        }
      }
    }

    /// <summary>
    /// Called after the load procedure. Handles any references that could not be resolved because of items
    /// not fully parsed.
    /// </summary>
    public override void ResolveAfterLoad()
    {
      for ( int i = 0; i < pages.Count; i++ )
      {
        pages[ i ].Parent = this;
        pages[ i ].ResolveAfterLoad();
      }

      // An activity loaded without pages gets one empty page, so it never ends up without pages
      // after loading.
      if ( pages.Count == 0 )
      {
        Page page = DataManager.CreatePage();
        page.Parent = this;
        pages.Add( page );
      }

      for ( int i = 0; i < hardKeys.Count; i++ )
      {
        hardKeys[ i ].ResolveAfterLoad();
      }

      for ( int i = 0; i < firmKeys.Count; i++ )
      {
        firmKeys[ i ].ResolveAfterLoad();
      }

      if ( actionList != null )
      {
        actionList.ResolveAfterLoad();
      }

      //Use background image
      if ( backgroundImageId != 0 )
      {
        BackgroundImage = aa.LookupImage( backgroundImageId );
      }

      // Default hard keys are added before the firm keys are completed, and the base resolve runs
      // last over the finished activity.
      AddDefaultHardKeys();
      AddMissingFirmKeys();
      base.ResolveAfterLoad();
    }
    #endregion

    #region ICfElement Members

    /// <summary>
    /// Gets the element type.
    /// </summary>
    /// <see cref="Zentevik.Pronto.Editor.CFInterfaces.ICfElement.ElementType"/>
    public override ElementType ElementType
    {
      get
      {
        return ElementType.Activity;
      }
    }

    /// <summary>
    /// Called when the element state changes on a parent element (DataManager).
    /// </summary>
    /// <param name="changesOnParent">DataManagers changes.</param>
    public override void ParentStateChanged( ElementEventArgs changesOnParent )
    {
      // ignored
    }

    /// <summary>
    /// Gets the reason for a failed validation..
    /// </summary>
    public override string ValidityReason
    {
      get
      {
        if ( !base.Valid )
        {
          return base.ValidityReason;
        }

        if ( NoPages )
        {
          return GetValidityReason( ActivityStateFlags.NoPages );
        }

        if ( NoName )
        {
          return GetValidityReason( ActivityStateFlags.NoName );
        }

        return "";
      }
    }

    /// <summary>
    /// Returns the textual cause of a failed validity check for:
    ///  - no pages,
    ///  - no name.
    /// </summary>
    /// <param name="reason">Checks one of two possible states.</param>
    /// <returns>The cause of failure.</returns>
    protected string GetValidityReason( ActivityStateFlags reason )
    {
      switch ( reason )
      {
        case ActivityStateFlags.NoPages:
          return Program.RM.GetString( "Warning_Activity_NoPages" );
        case ActivityStateFlags.NoName:
          return Program.RM.GetString( "Warning_Activity_NoName" );

        default:
          return "";
      }
    }

    /// <summary>
    /// Gets whether the element is valid.
    /// </summary>
    public override bool Valid
    {
      get
      {
        if ( base.Valid == false )
        {
          return false;
        }

        // Valid only when no activity flag is set; NoPages or NoName alone is enough to make the
        // activity invalid, even when the base element is valid.
        return ( this.activitystate == ActivityStateFlags.None );
      }
    }
    #endregion

    #region ILink < ImageElement, ElementEventArgs > Members

    /// <summary>
    /// Adds a reference to the link object.
    /// </summary>
    /// <param name="link">The link to register.</param>
    /// <see cref="Zentevik.Pronto.Editor.ILink.AddReference"/>    
    public void AddReference( ILink < Activity, ActivityAttributeChangeEventArgs > link )
    {
      if ( !links.Contains( link ) )
      {
        links.Add( link );
      }
    }

    /// <summary>
    /// Removes a reference to the link object.
    /// </summary>
    /// <param name="link">The link to unregister.</param>
    /// <see cref="Zentevik.Pronto.Editor.ILink.RemoveReference"/>
    public void RemoveReference( ILink < Activity, ActivityAttributeChangeEventArgs > link )
    {
      if ( links.Contains( link ) )
      {
        links.Remove( link );
      }
    }

    /// <summary>
    /// Drop a specific link.
    /// </summary>
    /// <param name="link">The link to drop.</param>
    public void DropLink( ILink < Activity, ActivityAttributeChangeEventArgs > link )
    {
      if ( links.Contains( link ) )
      {
        link.DropReference( this );
      }
    }

    /// <summary>
    /// Drops all references to the link source.
    /// </summary>
    /// <see cref="Zentevik.Pronto.Editor.ILink.DropReference"/>
    public void DropAllLinks()
    {
      // DropReference is expected to remove the link from this list, so the count is read again on
      // every pass; a link that does not remove itself keeps the loop running.
      int i = links.Count - 1;
      while ( i >= 0 )
      {
        links[ i ].DropReference( this );
        i = links.Count - 1;
      }
    }

    /// <summary>
    /// Drops all links to elements not present in this project.
    /// </summary>
    public void DropExternalLinks()
    {
      // The loop walks from the end and re-reads the count after each step, so links removed by
      // DropReference do not shift the ones not yet handled.
      int i = links.Count - 1;
      while ( i >= 0 )
      {
        if ( links[ i ].IsTargetExternal() )
        {
          links[ i ].DropReference( this );
        }

        i = Math.Min( i - 1, links.Count - 1 );
      }
    }

    /// <summary>
    /// Returns the number of links (#links) referring to this element.
    /// </summary>
    public int LinkCount
    {
      get
      {
        return links.Count;
      }
    }

    /// <summary>
    /// Make a copy of the links and return it in a new Collection < ILink > .
    /// </summary>
    /// <returns>Collection with the links referring to this instance.</returns>
    /// <see cref="Zentevik.Pronto.Editor.ILink.GetLinks"/>
    public Collection < ILink < Activity, ActivityAttributeChangeEventArgs > > GetLinks()
    {
      Collection < ILink < Activity, ActivityAttributeChangeEventArgs > > copy = new Collection < ILink < Activity, ActivityAttributeChangeEventArgs > >();
      foreach ( ILink < Activity, ActivityAttributeChangeEventArgs > link in links )
      {
        copy.Add( link );
      }

      return copy;
    }

    /// <summary>
    /// The background image link is never external.
    /// </summary>
    /// <returns>False always</returns>
    bool ILink < ImageElement, ElementEventArgs >.IsTargetExternal()
    {
      return false;
    }

    /// <summary>
    /// Drop the reference to an element when the element gets deleted.
    /// </summary>
    /// <param name="target">The target to drop.</param>
    /// <see cref="Zentevik.Pronto.Editor.ILink.DropReference"/>
    public void DropReference( ImageElement target )
    {
      if ( this.backgroundImage != null && target == this.backgroundImage )
      {
        this.backgroundImage.RemoveReference( this );
        this.backgroundImage = null;
      }
    }

    /// <summary>
    /// Removes the reference to the image element, and attaches a new one.
    /// </summary>
    /// <param name="original">Original image element.</param>
    /// <param name="replacement">Image element to replace it with.</param>
    public void ReplaceTarget( ImageElement original, ImageElement replacement )
    {
    }

    /// <summary>
    /// Called when the validity of the linked image element changes.
    /// </summary>
    /// <param name="args">The new validity.</param>
    void ILink < ImageElement, ElementEventArgs >.OnTargetValidityChange( ElementEventArgs args )
    {
    }

    /// <summary>
    /// Called when the image changes on the link target.
    /// </summary>
    /// <param name="args">Argument specifying the changes.</param>
    /// <see cref="Zentevik.Pronto.Editor.ILink.OnTargetAttributeChange"/>
    public void OnTargetAttributeChange( ElementEventArgs args )
    {
    }

    #endregion

    #region Public Virtual Properties

    /// <summary>
    /// Gets or sets the action list.
    /// </summary>
    public virtual ActionList ActionList
    {
      get
      {
        if ( this.actionList == null )
        {
          // The action list is created on first read, so this getter never returns null.
          if ( aa != null )
          {
            this.actionList = aa.CreateActionList();
          }
          else
          {
            this.actionList = new ActionList( null, 0 );
          }

          this.actionList.Parent = this;
        }
        return this.actionList;
      }
      set
      {
        if ( this.actionList == value )
        {
          return;
        }

        if ( this.actionList != null )
        {
          this.actionList.Parent = null;
        }

        this.actionList = value;
        if ( this.actionList != null )
        {
          this.actionList.Parent = this;
        }
      }
    }

    /// <summary>
    /// Gets the size of the background image that is shown on the handheld device.
    /// If the width and/or height is lower than that of a handheld device, the size is
    /// equal to the largest image's dimension.
    /// </summary>
    public virtual Size BackgroundSize
    {
      get
      {
        Size size = new Size();

        Size deviceSize = DeviceSpecManager.GetDeviceSpecs( DataManager.ProntoType ).Dimension;
        Size imageSize = Dimension;

        // use largest size as the original size :
        // - the original image is used until the width or the height doesn't fit
        // - the original image is repeated horizontally and/or vertically to cover the handheld device screen
        // - if the width or the height of the original image is outside the range, an image resize is performed 

        if ( ( deviceSize.Width % imageSize.Width == 0 && deviceSize.Height % imageSize.Height == 0 ) ||
             ( imageSize.Width % deviceSize.Width == 0 && imageSize.Height % deviceSize.Height == 0 ) )
        {
          size = imageSize;
        }
        else
        {
          size = deviceSize;
        }
        return size;
      }
    }

    /// <summary>
    /// Gets and sets whether the background image is supposed to be stetched or not.
    /// </summary>
    public virtual bool StretchBackground
    {
      get
      {
        return this.backgroundImageStretch;
      }
      set
      {
        this.backgroundImageStretch = value;
      }
    }

    /// <summary>
    /// Gets or sets the background image for the activity.
    /// </summary>
    public virtual ImageElement BackgroundImage
    {
      get
      {
        return this.backgroundImage;
      }
      set
      {
        if ( this.backgroundImage == value )
        {
          return;
        }

        if ( this.backgroundImage != null )
        {
          this.backgroundImage.RemoveReference( this );
        }

        this.backgroundImage = value;
        if ( this.backgroundImage != null )
        {
          this.backgroundImage.AddReference( this );
        }

        ActivityAttributeChangeEventArgs args = new ActivityAttributeChangeEventArgs( ActivityAttributeChangeEventArgs.ChangeFlags.Background );

        OnActivityAttributeChanged( this, args );
      }
    }

    /// <summary>
    /// read only] Gets whether the firmkeys are configurable or not.
    /// - false for a special activity, or for an activity using the user interface of another
    /// activity (e.g. extender panel)
    /// </summary>
    public virtual bool AreFirmKeysConfigurable
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Gets the specific icon.
    /// </summary>
    public virtual Icon Icon
    {
      get
      {
        Image image;
        if ( Valid )
        {
          if ( IsScaled )
          {
            image = Resources.activityNormalScaled;
          }
          else
          {
            image = Resources.activityNormal;
          }
        }
        else
        {
          image = Resources.warningActivityNormal;
        }

        // The bitmap and the temporary icon handle are released; the returned Icon owns its own copy.
        IntPtr hicon = ( ( Bitmap )image ).GetHicon();
        Icon tmpIcon = Icon.FromHandle( hicon );
        Icon _icon = ( Icon )tmpIcon.Clone();
        tmpIcon.Dispose();
        DestroyIcon( hicon );
        image.Dispose();
        return _icon;
      }
    }

    /// <summary>
    /// Verify if an active (or inactive) overlay page exists in the activity or not.
    /// </summary>
    public virtual bool HasOverlayPage
    {
      get
      {
        bool hasoverlay = false;
        Collection < Page > pages = GetPages();
        foreach ( Page page in pages )
        {
          if ( page.Type == PageType.Overlay )
          {
            hasoverlay = true;
            break;
          }
        }

        return hasoverlay;
      }
    }

    /// <summary>
    /// Gets or sets the prontotype.
    /// </summary>
    public ProntoType ProntoType
    {
      get
      {
        return m_prontoType;
      }
      set
      {
        m_prontoType = value;
      }
    }

    /// <summary>
    /// Returns the native dimensions of the activity as specified by the current
    /// ProntoType.
    /// </summary>
    public System.Drawing.Size Dimension
    {
      get
      {
        return DeviceSpecManager.GetDeviceSpecs( ProntoType ).Dimension;
      }
    }

    /// <summary>
    /// Reports whether we are _appear_ to be a smaller screen that should be
    /// scaled relative to the current ProntoType.
    /// </summary>
    public bool IsScaled
    {
      get
      {
        // Scaled means the activity targets a TSU9800 or TSU9600 inside a TSW9500 project.
        return ( ( ProntoType == ProntoType.TSU9800 || ProntoType == ProntoType.TSU9600 ) &&
                 ( DataManager.ProntoType == ProntoType.TSW9500 ) );
      }
    }

    #region Pages

    /// <summary>
    /// Returns the pages of the activity.
    /// </summary>
    /// <remarks>If overlay pages exists, then these are also included.
    /// Hint: Use Page.IsInActiveOverlay to find out if an overlay is activated
    ///       or not.</remarks>
    /// <returns>List with the pages.</returns>
    public virtual Collection < Page > GetPages()
    {
      Collection < Page > listpages = new Collection < Page >();
      Page page = null;
      for ( int i = 0; i < this.pages.Count; i++ )
      {
        page = this.pages[ i ];
        if ( page != null && !page.Deleted )
        {
          listpages.Add( page );
        }
      }

      return listpages;
    }

    /// <summary>
    /// Get a page at an position.
    /// </summary>
    /// <param name="index">The index of the page to get.</param>
    /// <returns>The page.</returns>
    public virtual Page GetPage( int index )
    {
      Page page = null;
      int j = 0;
      for ( int i = 0; i < this.pages.Count; i++ )
      {
        page = this.pages[ i ];
        if ( page != null && !page.Deleted )
        {
          if ( j == index )
          {
            return page;
          }

          j++;
        }
      }

      return null;
    }

    /// <summary>
    /// Returns the overlay page of the activity.
    /// </summary>
    /// <returns>Overlay page.</returns>
    public virtual OverlayPage GetOverlayPage()
    {
      OverlayPage overlaypage = null;
      if ( HasOverlayPage )
      {
        Collection < Page > pages = GetPages();
        foreach ( Page page in pages )
        {
          if ( page.Type == PageType.Overlay )
          {
            overlaypage = page as OverlayPage;
            break;
          }
        }
      }

      return overlaypage;
    }

    /// <summary>
    /// Gets the page count without deleted pages.
    /// </summary>
    public virtual int PageCount
    {
      get
      {
        Page page = null;
        int j = 0;
        for ( int i = 0; i < this.pages.Count; i++ )
        {
          page = this.pages[ i ];
          if ( page != null && !page.Deleted )
          {
            j++;
          }
        }

        return j;
      }
    }

    /// <summary>
    /// Gets the index of a page without considering the deleted pages.
    /// </summary>
    /// <param name="page">The page to search for.</param>
    public virtual int IndexOf( Page page )
    {
      if ( page == null || page.Deleted )
      {
        return -1;
      }

      // Position in the raw list minus the deleted pages before it; e.g. raw index 4 with pages 1
      // and 3 deleted gives 2, the index views see.
      int j = this.pages.IndexOf( page );
      int k = 0;
      for ( int i = 0; i < j; i++ )
      {
        if ( this.pages[ i ].Deleted )
        {
          k++;
        }
      }

      return j - k;
    }

    /// <summary>
    /// Returns the pages including those who are deleted.
    /// </summary>
    /// <remarks>Use this method carefully as it will return pages
    /// that are marked as deleted!</remarks>
    /// <returns>List with the pages.</returns>
    public virtual Collection < Page > GetPagesIncludingDeleted()
    {
      Collection < Page > listpages = new Collection < Page >();
      Page page = null;
      for ( int i = 0; i < this.pages.Count; i++ )
      {
        page = this.pages[ i ];
        if ( page != null )
        {
          listpages.Add( page );
        }
      }

      return listpages;
    }

    /// <summary>
    /// Adds a page.
    /// </summary>
    /// <param name="page">The page to add.</param>
    /// <returns>Position in the page list after adding it, or -1 if nothing
    /// was added (e.g. the page was null).</returns>
    public virtual int AddPage( Page page )
    {
      return InsertPage( pages.Count, page );
    }

    /// <summary>
    /// Inserts a page.
    /// </summary>
    /// <param name="index">Position of the page in the collection.</param>
    /// <param name="page">The page to insert.</param>
    /// <returns>Position of the inserted page.</returns>
    public virtual int InsertPage( int index, Page page )
    {
      if ( page == null )
      {
        return -1;
      }

      int outindex = this.pages.IndexOf( page );
      if ( outindex >= 0 )
      {
        // page already in list, do nothing
        return outindex;
      }

      if ( index < 0 )
      {
        index = 0;
      }
      else if ( index > this.pages.Count )
      {
        index = this.pages.Count;
      }

      this.pages.Insert( index, page );
      page.Parent = this;

      ResetState( ActivityStateFlags.NoPages );

      // Notify any subscribers of the page list change.
      if ( ab && PageListChanged != null )
      {
        int[] itemsIndex = new int[ 1 ];
        Page[] items = new Page[ 1 ];
        itemsIndex[ 0 ] = IndexOf( page );
        items[ 0 ] = page;
        PageListChangeEventArgs args = new PageListChangeEventArgs( ParentEventArgs < Page >.ChangeFlags.Added, 1, itemsIndex, items );
        OnPageListChanged( this, args );
      }

      return index;
    }

    /// <summary>
    /// Inserts a page.
    /// </summary>
    /// <param name="insertPage">Page to insert.</param>
    /// <param name="referencePage">
    /// The page after which the new page should be inserted. If this parameter
    /// is null, then the page is inserted in the first position.
    /// </param>
    /// <returns>Position of the inserted page, -1 = activity not present.</returns>
    public virtual int InsertPageAfter( Page insertPage, Page referencePage )
    {
      if ( insertPage == null )
      {
        return -1;
      }

      int outindex = this.pages.IndexOf( insertPage );
      if ( outindex >= 0 )
      {
        return outindex;
      }

      if ( referencePage == null )
      {
        outindex = 0;
      }
      else
      {
        outindex = this.pages.IndexOf( referencePage );
        if ( outindex < 0 )
        {
          return outindex;
        }

        outindex += 1;
      }

      return InsertPage( outindex, insertPage );
    }

    /// <summary>
    /// Removes a page.
    /// </summary>
    /// <remarks>Will not remove pages if there is only one page in the activity,
    /// and returns -1 in such cases.</remarks>
    /// <param name="page">The page to remove.</param>
    /// <returns>The position of the removed page, or -1 if the page was not removed.</returns>
    public virtual int RemovePage( Page page )
    {
      if ( page == null )
      {
        return -1;
      }

      int outindex = this.pages.IndexOf( page );
      // The last raw page is never removed, even if other entries are deleted, so an activity
      // keeps at least one page object.
      if ( outindex < 0 || this.pages.Count == 1 )
      {
        return -1;
      }

      // The visible index is taken before removal; afterwards IndexOf would return -1 for the
      // removed page.
      int outindex2 = IndexOf( page );

      this.pages.Remove( page );
      page.Parent = null;

      if ( PageCount == 0 )
      {
        SetState( ActivityStateFlags.NoPages );
      }
      else
      {
        ResetState( ActivityStateFlags.NoPages );
      }

      // Notify any subscribers of the page list change.
      if ( ab && PageListChanged != null )
      {
        int[] itemsIndex = new int[ 1 ];
        Page[] items = new Page[ 1 ];
        itemsIndex[ 0 ] = outindex2;
        items[ 0 ] = page;
        PageListChangeEventArgs args = new PageListChangeEventArgs( ParentEventArgs < Page >.ChangeFlags.Removed, 1, itemsIndex, items );
        OnPageListChanged( this, args );
      }

      return outindex;
    }

    /// <summary>
    /// Deletes a page.
    /// </summary>
    /// <remarks>Will not delete pages if there is only one page in the activity.</remarks>
    /// <param name="page">The page to delete.</param>
    /// <returns>The position of the deleted page, or -1 if the page was not deleted.</returns>
    public virtual int DeletePage( Page page )
    {
      if ( page == null )
      {
        return -1;
      }

      int outindex = this.pages.IndexOf( page );
      if ( outindex < 0 || this.pages.Count == 1 )
      {
        return -1;
      }

      // The visible index is taken before Delete, since IndexOf returns -1 for a deleted page.
      int outindex2 = IndexOf( page );

      page.Delete();

      if ( PageCount == 0 )
      {
        SetState( ActivityStateFlags.NoPages );
      }
      else
      {
        ResetState( ActivityStateFlags.NoPages );
      }

      // Notify any subscribers of the page list change.
      if ( ab && PageListChanged != null )
      {
        int[] itemsIndex = new int[ 1 ];
        Page[] items = new Page[ 1 ];
        itemsIndex[ 0 ] = outindex2;
        items[ 0 ] = page;
        PageListChangeEventArgs args = new PageListChangeEventArgs( ParentEventArgs < Page >.ChangeFlags.Deleted, 1, itemsIndex, items );
        OnPageListChanged( this, args );
      }

      return outindex;
    }

    /// <summary>
    /// Restores a page.
    /// </summary>
    /// <param name="page">The page to restore.</param>
    /// <returns>The position of the restored page, or -1 if the page was not restored.</returns>
    public virtual int RestorePage( Page page )
    {
      if ( page == null )
      {
        return -1;
      }

      int outindex = this.pages.IndexOf( page );
      if ( outindex < 0 )
      {
        return -1;
      }

      page.Restore();
      ResetState( ActivityStateFlags.NoPages );

      // Notify any subscribers of the page list change.
      if ( ab && PageListChanged != null )
      {
        int[] itemsIndex = new int[ 1 ];
        Page[] items = new Page[ 1 ];
        itemsIndex[ 0 ] = IndexOf( page );
        items[ 0 ] = page;
        PageListChangeEventArgs args = new PageListChangeEventArgs( ParentEventArgs < Page >.ChangeFlags.Restored, 1, itemsIndex, items );
        OnPageListChanged( this, args );
      }

      return outindex;
    }

    /// <summary>
    /// Reorders a page.
    /// </summary>
    /// <param name="page">The page that gets reordered.</param>
    /// <param name="referencePage">The page before which to place the page in
    ///    the ordered list; if null then page is set to position 0, if not null
    ///    and page is after reference page, then page is set before reference page</param>
    /// <returns>Returns the new position of the page after reordering.</returns>
    public virtual int ReorderPage( Page page, Page referencePage )
    {
      // default not found
      int index = -1;
      int tmp = -1;

      // search the positions of the pages
      int i = 0;
      int j = this.pages.Count;
      for ( i = 0; i < j; i++ )
      {
        if ( this.pages[ i ] == page )
        {
          index = i;
          break;
        }
      }

      if ( referencePage == null )
      {
        tmp = 0;
      }
      else
      {
        for ( i = 0; i < j; i++ )
        {
          if ( this.pages[ i ] == referencePage )
          {
            tmp = i;
            // removing the page from the list will shift the position of the referencePage by one if
            // the page is before the referencePage
            // reorder to the position referencePage plus 1
            if ( index <= i )
            {
              break; // positions are ok
            }

            tmp += 1;
            break;
          }
        }
      }

      // page or referencePage are not found, or the position is unchanged
      if ( index < 0 || tmp < 0 || index == tmp )
      {
        return index;
      }

      // limit to the maximum position
      if ( tmp >= j )
      {
        tmp = j - 1;
      }

      // apply page reorder
      this.pages.RemoveAt( index );
      this.pages.Insert( tmp, page );

      // Notify any subscribers of the page list change.
      if ( ab && PageListChanged != null )
      {
        int[] itemsIndex = new int[ 1 ];
        Page[] items = new Page[ 1 ];
        itemsIndex[ 0 ] = IndexOf( page );
        items[ 0 ] = page;
        PageListChangeEventArgs args = new PageListChangeEventArgs( ParentEventArgs < Page >.ChangeFlags.Reordered, 1, itemsIndex, items );
        OnPageListChanged( this, args );
      }

      return tmp;
    }
    #endregion

    #region Keys

    /// <summary>
    /// Returns the hard keys.
    /// </summary>
    /// <remarks>Use the return value to decide whether there are any.</remarks>
    /// <returns>Hard keys list.</returns>
    public virtual Collection < HardKey > GetHardKeys()
    {
      Collection < HardKey > listhardkeys = new Collection < HardKey >();
      HardKey hardkey = null;
      for ( int i = 0; i < this.hardKeys.Count; i++ )
      {
        hardkey = this.hardKeys[ i ];
        if ( hardkey != null && !hardkey.Deleted )
        {
          listhardkeys.Add( hardkey );
        }
      }

      return listhardkeys;
    }

    /// <summary>
    /// Gets the number of hard keys.
    /// </summary>
    public virtual int HardKeyCount
    {
      get
      {
        HardKey hardkey = null;
        int j = 0;
        for ( int i = 0; i < this.hardKeys.Count; i++ )
        {
          hardkey = this.hardKeys[ i ];
          if ( hardkey != null && !hardkey.Deleted )
          {
            j++;
          }
        }

        return j;
      }
    }

    /// <summary>
    /// Gets the hard key for a keyid (e.g. to check for existence or get direct access).
    /// </summary>
    /// <param name="keyId">Key id (e.g. KeyId.One).</param>
    /// <returns>HardKey.</returns>
    public virtual HardKey GetHardKeyFromID( KeyId keyId )
    {
      for ( int i = 0; i < this.hardKeys.Count; i++ )
      {
        if ( hardKeys[ i ].KeyId == keyId && !hardKeys[ i ].Deleted )
        {
          return this.hardKeys[ i ];
        }
      }

      return null;
    }

    /// <summary>
    /// Returns the firm keys.
    /// </summary>
    /// <remarks>Use the return value to decide whether there are any.</remarks>
    /// <returns>Firm keys list.</returns>
    public virtual Collection < FirmKey > GetFirmKeys()
    {
      Collection < FirmKey > listfirmkeys = new Collection < FirmKey >();
      FirmKey firmkey = null;
      for ( int i = 0; i < this.firmKeys.Count; i++ )
      {
        firmkey = this.firmKeys[ i ];
        // Removed firm keys are hidden in addition to deleted ones, which is different from hard
        // keys.
        if ( firmkey != null && !firmkey.Deleted && !firmkey.Removed )
        {
          listfirmkeys.Add( firmkey );
        }
      }

      return listfirmkeys;
    }

    /// <summary>
    /// Gets the number of firm keys.
    /// </summary>
    public virtual int FirmKeyCount
    {
      get
      {
        FirmKey firmkey = null;
        int j = 0;
        for ( int i = 0; i < this.firmKeys.Count; i++ )
        {
          firmkey = this.firmKeys[ i ];
          if ( firmkey != null && !firmkey.Deleted && !firmkey.Removed )
          {
            j++;
          }
        }

        return j;
      }
    }

    /// <summary>
    /// Gets the index of a firm key without considering the deleted firm keys.
    /// </summary>
    /// <param name="firmKey">The firmKey to search for.</param>
    public virtual int IndexOf( FirmKey firmKey )
    {
      if ( firmKey == null || firmKey.Deleted )
      {
        return -1;
      }

      int j = this.firmKeys.IndexOf( firmKey );
      int k = 0;
      for ( int i = 0; i < j; i++ )
      {
        if ( this.firmKeys[ i ].Deleted )
        {
          k++;
        }
      }

      return j - k;
    }

    /// <summary>
    /// Gets the firmkey for a keyid (e.g. to check for existence or get direct access).
    /// </summary>
    /// <param name="keyId">Key id (e.g. KeyId.One).</param>
    /// <returns>FirmKey.</returns>
    public virtual FirmKey GetFirmKeyFromID( KeyId keyId )
    {
      for ( int i = 0; i < this.firmKeys.Count; i++ )
      {
        // Firm keys that are removed are skipped here as well as deleted ones.
        if ( firmKeys[ i ].KeyId == keyId && !firmKeys[ i ].Deleted && !firmKeys[ i ].Removed )
        {
          return this.firmKeys[ i ];
        }
      }

      return null;
    }

    /// <summary>
    /// Add a firm key.
    /// </summary>
    /// <param name="keyid">The id of the firm key to add.</param>
    /// <returns>The firm key.</returns>
    public virtual FirmKey AddFirmKey( KeyId keyid )
    {
      // get any existing, maybe deleted, firm key
      FirmKey firmkey = GetFirmKeyFromIDIncludingDeleted( keyid );
      if ( firmkey == null )
      {
        // create it because it does not exist
        // make a copy of the system defaults, try to get default system activity of the correct TSU type
        SystemActivity sysactivity = SystemProjectManager.Instance.GetDefaultSystemActivity();
        if ( sysactivity != null )
        {
          FirmKey sysfirmkey = sysactivity.GetFirmKeyFromID( keyid );
          if ( sysfirmkey != null )
          {
            firmkey = sysfirmkey.CreateCopy( aa ) as FirmKey;
          }
        }
        if ( firmkey == null )
        {
          firmkey = this.aa.CreateFirmKey();
          firmkey.KeyId = keyid;
        }
        firmkey.Parent = this;
        this.firmKeys.Add( firmkey );
      }
      else if ( firmkey.BaseDeleted )
      {
        firmkey.Restore();
      }

      // Returns null when the key ends up hidden, since IndexOf returns -1 for deleted keys.
      int outindex = IndexOf( firmkey );
      if ( outindex < 0 )
      {
        return null;
      }

      // Notify any subscribers of the firm key list change.
      if ( ab && FirmKeyListChanged != null )
      {
        int[] itemsIndex = new int[ 1 ];
        FirmKey[] items = new FirmKey[ 1 ];

        itemsIndex[ 0 ] = outindex;
        items[ 0 ] = firmkey;
        FirmKeyListChangeEventArgs args = new FirmKeyListChangeEventArgs( ParentEventArgs < FirmKey >.ChangeFlags.Added, 1, itemsIndex, items );
        OnFirmKeyListChanged( this, args );
      }

      return firmkey;
    }

    /// <summary>
    /// Add a new firm key read from the system config file.
    /// </summary>
    /// <param name="keyid">The id of the firm key to add.</param>
    /// <returns>The firm key.</returns>
    public virtual FirmKey AddNewFirmKeyFromSystemConfig( KeyId keyid )
    {
      // get any existing, maybe deleted, firm key
      FirmKey firmkey = GetFirmKeyFromIDIncludingDeleted( keyid );
      // When the key id already exists, the new key replaces the old one at the same index;
      // otherwise it is appended.
      int outindex = firmKeys.Count;
      if ( firmkey != null )
      {
        // remove
        outindex = firmKeys.IndexOf( firmkey );
        firmKeys.Remove( firmkey );
        firmkey.Dispose();
        firmkey = null;
      }

      // create it because it does not exist
      // make a copy of the system defaults, try to get default system activity of the correct TSU type
      SystemActivity sysactivity = null;
      Project project = SystemProjectManager.Instance.GetSystemProject( SolutionManager.Instance.ActiveProject.ProntoType );
      if ( project != null )
      {
        sysactivity = project.GetSystemActivity();
      }
      if ( sysactivity != null )
      {
        FirmKey sysfirmkey = sysactivity.GetFirmKeyFromID( keyid );
        if ( sysfirmkey != null )
        {
          firmkey = sysfirmkey.CreateCopy( aa ) as FirmKey;
        }
      }
      if ( firmkey == null )
      {
        firmkey = this.aa.CreateFirmKey();
        firmkey.KeyId = keyid;
      }
      firmkey.Parent = this;
      this.firmKeys.Insert( outindex, firmkey );

      // Notify any subscribers of the firm key list change.
      if ( ab && FirmKeyListChanged != null )
      {
        int[] itemsIndex = new int[ 1 ];
        FirmKey[] items = new FirmKey[ 1 ];

        itemsIndex[ 0 ] = outindex;
        items[ 0 ] = firmkey;
        FirmKeyListChangeEventArgs args = new FirmKeyListChangeEventArgs( ParentEventArgs < FirmKey >.ChangeFlags.Added, 1, itemsIndex, items );
        OnFirmKeyListChanged( this, args );
      }

      return firmkey;
    }

    /// <summary>
    /// Remove a firm key.
    /// </summary>
    /// <param name="keyid">The id of the firm key to remove.</param>
    /// <returns>The firm key.</returns>
    public virtual FirmKey RemoveFirmKey( KeyId keyid )
    {
      FirmKey firmkey = GetFirmKeyFromIDIncludingDeleted( keyid );
      if ( firmkey == null )
      {
        return null;
      }

      // A key that is already deleted is returned as is, without firing a second Deleted event.
      if ( firmkey.BaseDeleted )
      {
        return firmkey;
      }

      int outindex = IndexOf( firmkey );
      firmkey.Delete();

      // Notify any subscribers of the firm key list change.
      if ( ab && FirmKeyListChanged != null )
      {
        int[] itemsIndex = new int[ 1 ];
        FirmKey[] items = new FirmKey[ 1 ];

        itemsIndex[ 0 ] = outindex;
        items[ 0 ] = firmkey;
        FirmKeyListChangeEventArgs args = new FirmKeyListChangeEventArgs( ParentEventArgs < FirmKey >.ChangeFlags.Deleted, 1, itemsIndex, items );
        OnFirmKeyListChanged( this, args );
      }

      return firmkey;
    }

    /// <summary>
    /// Add a firm key.
    /// </summary>
    /// <param name="key">The firm key to add.</param>
    public virtual void AddFirmKey( FirmKey key )
    {
      if ( key == null )
      {
        return;
      }

      // check if key was present already => remove it
      FirmKey oldkey = GetFirmKeyFromIDIncludingDeleted( key.KeyId );
      // A key with the same id, even a deleted one, is disposed and replaced in place, keeping the
      // key order.
      int outindex = firmKeys.Count;
      if ( oldkey != null )
      {
        // remove
        outindex = firmKeys.IndexOf( oldkey );
        firmKeys.Remove( oldkey );
        oldkey.Dispose();
        oldkey = null;
      }

      // add
      firmKeys.Insert( outindex, key ); // should be put in same place than we removed it.
      key.Parent = this;

      // Notify any subscribers of the firm key list change.
      if ( ab && FirmKeyListChanged != null )
      {
        int[] itemsIndex = new int[ 1 ];
        FirmKey[] items = new FirmKey[ 1 ];

        itemsIndex[ 0 ] = IndexOf( key );
        items[ 0 ] = key;
        FirmKeyListChangeEventArgs args = new FirmKeyListChangeEventArgs( ParentEventArgs < FirmKey >.ChangeFlags.Added, 1, itemsIndex, items );
        OnFirmKeyListChanged( this, args );
      }
    }

    /// <summary>
    /// Add a hard key.
    /// </summary>
    /// <param name="key">The hard key to add.</param>
    public virtual void AddHardKey( HardKey key )
    {
      if ( key == null )
      {
        return;
      }

      // check if key was present already => remove it
      HardKey oldkey = GetHardKeyFromIDIncludingDeleted( key.KeyId );
      int newindex = hardKeys.Count;
      if ( oldkey != null )
      {
        // remove
        newindex = hardKeys.IndexOf( oldkey );
        hardKeys.Remove( oldkey );
        oldkey.Dispose();
        oldkey = null;
      }

      // add
      hardKeys.Insert( newindex, key ); // should be put in same place than we removed it.
      key.Parent = this;
    }

    /// <summary>
    /// Adds the default key set to the activity, if it's not already present.
    /// </summary>
    public virtual void AddDefaultHardKeys()
    {
      // defaultKeysAdded makes this a one-time operation per activity; later calls return at once.
      if ( defaultKeysAdded )
      {
        return;
      }

      Collection < HardKey > defaulthardkeys = null;
      Collection < FirmKey > defaultfirmkeys = null;
      SystemProjectManager.Instance.GetDefaultKeysInfo( ProntoType, out defaulthardkeys, out defaultfirmkeys );

      if ( defaulthardkeys != null )
      {
        for ( int i = 0; i < defaulthardkeys.Count; i++ )
        {
          // Only non-deleted keys count here, so a key id whose key is deleted gets a new key
          // added next to it.
          HardKey key = GetHardKeyFromID( defaulthardkeys[ i ].KeyId );
          if ( key == null )
          {
            if ( defaulthardkeys[ i ].ElementType == ElementType.RotaryKey )
            {
              key = aa.CreateRotaryKey();
            }
            else
            {
              key = aa.CreateHardKey();
            }
            key.KeyId = defaulthardkeys[ i ].KeyId;
            hardKeys.Add( key );
            key.Parent = this;
          }
        }
      }

      defaultKeysAdded = true;
    }

    /// <summary>
    /// Adds the missing firm keys to the activity.
    /// </summary>
    public virtual void AddMissingFirmKeys()
    {
      Collection < HardKey > defaulthardkeys = null;
      Collection < FirmKey > defaultfirmkeys = null;
      SystemProjectManager.Instance.GetDefaultKeysInfo( ProntoType, out defaulthardkeys, out defaultfirmkeys );
      if ( defaultfirmkeys != null )
      {
        for ( int i = 0; i < defaultfirmkeys.Count; i++ )
        {
          // Deleted firm keys count as present, so a key the user removed is not brought back.
          FirmKey key = GetFirmKeyFromIDIncludingDeleted( defaultfirmkeys[ i ].KeyId );
          if ( key == null )
          {
            // create a copy from systemproject
            key = defaultfirmkeys[ i ].CreateCopy( aa ) as FirmKey;
            if ( key == null )
            {
              key = aa.CreateFirmKey();
              key.KeyId = defaultfirmkeys[ i ].KeyId;
            }

            firmKeys.Add( key );
            key.Parent = this;
            // A newly added firm key that is not punch-through is added in the deleted state.
            if ( !key.PunchThrough )
            {
              key.Delete();
            }
          }
        }
      }
    }

    /// <summary>
    /// Adds the default firmkeys to the activity, if they are not already present.
    /// </summary>
    public virtual void AddDefaultFirmKeys()
    {
      Collection < HardKey > defaulthardkeys = null;
      Collection < FirmKey > defaultfirmkeys = null;
      SystemProjectManager.Instance.GetDefaultKeysInfo( ProntoType, out defaulthardkeys, out defaultfirmkeys );
      if ( defaultfirmkeys != null )
      {
        for ( int i = 0; i < defaultfirmkeys.Count; i++ )
        {
          FirmKey key = GetFirmKeyFromIDIncludingDeleted( defaultfirmkeys[ i ].KeyId );
          if ( key == null )
          {
            key = defaultfirmkeys[ i ].CreateCopy( aa ) as FirmKey;
            if ( key == null )
            {
              key = aa.CreateFirmKey();
              key.KeyId = defaultfirmkeys[ i ].KeyId;
            }

            firmKeys.Add( key );
            key.Parent = this;
          }
        }
      }
    }

    /// <summary>
    /// Gets the hard keys even if they are deleted.
    /// </summary>
    /// <returns>List with the hardkeys, including the deleted ones.</returns>
    public virtual Collection < HardKey > GetHardKeysIncludingDeleted()
    {
      Collection < HardKey > listhardkeys = new Collection < HardKey >();
      HardKey hardkey = null;
      for ( int i = 0; i < this.hardKeys.Count; i++ )
      {
        hardkey = this.hardKeys[ i ];
        if ( hardkey != null )
        {
          listhardkeys.Add( hardkey );
        }
      }

      return listhardkeys;
    }

    /// <summary>
    /// Gets the firm keys even if they are deleted.
    /// </summary>
    /// <returns>List with the firmkeys, including the deleted ones.</returns>
    public virtual Collection < FirmKey > GetFirmKeysIncludingDeleted()
    {
      Collection < FirmKey > listfirmkeys = new Collection < FirmKey >();
      FirmKey firmkey = null;
      for ( int i = 0; i < this.firmKeys.Count; i++ )
      {
        firmkey = this.firmKeys[ i ];
        if ( firmkey != null )
        {
          listfirmkeys.Add( firmkey );
        }
      }

      return listfirmkeys;
    }

    /// <summary>
    /// Gets the hard key for a keyid (e.g. to check for existence or get direct access).
    /// </summary>
    /// <param name="keyId">Key id (e.g. KeyId.One).</param>
    /// <returns>HardKey.</returns>
    public virtual HardKey GetHardKeyFromIDIncludingDeleted( KeyId keyId )
    {
      for ( int i = 0; i < this.hardKeys.Count; i++ )
      {
        if ( hardKeys[ i ].KeyId == keyId )
        {
          return this.hardKeys[ i ];
        }
      }

      return null;
    }

    /// <summary>
    /// Gets the firmkey for a keyid (e.g. to check for existence or get direct access).
    /// </summary>
    /// <param name="keyId">Key id (e.g. KeyId.One).</param>
    /// <returns>FirmKey.</returns>
    public virtual FirmKey GetFirmKeyFromIDIncludingDeleted( KeyId keyId )
    {
      for ( int i = 0; i < this.firmKeys.Count; i++ )
      {
        if ( firmKeys[ i ].KeyId == keyId )
        {
          return this.firmKeys[ i ];
        }
      }

      return null;
    }

    #endregion

    #endregion

    /// <summary>
    /// Creates a copy of this activity, and all its items, with the datamanager
    /// referred to as the parameter. Note that sub-items referring to things
    /// that are outside the datamanager will be glitched with respect to references
    /// that are no longer valid in the copy.
    /// </summary>
    /// <remarks>The attribute "favorite" isn't copied.</remarks>
    /// <param name="usedatamanager">The datamanager to which the copy will refer.</param>
    /// <returns>A new activity which is an exact copy of this one.</returns>
    public override Element CreateCopy( DataManager usedatamanager )
    {
      System.Collections.Generic.Dictionary<Element, Element> substitutiontable = new Dictionary<Element, Element>();
      Element e = CreateCopy( usedatamanager, substitutiontable );
      // Links are only rewritten when the copy produced substitutions.
      if(substitutiontable.Count > 0)
      {
        e.SubstituteLinks( substitutiontable );
      }

      return e;
    }

    /// <summary>
    /// Creates a copy of this activity with the given datamanager, and resolves
    /// links against the given substitution table
    /// </summary>
    /// <param name="usedatamanager">The datamanager to try linking against.</param>
    /// <param name="substitutiontable">The external reference table</param>
    /// <returns>An new activity object which is an exact copy of this one.</returns>
    public override Element CreateCopy( DataManager usedatamanager, Dictionary < Element, Element > substitutiontable )
    {
      if ( usedatamanager == null || substitutiontable == null ) return null;

      Activity activitycopy = usedatamanager.CreateBlankActivity();
      // The original is recorded in the substitution table before the children are copied, so
      // links in copied children can be pointed at the copy.
      substitutiontable.Add( this, activitycopy );

      activitycopy.Name = Name;
      activitycopy.ProntoScriptName = ProntoScriptName;
      activitycopy.ProntoScript = ProntoScript;
      activitycopy.ProntoType = ProntoType;
      activitycopy.StretchBackground = StretchBackground;

      if ( backgroundImage != null )
        activitycopy.BackgroundImage = usedatamanager.CreateImageElement( backgroundImage );

      // Pages
      Page pagecopy;
      Page pageorig;
      for ( int i = 0; i < this.pages.Count; i++ )
      {
        pageorig = this.pages[ i ] as Page;
        if ( pageorig != null && !pageorig.Deleted )
        {
          pagecopy = pageorig.CreateCopy( usedatamanager, substitutiontable ) as Page;
          activitycopy.AddPage( pagecopy );
        }
      }

      // Hardkeys
      HardKey hardkeycopy;
      HardKey hardkeyorig;
      for ( int i = 0; i < hardKeys.Count; i++ )
      {
        hardkeyorig = hardKeys[ i ] as HardKey;
        if ( hardkeyorig != null && !hardkeyorig.Deleted )
        {
          hardkeycopy = hardkeyorig.CreateCopy( usedatamanager, substitutiontable ) as HardKey;
          activitycopy.AddHardKey( hardkeycopy );
        }
      }

      // Firmkeys
      FirmKey firmkeycopy;
      FirmKey firmkeyorig;
      for ( int i = 0; i < firmKeys.Count; i++ )
      {
        firmkeyorig = firmKeys[ i ] as FirmKey;
        // BaseDeleted is used here rather than Deleted, so firm keys that are hidden in some other
        // way are still copied.
        if ( firmkeyorig != null && !firmkeyorig.BaseDeleted )
        {
          firmkeycopy = firmkeyorig.CreateCopy( usedatamanager, substitutiontable ) as FirmKey;
          activitycopy.AddFirmKey( firmkeycopy );
        }
      }

      // Includes
      Collection < ICfInclude > icllist = GetIncludes();
      for ( int i = 0; i < icllist.Count; i++ )
      {
        Include includeorig = icllist[ i ] as Include;
        if ( includeorig != null )
        {
          Include includenew = includeorig.CreateCopy( usedatamanager ) as Include;
          activitycopy.AddInclude( includenew );
        }
      }

      // Default keys are filled in after the copied keys are added, so copied keys take
      // precedence.
      activitycopy.AddDefaultHardKeys();
      activitycopy.AddMissingFirmKeys();
      activitycopy.ActionList = ActionList.CreateCopy( usedatamanager, substitutiontable ) as ActionList;
      return activitycopy;
    }

    /// <summary>
    /// Looks at the substitution table and replaces linked elements to match
    /// (in the clone object).
    /// </summary>
    /// <param name="substitutiontable">A hashtable of possible links to replace with.</param>
    public override void SubstituteLinks( Dictionary < Element, Element > substitutiontable )
    {
      if ( this.actionList != null )
      {
        actionList.SubstituteLinks( substitutiontable );
      }

      for ( int i = 0; i < pages.Count; i++ )
      {
        pages[ i ].SubstituteLinks( substitutiontable );
      }

      for ( int i = 0; i < hardKeys.Count; i++ )
      {
        hardKeys[ i ].SubstituteLinks( substitutiontable );
      }
    }

    /// <summary>
    /// Removes any links to external elements.
    /// </summary>
    public override void ClearExternalLinks()
    {
      if ( this.actionList != null )
      {
        actionList.ClearExternalLinks();
      }

      for ( int i = 0; i < pages.Count; i++ )
      {
        pages[ i ].ClearExternalLinks();
      }

      for ( int i = 0; i < hardKeys.Count; i++ )
      {
        hardKeys[ i ].ClearExternalLinks();
      }
    }

    #region Drag & drop support

    public override DragOperation DragOperation
    {
      get
      {
        return dragOperation;
      }
    }

    public override Cursor DragCursor
    {
      get
      {
        return dragCursor;
      }
      set
      {
        dragCursor = value;
      }
    }

    public override string DragDescription
    {
      get
      {
        return dragDescription;
      }
    }

    public override void SetKeyState()
    {
      // Ctrl+left-drag copies, Alt+left-drag replaces, and a plain left-drag moves; with other
      // buttons the previous operation is kept.
      if ( Control.MouseButtons == MouseButtons.Left && Control.ModifierKeys == Keys.Control )
      {
        dragOperation = DragOperation.ActivityCopy;
        dragCursor = MainForm.CopyCursor;
        dragDescription = Program.RM.GetString( "ActivityCopy" );
      }
      else if ( Control.MouseButtons == MouseButtons.Left && Control.ModifierKeys == Keys.Alt )
      {
        dragOperation = DragOperation.ActivityReplace;
        dragCursor = MainForm.ReplaceJumpsCursor;
        dragDescription = Program.RM.GetString( "ActivityReplace" );
      }
      else if ( Control.MouseButtons == MouseButtons.Left )
      {
        dragOperation = DragOperation.ActivityMove;
        dragCursor = MainForm.MoveCursor;
        dragDescription = Program.RM.GetString( "ActivityMove" );
      }
    }

    /// <summary>
    /// Shows that activity can be dragged.
    /// </summary>
    /// <returns>Always true.</returns>
    public override bool IsDragAllowed()
    {
      return true;
    }

    /// <summary>
    /// Determines whether a dragged element can be dropped onto this one.
    /// </summary>
    /// <param name="draggedElement">Dragged object.</param>
    /// <returns>True if it can be dropped.</returns>
    public override bool IsDropAllowed( Element draggedElement )
    {
      if ( draggedElement == null )
      {
        return false;
      }

      switch ( draggedElement.ElementType )
      {
        case ElementType.Page:
          {
            Page page = draggedElement as Page;
            // Only normal pages may be dropped; overlay and other page types are refused.
            if ( page == null || page.Type != PageType.Normal )
            {
              return false;
            }

            // dropping on activity, most probable case
            if ( ElementType == ElementType.Activity || ElementType == ElementType.HomeActivity )
            {
              return true;
            }

            return false;
          }
        case ElementType.Activity:
        case ElementType.HomeActivity:
        case ElementType.SystemActivity:
        case ElementType.IMergeServerActivity:
        case ElementType.LutronLightingActivity:
        case ElementType.EscientServerActivity:
        case ElementType.WindowsMediaCenterActivity:
          {
            // dropping an activity
            return true;
          }
        default:
          {
            return false;
          }
      }
    }
    #endregion

    #region Edit support

    /// <summary>
    /// Returns whether a cut/move is allowed on the item.
    /// </summary>
    /// <returns>Always true as anything can be cut/moved.</returns>
    public override bool IsCutAllowed()
    {
      return true;
    }

    /// <summary>
    /// Returns whether a copy/move is allowed on the item.
    /// </summary>
    /// <returns>Always true as anything can be copied/moved.</returns>
    public override bool IsCopyAllowed()
    {
      return true;
    }

    /// <summary>
    /// Returns whether a paste is allowed on the item.
    /// </summary>
    /// <param name="contentType">The content type to test.</param>
    /// <returns>True if paste is allowed.</returns>
    public override bool IsPasteAllowed( ClipboardContentType contentType )
    {
      switch ( contentType )
      {
        case ClipboardContentType.Activity:
        case ClipboardContentType.Page:
          {
            return true;
          }
        case ClipboardContentType.LutronLightingControlActivity:
        case ClipboardContentType.EscientServerActivity:
        case ClipboardContentType.IMergeServerActivity:
        case ClipboardContentType.WindowsMediaCenterActivity:
          // Special activities can only be pasted when the device supports them.
          return DeviceSpecManager.GetDeviceSpecs( DataManager.ProntoType ).SupportsSpecialActivities;
        default:
          {
            return false;
          }
      }
    }

    /// <summary>
    /// Returns whether a delete is allowed on the item.
    /// </summary>
    /// <returns>Always true as anything can be deleted.</returns>
    public override bool IsDeleteAllowed()
    {
      return true;
    }

    /// <summary>
    /// Returns whether a move up is allowed on the item.
    /// </summary>
    /// <returns>True if the previous activity is not the home activity.</returns>
    public override bool IsMoveUpAllowed()
    {
      Collection < Activity > activities = aa.GetActivities();
      if ( activities == null || activities.Count == 0 )
      {
        return false;
      }

      int i = activities.IndexOf( this );
      if ( i <= 0 )
      {
        return false;
      }

      Activity activity = activities[ i - 1 ];
      // An activity cannot move above the home activity.
      if ( activity == null || activity.ElementType == ElementType.HomeActivity )
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns whether a move down is allowed on the item.
    /// </summary>
    /// <returns>True if the activity is not the last one.</returns>
    public override bool IsMoveDownAllowed()
    {
      Collection < Activity > activities = aa.GetActivities();
      if ( activities == null || activities.Count == 0 )
      {
        return false;
      }

      int i = activities.IndexOf( this );
      if ( i == -1 )
      {
        return false;
      }

      if ( i >= activities.Count - 1 )
      {
        return false;
      }

      return true;
    }

    #endregion


    #region Other

    public int IndexOf( Include include )
    {
      // get the position of the include minus the deleted ones
      return GetIncludes().IndexOf( include );
    }

    public int IndexOfIncludingDeleted( Include include )
    {
      return includes.IndexOf( include );
    }

    public int RemoveInclude( Include include )
    {
      if ( include == null )
      {
        return -1;
      }

      int outindex = IndexOf( include );
      if ( outindex < 0 )
      {
        return outindex;
      }

      int positionwithoutdeleted = outindex;
      includes.Remove( include );

      // Notify any subscribers of the include list change.
      if ( ab && IncludeListChanged != null )
      {
        int[] indexes = new int[ 1 ];
        Include[] coldelete = new Include[ 1 ];
        indexes[ 0 ] = positionwithoutdeleted;
        coldelete[ 0 ] = include;

        IncludeListChangeEventArgs args = new IncludeListChangeEventArgs( IncludeListChangeEventArgs.ChangeFlags.Removed, 1, indexes, coldelete );
        OnIncludeListChanged( this, args );
      }

      return outindex;
    }

    /// <summary>
    /// Delete an array of includes.
    /// Event will be fired only once at the end of deleting all includes.
    /// </summary>
    /// <param name="collection">The includes to delete.</param>
    /// <returns>List with position of the deleted include, -1 for the not deleted ones.</returns>
    /// <see cref="DeleteInclude(Include)"/>
    public int[] DeleteIncludes( Include[] collection )
    {
      Collection < Include > include = new Collection < Include >( collection );
      return DeleteIncludes( include );
    }

    /// <summary>
    /// Delete an array of includes.
    /// Event will be fired only once at the end of deleting all includes.
    /// </summary>
    /// <param name="collection">The includes to delete.</param>
    /// <returns>List with position of the deleted include, -1 for the not deleted ones.</returns>
    /// <see cref="DeleteInclude(Include)"/>
    public int[] DeleteIncludes( Collection < Include > collection )
    {
      if ( collection == null )
      {
        return null;
      }

      bool tmp = ab;
      ab = false;

      int[] positionoutindex = new int[ collection.Count ];
      int[] tmppositionwithoutdeleted = new int[ collection.Count ];
      int positionpointer = 0;
      // Includes are deleted from last to first, so positions of includes not yet processed are
      // not shifted by earlier deletions.
      for ( int i = collection.Count - 1; i >= 0; i-- )
      {
        // The position is read before DeleteInclude marks the include deleted, because IndexOf
        // skips deleted includes.
        tmppositionwithoutdeleted[ positionpointer ] = GetIncludes().IndexOf( collection[ i ] );
        positionoutindex[ positionpointer ] = DeleteInclude( collection[ i ] );
        positionpointer++;
      }

      ab = tmp;

      // Notify any subscribers of the library list change.
      if ( ab && IncludeListChanged != null )
      {
        Include[] items = new Include[ collection.Count ];

        int no2delete = 0;
        for ( int i = 0; i < collection.Count; i++ )
        {
          // Entries that were not found are left out, so the first no2delete entries pair up.
          if ( tmppositionwithoutdeleted[ i ] >= 0 )
          {
            tmppositionwithoutdeleted[ no2delete ] = tmppositionwithoutdeleted[ i ];
            items[ no2delete ] = collection[ collection.Count - 1 - i ];
            no2delete++;
          }
        }

        // Positions and items are both stored in reverse order of the collection.
        IncludeListChangeEventArgs args = new IncludeListChangeEventArgs( IncludeListChangeEventArgs.ChangeFlags.Deleted, no2delete, tmppositionwithoutdeleted, items );
        OnIncludeListChanged( this, args );
      }

      return positionoutindex;
    }
    #endregion

    #region Notification methods

    /// <summary>
    /// Sends notification event with the IncludeListChangeEventArgs specified.
    /// </summary>
    /// <param name="args">The args to use in the notification.</param>
    public virtual void Notify( IncludeListChangeEventArgs args )
    {
      // Notify switches notifications on for good before raising the event, so they stay on for
      // later changes too.
      ab = true;
      OnIncludeListChanged( this, args );
    }

    /// <summary>
    /// Sends notification event with the PageListChangeEventArgs specified.
    /// </summary>
    /// <param name="args">The args to use in the notification.</param>
    public virtual void Notify( PageListChangeEventArgs args )
    {
      ab = true;
      OnPageListChanged( this, args );
    }

    /// <summary>
    /// Sends notification event with the FirmKeyListChangeEventArgs specified.
    /// </summary>
    /// <param name="args">The args to use in the notification.</param>
    public virtual void Notify( FirmKeyListChangeEventArgs args )
    {
      ab = true;
      OnFirmKeyListChanged( this, args );
    }

    /// <summary>
    /// Sends notification event with the ActivityAttributeChangeEventArgs specified.
    /// </summary>
    /// <param name="args">The args to use in the notification.</param>
    public virtual void Notify( ActivityAttributeChangeEventArgs args )
    {
      ab = true;
      OnActivityAttributeChanged( this, args );
    }

    /// <summary>
    /// Sends notification event with the MultipleItemAttributeChangeEventArgs specified.
    /// </summary>
    /// <param name="args">The args to use in the notification.</param>
    public virtual void Notify( MultipleItemAttributeChangeEventArgs args )
    {
      ab = true;
      OnMultipleItemAttributeChanged( this, args );
    }
    #endregion

    #region Activity state

    /// <summary>
    /// Sets one or more activity state flags and propagates a validity change.
    /// </summary>
    /// <param name="more">The flags to set.</param>
    private void SetState( ActivityStateFlags more )
    {
      // Propagation happens only when the flags change, so repeating a set call raises no events.
      ActivityStateFlags newstate = activitystate | more;
      if ( activitystate != newstate )
      {
        activitystate = newstate;
        PropagateState( new ElementEventArgs( ElementEventArgs.ChangeFlags.Validity, this ) );
      }
    }

    /// <summary>
    /// Clears one or more activity state flags and propagates a validity change.
    /// </summary>
    /// <param name="less">The flags to clear.</param>
    private void ResetState( ActivityStateFlags less )
    {
      ActivityStateFlags newstate = activitystate & ~less;
      if ( activitystate != newstate )
      {
        activitystate = newstate;
        PropagateState( new ElementEventArgs( ElementEventArgs.ChangeFlags.Validity, this ) );
      }
    }

    /// <summary>
    /// Passes a state change on to links, pages, keys and the action list.
    /// </summary>
    /// <param name="e">The state change.</param>
    protected override void PropagateState( ElementEventArgs e )
    {
      if ( links != null )
      {
        for ( int i = 0; i < links.Count; i++ )
        {
          links[ i ].OnTargetValidityChange( e );
        }
      }

      if ( pages != null )
      {
        for ( int i = 0; i < pages.Count; i++ )
        {
          pages[ i ].ParentStateChanged( e );
        }
      }

      if ( hardKeys != null )
      {
        for ( int i = 0; i < hardKeys.Count; i++ )
        {
          hardKeys[ i ].ParentStateChanged( e );
        }
      }

      if ( firmKeys != null )
      {
        for ( int i = 0; i < firmKeys.Count; i++ )
        {
          firmKeys[ i ].ParentStateChanged( e );
        }
      }

      if ( actionList != null )
      {
        actionList.ParentStateChanged( e );
      }

      OnElementStateChanged( this, e );
    }

    /// <summary>
    /// Recalculates the activity state and propagates any change.
    /// </summary>
    /// <returns>The state changes.</returns>
    protected override ElementEventArgs CheckAndSetState()
    {
      ElementEventArgs args = base.CheckAndSetState();
      ActivityStateFlags newstate = ActivityStateFlags.None;
      // This counts deleted pages too, unlike the page operations, which update NoPages from
      // PageCount.
      if ( pages == null || pages.Count == 0 )
      {
        newstate |= ActivityStateFlags.NoPages;
      }

      if ( string.IsNullOrEmpty( Name ) )
      {
        newstate |= ActivityStateFlags.NoName;
      }

      // Validity is added to the changes only when the activity flags actually differ.
      if ( activitystate != newstate )
      {
        activitystate = newstate;
        args.WhatChanged = args.WhatChanged | ElementEventArgs.ChangeFlags.Validity;
      }

      if ( args.WhatChanged != 0 )
      {
        PropagateState( args );
      }

      return args;
    }

    /// <summary>
    /// Gets whether the activity has no name.
    /// </summary>
    protected bool NoName
    {
      get
      {
        return ( activitystate & ActivityStateFlags.NoName ) == ActivityStateFlags.NoName;
      }
    }

    /// <summary>
    /// Gets whether the activity has no pages.
    /// </summary>
    protected bool NoPages
    {
      get
      {
        return ( activitystate & ActivityStateFlags.NoPages ) == ActivityStateFlags.NoPages;
      }
    }

    /// <summary>
    /// Forwards firm key changes of the system activity for the punch-through firm keys of this activity.
    /// </summary>
    /// <param name="sender">The system activity.</param>
    /// <param name="e">The firm key list changes.</param>
    private void sysactivity_FirmKeyListChanged( object sender, FirmKeyListChangeEventArgs e )
    {
      FirmKey firmkey = null;
      FirmKey[] items = new FirmKey[ e.Count ];
      int[] itemsIndex = new int[ e.Count ];
      int count = 0;
      for ( int i = 0; i < e.Count; i++ )
      {
        firmkey = GetFirmKeyFromIDIncludingDeleted( e.Item[ i ].KeyId );
        // Only punch-through firm keys pass system activity changes on to this activity's views.
        if ( firmkey != null && firmkey.PunchThrough )
        {
          itemsIndex[ count ] = IndexOf( firmkey );
          items[ count ] = firmkey;
          count++;
        }
      }

      if ( count > 0 )
      {
        FirmKeyListChangeEventArgs args = new FirmKeyListChangeEventArgs( e.WhatChanged, count, itemsIndex, items );
        OnFirmKeyListChanged( this, args );
      }
    }
    #endregion

    #region Interfaces

    /// <summary>
    /// This flag holds the state of the element. It is used to pass
    /// information about the validity of the activity element..
    /// </summary>
    [FlagsAttribute]
    protected enum ActivityStateFlags : short
    {
      /// <summary>
      /// No errors to report - no bits set.
      /// </summary>
      None = 0,

      /// <summary>
      /// Element has no pages.
      /// </summary>
      NoPages = 1,

      /// <summary>
      /// Activity has no name.
      /// </summary>
      NoName = 32,

      /// <summary>
      /// The default state of a new activity.
      /// </summary>
      DefaultState = NoPages | NoName // A new activity has no pages/name initially.
    }

    /// <summary>
    /// Makes the hard key of a firm key open the overlay page.
    /// </summary>
    /// <param name="overlayFirmKey">keyID of the firm key</param>
    /// <param name="page">The overlay page.</param>
    private void AddOverlayActionToFirmKey( KeyId overlayFirmKey, OverlayPage page )
    {
      if ( overlayFirmKey != KeyId.Invalid )
      {
        HardKey hardkey = GetHardKeyFromID( overlayFirmKey );
        OverlayAction action = DataManager.CreateOverlayAction();
        action.Page = page;
        // The hard key behind the firm key stops punching through and now only opens the overlay,
        // so its action list and ProntoScript are cleared.
        hardkey.PunchThrough = false;
        hardkey.ActionList.RemoveAllActions();
        hardkey.ActionList.AddAction( action );
        hardkey.IsProntoScriptActive = false;
        hardkey.ProntoScript = "";

        FirmKey firmkey = GetFirmKeyFromID( overlayFirmKey );
        if ( firmkey != null )
        {
          firmkey.Label.UseText = true;
          firmkey.Label.Text = "Menu";
        }
      }
    }

    /// <summary>
    /// Restores the link to update HardKey information when HK is not found in Activity. (because of import RuleBased operation)
    /// </summary>
    public void RestoreLinkToHardKeyUpdates()
    {
      Collection < HardKey > hardkeys = GetHardKeys();
      foreach ( HardKey hk in hardkeys )
      {
        hk.SubscribeOrUnsubscribeToHardKeyAttributeChangedEvents();
      }

      Collection < Page > pages = GetPages();
      foreach ( Page page in pages )
      {
        Collection < Item > items = page.GetItems();
        foreach ( Item itm in items )
        {
          ButtonItem btn = itm as ButtonItem;

          if ( btn != null )
          {
            btn.SubscribeToLinkedHardKeyEvents();
          }
        }
      }
    }

    /// <summary>
    /// Converts the current activity into a wallpanel
    /// </summary>
    /// <param name="overlayFirmKey">keyID of overlay page</param>
    /// <returns>Success</returns>
    public virtual bool ConvertToWallPanel( KeyId overlayFirmKey )
    {
      // Only Firm1 to Firm5 or Invalid are accepted; Invalid turns the activity into a wall panel
      // without binding a key.
      switch ( overlayFirmKey )
      {
        case KeyId.Firm1:
        case KeyId.Firm2:
        case KeyId.Firm3:
        case KeyId.Firm4:
        case KeyId.Firm5:
        case KeyId.Invalid:
          // these are valid - allow onwards
          break;
        default:
          // complain
          throw new ArgumentException( "overlayFirmKey should refer to a FirmKey or to the \'invalid\' key." );
      }

      // An activity that already has an overlay only gets the key bound to it; no pages are added.
      if ( HasOverlayPage )
      {
        // wallpanel already, disregard 'firmkeys'
        // just add the forward jump to menu key
        if ( overlayFirmKey != KeyId.Invalid )
        {
          AddOverlayActionToFirmKey( overlayFirmKey, GetOverlayPage() );
        }

        return true;
      }

      bool success = false;
      Page morekeys = DataManager.CreateMoreKeysPageForActivity( this );
      OverlayPage overlay = DataManager.CreateOverlayPageForActivity( this );
      if ( overlay == null || morekeys == null )
      {
        string message = String.Format( Program.RM.GetString( "OverlayPageNotFoundInSystemProject" ), Application.ProductName );
        MessageBox.Show( message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand );
        Log.Error( message );
        success = false;
      }
      else
      {
        AddPage( overlay );
        AddPage( morekeys );
        // fix the firmkey -> hardbutton link
        if ( overlayFirmKey != KeyId.Invalid ) // if the overlaykey was not forwarded, skip it
        {
          HardKey fw = GetHardKeyFromID( overlayFirmKey );
          // there should be a fw, because referred to the lowest firmkeys (1-3)... BUT it is possible not to have!
          Log.Assert( fw != null, "Firmkey (hardbutton) should be found and therefor cannot be null" );
          if ( fw != null )
          {
            Collection < Item > items = morekeys.GetItems();
            for ( int i = 0; i < items.Count; ++i )
            {
              ButtonItem item = items[ i ] as ButtonItem;
              // The first button tagged PS_ORG_FIRMKEY on the more-keys page takes over the
              // original firm key's script, actions and name.
              if ( item != null && item.ProntoScriptName.Equals( "PS_ORG_FIRMKEY", StringComparison.InvariantCultureIgnoreCase ) )
              {
                item.ProntoScriptName = fw.ProntoScriptName;
                item.ActionList = fw.ActionList.CreateCopy( DataManager ) as ActionList;
                item.ProntoScript = fw.ProntoScript;
                item.IsProntoScriptActive = fw.IsProntoScriptActive;
                item.Label.Text = item.Label.Text + " " + fw.ProntoScriptName.Substring( "PS_FIRM_".Length - 1 );
                break; // of the for loop
              }
            }

            // put overlay into the overlay key
            AddOverlayActionToFirmKey( overlayFirmKey, overlay );
          }
        }

        // Hard key and button subscriptions are renewed after the pages and key actions have
        // changed.
        RestoreLinkToHardKeyUpdates();

        success = true;
      }

      return success;
    }

    /// <summary>
    /// Returns whether an insert Overlay Page is allowed on the item.
    /// </summary>
    /// <returns>true if an insert Overlay Page is allowed.</returns>
    public virtual bool IsInsertOverlayPageAllowed()
    {
      bool allowed = false;
      // Only normal and home activities allow an overlay page, and only one.
      if ( Type == ActivityType.Home || Type == ActivityType.Normal )
      {
        allowed = !HasOverlayPage;
      }

      return allowed;
    }

    /// <summary>
    /// Subscribes the OnLibraryFileModifiedOrDeleted() handler to be called (by the File Checker) when a library file is modified or deleted.
    /// </summary>
    /// <param name="include">Object of Include class</param>
    private void SubscribeToLibraryFileChangedEvent(Include include)
    {
      include.LibraryObject.FileChangedOrDeleted += new EventHandler<LibraryFileEventArgs>(OnLibraryFileModifiedOrDeleted);
    }

    /// <summary>
    /// Un-subscribes from the local event handler OnLibraryFileModifiedOrDeleted()
    /// So that it will not be called by the File Checker when a library file is modified or deleted.
    /// </summary>
    /// <param name="include">Object of Include class</param>
    private void UnsubscribeToLibraryFileChangedEvent(Include include)
    {
      include.LibraryObject.FileChangedOrDeleted -= new EventHandler<LibraryFileEventArgs>(OnLibraryFileModifiedOrDeleted);
    }

    /// <summary>
    /// Called whenever the Include.Path or Library file is modified or deleted.
    /// </summary>
    /// <param name="sender">The object which send this event</param>
    /// <param name="e">LibraryFileEventArgs which tells if file is modified or deleted</param>
    private void OnLibraryFileModifiedOrDeleted(object sender, LibraryFileEventArgs e)
    {
      // This handler checks the event directly instead of the ab flag, so file changes are
      // reported even while list events are suppressed.
      if ( this.IncludeListChanged != null )
      {
        //Tell the caller if it is a modify or delete
        IncludeListChangeEventArgs args;
        if (e.Deleted)
        {
          args = new IncludeListChangeEventArgs(IncludeListChangeEventArgs.ChangeFlags.FileDeleted);
        }
        else
        {
          args = new IncludeListChangeEventArgs(IncludeListChangeEventArgs.ChangeFlags.FileModified);
        }

        Collection < ICfInclude > includeCol = GetIncludes();
        for (int i = 0; i < includeCol.Count; i++)
        {
          // The index is taken among non-deleted includes, which is how views number them.
          if (includeCol[i].LibraryObject == sender as LibraryObjectBase)
          {
            args.Count = 1;
            args.Index = new int[] { i };
            args.Item = new Include[] { includeCol[i] as Include };
            this.IncludeListChanged(this, args);
            break;
          }
        }
      }
    }
    #endregion
    
    #region member variables

    protected ActivityStateFlags activitystate = ActivityStateFlags.DefaultState;

    protected Cursor dragCursor = Cursors.Default;
    protected string dragDescription = "";

    /// <summary>
    /// Name of the Activity.
    /// </summary>
    private string name;

    /// <summary>
    /// The ProntoScript content
    /// </summary>
    private string prontoScript;

    /// <summary>
    /// The ProntoScript name.
    /// </summary>
    private string prontoScriptName;

    /// <summary>
    /// Background image.
    /// </summary>
    protected ImageElement backgroundImage;

    /// <summary>
    /// Background image stretch attribute.
    /// </summary>
    private bool backgroundImageStretch;

    /// <summary>
    /// Background image id. Used in import to substitute with background image whe it exists.
    /// </summary>
    private uint backgroundImageId = 0;

    /// <summary>
    /// List of pages.
    /// </summary>
    protected Collection < Page > pages;

    /// <summary>
    /// List of hard keys.
    /// </summary>
    protected Collection < HardKey > hardKeys;

    /// <summary>
    /// List of firm keys.
    /// </summary>
    protected Collection < FirmKey > firmKeys;

    /// <summary>
    /// Action list.
    /// </summary>
    protected ActionList actionList;

    /// <summary>
    /// Collection of include structures.
    /// </summary>
    protected Collection < Include > includes;

    /// <summary>
    /// Shows whether a activity already has the default hard keys.
    /// </summary>
    protected bool defaultKeysAdded;

    /// <summary>
    /// Used to determine the type of drag and drop operation
    /// being performed.
    /// </summary>
    protected DragOperation dragOperation;

    /// <summary>
    /// All links that refer to this activity.
    /// </summary>
    protected Collection < ILink < Activity, ActivityAttributeChangeEventArgs > > links;

    /// <summary>
    /// Action list.
    /// </summary>
    protected ActionList rotaryCWActionList;

    /// <summary>
    /// Action list.
    /// </summary>
    protected ActionList rotaryCCWActionList;

    private ProntoType m_prontoType;

    #endregion
  }
  #endregion
}
