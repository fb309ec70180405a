// Stand-in for the DevExpress WPF DXSaveFileDialog, which no registry serves: hands on to the WPF save-file dialog.
using System;
using Microsoft.Win32;

namespace DevExpress.Xpf.Dialogs
{
    public class DXSaveFileDialog : IDisposable
    {
        public string Filter { get; set; }
        public int FilterIndex { get; set; }
        public bool AddExtension { get; set; } = true;
        public string FileName { get; set; }
        public string InitialDirectory { get; set; }

        public bool? ShowDialog()
        {
            var dialog = new SaveFileDialog
            {
                Filter = Filter ?? string.Empty,
                FilterIndex = FilterIndex,
                AddExtension = AddExtension,
                FileName = FileName ?? string.Empty,
                InitialDirectory = InitialDirectory ?? string.Empty,
            };
            var result = dialog.ShowDialog();
            if (result == true)
                FileName = dialog.FileName;
            return result;
        }

        public void Dispose()
        {
        }
    }
}
