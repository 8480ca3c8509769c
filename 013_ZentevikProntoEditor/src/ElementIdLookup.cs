using System.Collections.Generic;


/// <summary>
/// Lookup tables between element names and ids.
/// </summary>
class ElementIdLookup
{
    /// <summary>
    /// These are shared static tables, null until assigned elsewhere. Every user sees the same
    /// instance.
    /// </summary>
    internal static Dictionary<string, int> s_nameIdLut;
    internal static Dictionary<int, string> s_idNameLut;
}
