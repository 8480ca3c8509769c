/*
 * Declares a progress callback that takes total and per-stream byte counts, a stream number, a
 * reason code, two file handles as ints and a PROGRESS_INFO value.
 */
using System;
using System.ComponentModel;

namespace Zentevik.Pronto.Editor.Communication
{
    public delegate void PROGRESS_DELEGATE(
                              long totalFileSize,
                              long totalBytesTransferred,
                              long streamSize,
                              long streamBytesTransferred,
                              int streamNumber,
                              int callbackReason,
                              int sourceFileHandle,
                              int destinationFileHandle,
                              PROGRESS_INFO data);

    /// <summary>
    /// A value type, so the callback gets a copy; data is a pointer-sized IntPtr whose meaning is
    /// set by whoever fills it.
    /// </summary>
    public struct PROGRESS_INFO
    {
        public int progressValue;
        public int jobcode;
        public IntPtr data;
    }
}
