// Stand-in for Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog (Microsoft-WindowsAPICodePack-Shell, not served):
// the members 013 calls, handed on to the WinForms open-file and folder dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using WinForms = System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
    }

    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName;
            ExtensionList = extensionList;
        }

        public string DisplayName { get; set; }
        public string ExtensionList { get; set; }
    }

    public class CommonOpenFileDialog
    {
        public List<CommonFileDialogFilter> Filters { get; } = new List<CommonFileDialogFilter>();
        public string InitialDirectory { get; set; }
        public bool IsFolderPicker { get; set; }
        public bool Multiselect { get; set; }
        public string FileName => FileNames.FirstOrDefault();
        public IEnumerable<string> FileNames { get; private set; } = Array.Empty<string>();

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var folder = new WinForms.FolderBrowserDialog { InitialDirectory = InitialDirectory ?? string.Empty })
                {
                    if (folder.ShowDialog() != WinForms.DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileNames = new[] { folder.SelectedPath };
                    return CommonFileDialogResult.Ok;
                }
            }
            using (var open = new WinForms.OpenFileDialog { InitialDirectory = InitialDirectory ?? string.Empty, Multiselect = Multiselect })
            {
                // The extension list goes into the WinForms filter unchanged, so it must already
                // be in "*.ext;*.ext" form. The library's filter class instead splits the list and
                // normalizes each extension itself.
                open.Filter = string.Join("|", Filters.Select(f => f.DisplayName + "|" + f.ExtensionList));
                if (open.ShowDialog() != WinForms.DialogResult.OK)
                    return CommonFileDialogResult.Cancel;
                FileNames = open.FileNames;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
