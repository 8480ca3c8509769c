/*
 * Callback signature for download progress, reported through ProgressChangedEventArgs.
 */
using System.ComponentModel;

namespace Zentevik.Pronto.Editor.Communication
{
    public delegate void DownloadProgressHandler(object sender, ProgressChangedEventArgs e);
}
