/*
 * Managed COM and P/Invoke declarations for the shell's file dialog, shell items and the image
 * factory, plus GDI's DeleteObject. FileDialog creates FileOpenDialog, casts it to IFileDialog and
 * reads the result through IShellItem. ShellThumbnail gets IShellItemImageFactory from
 * SHCreateItemFromParsingName and frees the bitmap with DeleteObject.
 */
using System;
using System.Runtime.InteropServices;

namespace Lanvalor.SS2_Win.Shell
{
    /// <summary>
    /// Windows shell COM declarations used by FileDialog and ShellThumbnail.
    /// Slots that are not called keep their place in the vtable only.
    /// </summary>
    static class ShellInterop
    {
        /// <summary>
        /// Option flags are ORed into the value from GetOptions before SetOptions.
        /// </summary>
        public const uint FOS_PICKFOLDERS = 0x00000020;
        public const uint FOS_FORCEFILESYSTEM = 0x00000040;
        /// <summary>
        /// Passed to IShellItem.GetDisplayName to ask for a plain file-system path.
        /// </summary>
        public const uint SIGDN_FILESYSPATH = 0x80058000;
        /// <summary>
        /// Compared with the int result of IFileDialog.Show to detect the user dismissing the
        /// dialog.
        /// </summary>
        public const int ERROR_CANCELLED = unchecked((int)0x800704C7);

        /// <summary>
        /// Both IIDs equal the Guid attributes of the interfaces below; they are passed by ref as
        /// the riid of SHCreateItemFromParsingName.
        /// </summary>
        public static readonly Guid IID_IShellItem = new Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE");
        public static readonly Guid IID_IShellItemImageFactory = new Guid("BCC18B79-BA16-442F-80C4-8A59C30C463B");

        /// <summary>
        /// Creating this class with new creates the COM object; it is then only used through the
        /// cast to IFileDialog.
        /// </summary>
        [ComImport, Guid("DC1C5A9C-E88A-4DDE-A5A1-60F82A20AEF7")]
        public class FileOpenDialog
        { }

        [ComImport, Guid("42F85136-DB7E-439C-85F1-E4075D135FC8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IFileDialog
        {
            /// <summary>
            /// Show comes first because IFileDialog derives from IModalWindow; PreserveSig keeps
            /// the HRESULT as the return value instead of throwing.
            /// </summary>
            [PreserveSig] int Show(IntPtr hwndOwner);
            /// <summary>
            /// Declaration order sets each method's vtable slot, so methods must not be reordered,
            /// removed or inserted.
            /// </summary>
            void SetFileTypes();
            void SetFileTypeIndex();
            void GetFileTypeIndex();
            void Advise();
            void Unadvise();
            void SetOptions(uint fos);
            void GetOptions(out uint fos);
            void SetDefaultFolder();
            void SetFolder(IShellItem psi);
            void GetFolder();
            void GetCurrentSelection();
            void SetFileName();
            void GetFileName();
            void SetTitle();
            void SetOkButtonLabel();
            void SetFileNameLabel();
            void GetResult(out IShellItem ppsi);
        }

        [ComImport, Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IShellItem
        {
            void BindToHandler();
            void GetParent();
            /// <summary>
            /// The string is allocated by the shell and must be freed by the caller with
            /// CoTaskMemFree.
            /// </summary>
            void GetDisplayName(uint sigdnName, out IntPtr ppszName);
        }

        /// <summary>
        /// Sequential layout of two ints, matching the native SIZE passed by value to GetImage.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SIZE
        {
            public int cx;
            public int cy;
        }

        [ComImport, Guid("BCC18B79-BA16-442F-80C4-8A59C30C463B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IShellItemImageFactory
        {
            /// <summary>
            /// Returns an HBITMAP that the caller owns and must delete with DeleteObject.
            /// </summary>
            void GetImage(SIZE size, int flags, out IntPtr phbm);
        }

        /// <summary>
        /// PreserveSig = false turns a failing HRESULT into a thrown exception instead of a return
        /// code.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        public static extern void SHCreateItemFromParsingName(string pszPath, IntPtr pbc, [In] ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppv);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
    }
}
