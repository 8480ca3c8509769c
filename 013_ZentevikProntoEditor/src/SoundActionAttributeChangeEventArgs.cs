using System;

namespace Zentevik.Pronto.Editor
{
/// <summary>
/// Summary description for AttributeChangeEventArgs.
/// </summary>
public class SoundActionAttributeChangeEventArgs : EventArgs
{
    /// <summary>
    /// Bit coded combination to tell which SoundAction attribute have changed.
    /// </summary>
    [Flags]
    public enum ChangeFlags : short
    {
        ///<summary> No Change</summary>
        NoChange = 0,

        ///<summary> The FileName has changed</summary>
        FileName = 0x0001
	};
    ///<summary>Holds the current ChangeFlags</summary>
    public ChangeFlags WhatChanged;

	    /// <summary>
    /// Create a new instance of the class, used when providing eventargs (in OnElementAttributeChanged) for SoundAction
    /// </summary>
    /// <param name="change">ChangeFlags indicates what attribute have changed</param>
    public SoundActionAttributeChangeEventArgs(ChangeFlags change)
    {
        // Callers here pass only FileName.
        this.WhatChanged = change;
    }

	/// <summary>
	/// Contains the instance that caused the change (if known)
	/// </summary>
	public object Initiator;

	
	/// <summary>
	/// Read only Property that tests the FileName attribute
	/// </summary>
	public bool FileNameChanged 
	{
		// Bit test, so it stays true when combined with other flags.
		get{ return (this.WhatChanged & ChangeFlags.FileName) == ChangeFlags.FileName;}
	} 
}
}
