// Stand-in for the DevExpress WinForms message and input boxes (XtraMessageBox, XtraMessageBoxArgs, XtraInputBox),
// which no registry serves: WinForms forms; a box with an auto-close delay closes itself with its default button.
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class AutoCloseOptions
    {
        public int Delay { get; set; }
        public bool ShowTimerOnDefaultButton { get; set; }
    }

    public class XtraMessageBoxArgs
    {
        public AutoCloseOptions AutoCloseOptions { get; } = new AutoCloseOptions();
        public string Text { get; set; }
        public string Caption { get; set; }
        public DialogResult[] Buttons { get; set; } = { DialogResult.OK };
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult Show(XtraMessageBoxArgs args)
        {
            using (var form = new Form { Text = args.Caption, FormBorderStyle = FormBorderStyle.FixedDialog, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, StartPosition = FormStartPosition.CenterScreen })
            {
                var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(12) };
                layout.Controls.Add(new Label { Text = args.Text, AutoSize = true, MaximumSize = new Size(500, 0) });
                foreach (var result in args.Buttons ?? new[] { DialogResult.OK })
                {
                    var button = new Button { Text = result.ToString(), DialogResult = result };
                    layout.Controls.Add(button);
                }
                form.Controls.Add(layout);
                form.AcceptButton = layout.Controls.OfType<Button>().FirstOrDefault();
                // ShowTimerOnDefaultButton is ignored here, so no countdown appears, unlike
                // XtraMessageBox, which shows the time left on its default button; after Delay
                // milliseconds the first listed button's result closes the box.
                if (args.AutoCloseOptions.Delay > 0)
                {
                    var timer = new Timer { Interval = args.AutoCloseOptions.Delay };
                    timer.Tick += (s, e) =>
                    {
                        timer.Stop();
                        form.DialogResult = (args.Buttons ?? new[] { DialogResult.OK }).First();
                    };
                    form.Shown += (s, e) => timer.Start();
                    form.FormClosed += (s, e) => timer.Dispose();
                }
                return form.ShowDialog();
            }
        }
    }

    public static class XtraInputBox
    {
        /// <summary>Asks for a text, starting from defaultResponse; null when the user cancels.</summary>
        public static string Show(string prompt, string title, string defaultResponse)
        {
            using (var form = new Form { Text = title, FormBorderStyle = FormBorderStyle.FixedDialog, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, StartPosition = FormStartPosition.CenterScreen })
            {
                var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(12) };
                var input = new TextBox { Text = defaultResponse, Width = 300 };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                layout.Controls.Add(new Label { Text = prompt, AutoSize = true, MaximumSize = new Size(400, 0) });
                layout.Controls.Add(input);
                layout.Controls.Add(ok);
                layout.Controls.Add(cancel);
                form.Controls.Add(layout);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog() == DialogResult.OK ? input.Text : null;
            }
        }
    }
}
