/*
 * Declares the key kinds and the base key contract: a kind plus a KeyId, with the script name and
 * script inherited.
 */
using System;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public enum KeyType
    {
    Unknown=0,
    Hard=1,
    Firm=2
    }

    public interface ICfKey : ICfProntoScriptElement
    {
        Zentevik.Pronto.Editor.KeyType Type { get; }
        KeyId KeyId { get; set; }
    }
}
