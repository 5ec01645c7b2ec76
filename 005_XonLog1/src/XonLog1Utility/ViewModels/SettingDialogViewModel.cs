/*
 * Backs a settings dialog with a folder path property and a command that opens a folder picker
 * seeded with the current path. The command's subscription calls OnSelectFolder, which writes the
 * chosen path back to FolderPath.
 */
using System;
using Lanvalor.SS2_Win.Common;
using Reactive.Bindings;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using Lanvalor.SS2_Win.Shell;


namespace Lanvalor.SS2_Win.Utility.ViewModels
{
    public class SettingDialogViewModel : DisposableBase, ILogEnabled
    {

        public ReactiveProperty<string> FolderPath { get; set; }
        public ReactiveCommand SelectFolderCommand { get; }


        public SettingDialogViewModel()
        {
            SelectFolderCommand = new ReactiveCommand().AttachTo(this);
            SelectFolderCommand
                .Subscribe(_ => OnSelectFolder());

            FolderPath = new ReactiveProperty<string>().AttachTo(this);
        }

        private void OnSelectFolder()
        {
            // The picker starts at the current FolderPath value and opens with no owner window.
            String folderPath = FileDialog.ShowFolderPicker(IntPtr.Zero, FolderPath.Value);

            // Assigns only when the path differs, so an unchanged pick raises no change
            // notification.
            if (FolderPath.Value != folderPath) FolderPath.Value = folderPath;
            Console.WriteLine(string.Format("getFolder {0}", folderPath));
        }
    }
}
