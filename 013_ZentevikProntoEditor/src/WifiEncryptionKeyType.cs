/*
 * Whether the Wi-Fi key is given as a passphrase or as hex.
 */
namespace Zentevik.Pronto.Editor
{
    public enum WifiEncryptionKeyType
    {
        PassPhrase,
        HexKey
    }
}
