using System;

/// <summary>
///     Class containing more data for macro attribute change events
/// </summary>
public class MacroAttributeChangeEventArgs : EventArgs
{
    /// <summary>
    ///     Which fields has changed.
    /// </summary>
    [Flags]
    public enum ChangeFlags : short
    {
        NoChange = 0x0,
        Visibility = 0x1,
        Name = 0x2,
        ProntoScriptName = 0x4,
        ProntoScript = 0x8,
        ProntoScriptRepeatInterval = 0x10,
        Lock = 0x20,

        /// <summary>
        /// 0x1 | 0x2 | 0x4 | 0x8 | 0x20 = 0x2F. Including NoChange adds no bits.
        /// </summary>
        AllNew = NoChange | Visibility | Name | ProntoScriptName | ProntoScript | Lock
    }


    /// <summary>
    ///     Which fields has changed.
    /// </summary>
    public ChangeFlags WhatChanged;

    /// <summary>
    ///     Object that started the change.
    /// </summary>
    /// <remarks>
    ///     Should be used to avoid event handler conflicts when more than one instance
    ///     is listening to changes.
    /// </remarks>    
    public object Initiator;

    /// <summary>
    ///     Constructor
    /// </summary>
    /// <param name="change">Value telling what the change was</param>
    public MacroAttributeChangeEventArgs(ChangeFlags change)
    {
        // Initiator is left null. Callers that need it set the field afterwards.
        WhatChanged = change;
    }

    /// <summary>
    ///     Whether the macro visibility has changed
    /// </summary>
    public bool VisibilityChanged
    {
        // Each property tests its own bit, so it is true whenever that bit is present alongside
        // any others, including in AllNew.
        get { return ((WhatChanged & ChangeFlags.Visibility) == ChangeFlags.Visibility); }
    }

    /// <summary>
    ///     Whether the macro name has changed
    /// </summary>
    public bool NameChanged
    {
        get { return ((WhatChanged & ChangeFlags.Name) == ChangeFlags.Name); }
    }

    /// <summary>
    ///     Whether the ProntoScript name has changed
    /// </summary>
    public bool ProntoScriptNameChanged
    {
        get { return ((WhatChanged & ChangeFlags.ProntoScriptName) == ChangeFlags.ProntoScriptName); }
    }

    /// <summary>
    ///     Whether the ProntoScript script has changed
    /// </summary>
    public bool ProntoScriptChanged
    {
        get { return ((WhatChanged & ChangeFlags.ProntoScript) == ChangeFlags.ProntoScript); }
    }

    /// <summary>
    ///     Whether the lock has changed
    /// </summary>
    public bool LockChanged
    {
        get { return ((WhatChanged & ChangeFlags.Lock) == ChangeFlags.Lock); }
    }

    /// <summary>
    ///     Whether the pro ps repeat interval has changed
    /// </summary>
    public bool ProntoScriptRepeatIntervalChanged
    {
        get { return ((WhatChanged & ChangeFlags.ProntoScriptRepeatInterval) == ChangeFlags.ProntoScriptRepeatInterval); }
    }
}
