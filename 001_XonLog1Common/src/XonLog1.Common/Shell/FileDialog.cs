/*
 * Shows the shell's common item dialog in folder-picking mode and returns the chosen file-system
 * path. The dialog is started from the current options, optionally pointed at an existing folder,
 * and shown. Cancelling gives null, and any other failure HRESULT becomes an exception. The dialog
 * COM object is released on every path.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Lanvalor.SS2_Win.Shell
{
    public static class FileDialog
    {
        /// <summary>
        /// Shows the Windows folder picker; returns the chosen folder, or null when cancelled.
        /// </summary>
        public static string ShowFolderPicker(IntPtr owner, string initialFolder)
        {
            var dialog = (ShellInterop.IFileDialog)new ShellInterop.FileOpenDialog();
            try
            {
                dialog.GetOptions(out uint options);
                // The two flags are added to the dialog's existing options instead of replacing
                // them.
                dialog.SetOptions(options | ShellInterop.FOS_PICKFOLDERS | ShellInterop.FOS_FORCEFILESYSTEM);

                // A null, empty or missing folder leaves the dialog at the folder it picks by
                // default.
                if (!string.IsNullOrEmpty(initialFolder) && Directory.Exists(initialFolder))
                {
                    Guid iid = ShellInterop.IID_IShellItem;
                    ShellInterop.SHCreateItemFromParsingName(initialFolder, IntPtr.Zero, ref iid, out object folder);
                    dialog.SetFolder((ShellInterop.IShellItem)folder);
                }

                int hr = dialog.Show(owner);
                // Show returns an HRESULT because of PreserveSig; cancelling is the only failure
                // that is not thrown.
                if (hr == ShellInterop.ERROR_CANCELLED) return null;
                Marshal.ThrowExceptionForHR(hr);

                dialog.GetResult(out ShellInterop.IShellItem result);
                // The path string comes from shell memory; the finally block frees it with
                // CoTaskMemFree once it is copied into a managed string.
                result.GetDisplayName(ShellInterop.SIGDN_FILESYSPATH, out IntPtr name);
                try
                {
                    return Marshal.PtrToStringUni(name);
                }
                finally
                {
                    Marshal.FreeCoTaskMem(name);
                }
            }
            finally
            {
                Marshal.ReleaseComObject(dialog);
            }
        }
    }
}
