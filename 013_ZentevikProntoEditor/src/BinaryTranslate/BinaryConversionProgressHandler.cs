/*
 * Declares the callback signature for reporting binary conversion progress through
 * ProgressChangedEventArgs.
 */
using System.ComponentModel;

namespace Zentevik.Pronto.Editor.BinaryTranslate
{
    public delegate void BinaryConversionProgressHandler(object sender, ProgressChangedEventArgs e);
}
