namespace Zentevik.Pronto.Editor
{
}
