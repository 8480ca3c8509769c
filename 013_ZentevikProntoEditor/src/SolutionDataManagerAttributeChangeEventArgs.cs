using System;

namespace Zentevik.Pronto.Editor
{
/// <summary>
/// Summary description for SolutionDataManagerAttributeChangeEventArgs.
/// </summary>
public class SolutionDataManagerAttributeChangeEventArgs : EventArgs
{
	/// <summary>
    /// Capable of holding multiple attribute flags that indicate which SolutionDataManagerAttributes have changed
    /// </summary>
	[Flags]
	public enum ChangeFlags : short {
        ///<summary> No change</summary>
        NoChange = 0,
        ///<summary> The Usercomment has changed</summary>
		Usercomments = 0x0001,
		///<summary> The Mastername has changed</summary>
		MasterProjectName = 0x0002
	};
   
	/// <summary>
	/// Variable indicating which element's attributes have changed.
	/// </summary>
    public ChangeFlags WhatChanged; 

    /// <summary>
    /// The constructor for SolutionDataManagerAttributeChange event.
    /// </summary>
    public SolutionDataManagerAttributeChangeEventArgs(ChangeFlags change)
    {
        // Several flags can be combined; use the Changed properties to test single bits.
        this.WhatChanged = change;
    }

	/// <summary>
	/// Contains the instance that caused the change (if known)
	/// </summary>
	public object Initiator;

	/// <summary>
	/// Test the Usercomments attribute.
	/// </summary>
	public bool UsercommentsChanged 
	{
		// Bit test, so it stays true when other flags are combined with it.
		get{ return (this.WhatChanged & ChangeFlags.Usercomments) == ChangeFlags.Usercomments; } 
	}

	/// <summary>
    /// Test the Mastername attribute.
    /// </summary>
    public bool MasterProjectNameChanged
    {
        get { return (this.WhatChanged & ChangeFlags.MasterProjectName) == ChangeFlags.MasterProjectName; }
    }
}
}
