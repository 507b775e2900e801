/*
 * Main window that lists stored mod entries, refreshes them from an RSS feed and installs the
 * selected one into the game folder. Every button action and the initial load go through Run,
 * which shows a wait cursor and turns any exception into an error box, so the form stays open. The
 * folder text box and installation share the static WotUtils.WotRootFolder. Updating first stores
 * the feed and then reloads the grid from the database.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Windows.Forms;
using System.Xml;
using WotGoxInstaller.DAL;
using WotGoxInstaller.Data;

namespace WotGoxInstaller
{
    public class MainForm : Form
    {
        /// <summary>
        /// Starts at the configured folder. The TextChanged handler in the constructor writes each
        /// edit back to WotUtils.WotRootFolder, which extraction reads.
        /// </summary>
        private readonly TextBox _wotRootFolder = new TextBox { Dock = DockStyle.Top, Text = WotUtils.WotRootFolder };
        private readonly DataGridView _mods = new DataGridView
        {
            Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, MultiSelect = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect
        };

        public MainForm()
        {
            Text = "WotGoxInstaller";
            Width = 900;
            Height = 500;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.Add(NewButton("Update", UpdateMods));
            buttons.Controls.Add(NewButton("Install", InstallMod));
            // WinForms docks controls in reverse z-order, so the Fill grid, added first, is laid
            // out last and takes the space left between the top text box and the bottom buttons.
            Controls.AddRange(new Control[] { _mods, _wotRootFolder, buttons });
            _wotRootFolder.TextChanged += (s, e) => WotUtils.WotRootFolder = _wotRootFolder.Text;
            Load += (s, e) => Run(LoadMods);
        }

        private Button NewButton(string text, Action action)
        {
            var button = new Button { Text = text };
            button.Click += (s, e) => Run(action);
            return button;
        }

        private void Run(Action action)
        {
            try
            {
                using (new CursorWait())
                {
                    action();
                }
            }
            catch (Exception ex)
            {
                // GetBaseException gives the innermost exception, so wrapped database or web
                // errors show their root message.
                MessageBox.Show(this, ex.GetBaseException().Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void LoadMods()
        {
            using (var db = new ModContext())
            {
                // ToList runs the query before the context is disposed. Binding the query itself
                // would make it run after disposal. Newest entries come first.
                _mods.DataSource = db.ModEntries.OrderByDescending(m => m.PubDate).ToList();
            }
        }

        private void UpdateMods()
        {
            using (var reader = XmlReader.Create(ConfigurationManager.AppSettings["FeedUrl"]))
            {
                Repository.AddSyndicationFeed(SyndicationFeed.Load(reader));
            }
            LoadMods();
        }

        private void InstallMod()
        {
            // With no current row, for example an empty grid, mod is null and nothing happens.
            var mod = (ModEntry)_mods.CurrentRow?.DataBoundItem;
            if (mod == null) return;
            foreach (var link in mod.DownloadLink.Split(';'))
            {
                var file = Downloader.Download(AdFlyByPasser.GetFileLink(link), Path.GetTempPath());
                Decompress.ExtractZipFile(file, WotUtils.WotRootFolder);
            }
            MessageBox.Show(this, mod.Title + " is installed.", Text);
        }
    }
}
