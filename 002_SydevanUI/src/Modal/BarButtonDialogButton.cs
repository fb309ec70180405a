/*
 * Shows a right-aligned toolbar button for a dialog, with its caption as content and an icon
 * chosen by matching the caption against localized button names. The two handler constructors
 * differ only in taking a synchronous or an asynchronous handler. On click, either one passes the
 * given dialog to the handler, copies a non-null result into that dialog's DialogResult and marks
 * the event handled.
 */
using DevExpress.Utils;
using DevExpress.Utils.Design;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using System;
using System.Threading.Tasks;
using System.Windows;
using Sydevan.Asms2.Localization;

namespace Sydevan.UI.Modal
{
    public class BarButtonDialogButton : BarButtonItem
    {
        public BarButtonDialogButton(string caption)
        {
            Content = caption;
            Alignment = BarItemAlignment.Far;
            BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph;

            // Captions are compared with the strings of the active language, so a caption with any
            // other text keeps no glyph.
            if (caption == Languages.GetLocalizedString("okButton") ||
                caption == Languages.GetLocalizedString("yesButton") ||
                caption == Languages.GetLocalizedString("finishButton")
                )
                Glyph = DXImageHelper.GetImageSource("Apply", ImageSize.Size16x16, ImageType.Colored);

            if (caption == Languages.GetLocalizedString("nextButton"))
                Glyph = DXImageHelper.GetImageSource("Forward", ImageSize.Size24x24, ImageType.Colored);

            if (caption == Languages.GetLocalizedString("prevButton"))
                Glyph = DXImageHelper.GetImageSource("Backward", ImageSize.Size16x16, ImageType.Colored);

            if (caption == Languages.GetLocalizedString("cancelButton") ||
                caption == Languages.GetLocalizedString("noButton"))
                Glyph = DXImageHelper.GetImageSource("Cancel", ImageSize.Size16x16, ImageType.Colored);
        }
        public BarButtonDialogButton(string caption, Func<Dialog, Task<bool?>> handler, Dialog dialog) : this(caption)
        {
            // The lambda is async, so the click event returns to its caller at the first await,
            // before the awaited handler finishes.
            ItemClick += async (s, e) =>
            {
                var result = await handler(dialog);
                // A null result leaves DialogResult unchanged, and a null dialog is still passed
                // to the handler.
                if (dialog is not null && result.HasValue)
                    dialog.DialogResult = result;
                e.Handled = true;
            };
        }
        public BarButtonDialogButton(string caption, Func<Dialog, bool?> handler, Dialog dialog) : this(caption)
        {
            ItemClick += (s, e) =>
            {
                var result = handler(dialog);
                if (dialog is not null && result.HasValue)
                    dialog.DialogResult = result;
                e.Handled = true;
            };
        }
    }
}
