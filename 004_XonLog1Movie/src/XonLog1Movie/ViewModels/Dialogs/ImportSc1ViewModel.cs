/*
 * Lets the user pick a source folder and a destination folder with a folder picker, and reports
 * whether the pair is usable. Each select command opens the picker, parented to the window hosting
 * the owner control when there is one, and writes the chosen path into Sc1Folder or ImportFolder.
 * CombineLatest reruns CheckFolders whenever either path changes. That yields IsFoldersValid and,
 * as a side effect, sets FolderErrorMessage.
 */
using Lanvalor.SS2_Win.Common;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace Lanvalor.SS2_Win.ViewModels.Dialogs
{
    public class ImportSc1ViewModel : Common.DisposableBase, Common.ILogEnabled
    {
        /// <summary>
        /// May be null through the parameterless constructor, in which case the picker gets
        /// IntPtr.Zero as its owner handle.
        /// </summary>
        private readonly Controls.SlideViewBase _dialogOwner;

        public ReactiveProperty<MainWindowViewModel> ParentViewModel { get; }
        public ReactiveProperty<string> Sc1Folder { get; }
        public ReactiveProperty<string> ImportFolder { get; }
        public ReactiveProperty<string> FolderErrorMessage { get; }

        public ReadOnlyReactiveProperty<bool> IsFoldersValid { get; }

        public AsyncReactiveCommand SelectSc1FolderCommand { get; }
        public AsyncReactiveCommand SelectImportFolderCommand { get; }

        public ImportSc1ViewModel()
            : this(null)
        {
        }

        public ImportSc1ViewModel(Controls.SlideViewBase owner)
        {
            _dialogOwner = owner;
            ParentViewModel = new ReactiveProperty<MainWindowViewModel>().AttachTo(this);
            Sc1Folder = new ReactiveProperty<string>().AttachTo(this);
            ImportFolder = new ReactiveProperty<string>().AttachTo(this);
            FolderErrorMessage = new ReactiveProperty<string>().AttachTo(this);


            // FolderErrorMessage must already exist here, because CheckFolders writes to it. Both
            // paths raise their initial null on subscribe, so CheckFolders(null, null) runs
            // immediately: it gives false and sets the source-folder error.
            IsFoldersValid = Sc1Folder.CombineLatest(ImportFolder, CheckFolders).ToReadOnlyReactiveProperty().AttachTo(this);

            SelectSc1FolderCommand = new AsyncReactiveCommand().AttachTo(this);
            // AsyncReactiveCommand disables itself while the returned task runs, so the picker
            // cannot be opened twice at once.
            SelectSc1FolderCommand.Subscribe(_ => OnSelectSc1FolderCommand()).AttachTo(this);
            SelectImportFolderCommand = new AsyncReactiveCommand().AttachTo(this);
            SelectImportFolderCommand.Subscribe(_ => OnSelectImportFolderCommand()).AttachTo(this);
        }

        /// <summary>
        /// Opens the picker at the current Sc1Folder value. If the picker throws, the error is
        /// logged and the path is left unchanged; a null or empty result also leaves it unchanged.
        /// </summary>
        private async Task OnSelectSc1FolderCommand()
        {
            Window window = null;
            if ((_dialogOwner != null))
            {
                window = Window.GetWindow(_dialogOwner);
            }
            string folder = null;
            try
            {
                folder = Shell.FileDialog.ShowFolderPicker(
                    window != null ? new WindowInteropHelper(window).Handle : IntPtr.Zero,
                    Sc1Folder.Value);
            }
            catch (Exception ex)
            {
                this.LogError(ex, "ShowFolderPicker failed.");
                return;
            }
            if (string.IsNullOrEmpty(folder))
            {
                return;
            }
            Sc1Folder.Value = folder;
            await Task.CompletedTask;
        }
        /// <summary>
        /// Same steps as the source-folder handler, but it reads and writes ImportFolder.
        /// </summary>
        private async Task OnSelectImportFolderCommand()
        {
            Window window = null;
            if ((_dialogOwner != null))
            {
                window = Window.GetWindow(_dialogOwner);
            }
            string folder = null;
            try
            {
                folder = Shell.FileDialog.ShowFolderPicker(
                    window != null ? new WindowInteropHelper(window).Handle : IntPtr.Zero,
                    ImportFolder.Value);
            }
            catch (Exception ex)
            {
                this.LogError(ex, "ShowFolderPicker failed.");
                return;
            }
            if (string.IsNullOrEmpty(folder))
            {
                return;
            }
            ImportFolder.Value = folder;
            await Task.CompletedTask;
        }

        /// <summary>
        /// A source folder counts only if it exists and directly holds GPS, JPG and VIDEO
        /// subfolders.
        /// </summary>
        private static bool CheckSc1(string basepath)
        {
            return !string.IsNullOrEmpty(basepath) &&
                Directory.Exists(basepath) &&
                Directory.Exists(Path.Combine(basepath, "GPS")) &&
                Directory.Exists(Path.Combine(basepath, "JPG")) &&
                Directory.Exists(Path.Combine(basepath, "VIDEO"));
        }

        private static bool CheckImport(string basepath)
        {
            return !string.IsNullOrEmpty(basepath) &&
                Directory.Exists(basepath);
        }

        /// <summary>
        /// The source is checked first, so when both paths are bad only the source error is shown.
        /// </summary>
        private bool CheckFolders(string sc1Path, string importPath)
        {
            if (!CheckSc1(sc1Path))
            {
                FolderErrorMessage.Value = Properties.Resources.ImportSc1_Sc1FolderError;
                return false;
            }
            // Rejects a destination equal to or inside the source, ignoring case. For example,
            // source C:\Data and destination c:\data\out give c:\data\out\, which starts with
            // C:\Data\, so the pair is rejected. A destination of C:\Data2 gives C:\Data2\, which
            // does not match, because of the added separator.
            if (!CheckImport(importPath) ||
                (Path.GetFullPath(importPath) + Path.DirectorySeparatorChar).StartsWith(
                    Path.GetFullPath(sc1Path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                FolderErrorMessage.Value = Properties.Resources.ImportSc1_ImportFolderError;
                return false;
            }
            // Clears any earlier error once both folders pass.
            FolderErrorMessage.Value = string.Empty;
            return true;
        }
    }
}
