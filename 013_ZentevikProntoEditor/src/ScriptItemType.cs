/*
 * Script item kinds, each tagged with a matching StringValue text.
 */
namespace Zentevik.Pronto.Editor
{
    public enum ScriptItemType
    {
        [StringValue("None")]
        None,

        [StringValue("Categories")]
        Categories
    }
}
