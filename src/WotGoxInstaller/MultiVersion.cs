/*
 * Dialog listing the given root folder names with the first one preselected. OK and Cancel set
 * DialogResult, and the caller reads SelectedText afterwards.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace WotGoxInstaller
{
    // Asks which of an archive's root folders to install.
    public class MultiVersion : Form
    {
        private readonly ListBox _roots = new ListBox { Dock = DockStyle.Fill };

        public MultiVersion(List<string> roots)
        {
            Text = "Which folder to install?";
            _roots.Items.AddRange(roots.ToArray());
            // An empty list makes this throw ArgumentOutOfRangeException, so callers must pass at
            // least one root.
            _roots.SelectedIndex = 0;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.AddRange(new Control[] { _roots, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string SelectedText => (string)_roots.SelectedItem;
    }
}
