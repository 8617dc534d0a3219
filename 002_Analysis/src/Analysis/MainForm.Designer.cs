using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.Utilities;

namespace Analysis
{
    public partial class MainForm
    {
        internal TextBox sourceTextBox;
        internal TextBox outputTextBox;
        internal CheckedListBox itemsCheckedListBox;
        internal ProgressBar progressBar;
        internal Label statusLabel;
        internal Button runButton;
        internal Button browseButton;

        public MainForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            sourceTextBox = new TextBox { Location = new Point(12, 32), Width = 380 };
            browseButton = new Button { Text = "Browse...", Location = new Point(400, 30), Width = 80 };
            outputTextBox = new TextBox { Location = new Point(12, 80), Width = 468 };
            itemsCheckedListBox = new CheckedListBox { Location = new Point(12, 128), Size = new Size(468, 170), CheckOnClick = true };
            progressBar = new ProgressBar { Location = new Point(12, 310), Width = 468 };
            statusLabel = new Label { Location = new Point(12, 342), Width = 370 };
            runButton = new Button { Text = "Run", Location = new Point(400, 338), Width = 80 };

            itemsCheckedListBox.Items.AddRange(Enum.GetValues(typeof(ImportFormat)).Cast<ImportFormat>().Select(f => (object)f.GetDescription()).ToArray());
            browseButton.Click += BrowseButton_Click;
            runButton.Click += RunButton_Click;

            Text = "Raw data converter";
            ClientSize = new Size(492, 374);
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Source raw data file", Location = new Point(12, 12), AutoSize = true },
                sourceTextBox, browseButton,
                new Label { Text = "Output folder", Location = new Point(12, 60), AutoSize = true },
                outputTextBox,
                new Label { Text = "Output formats", Location = new Point(12, 108), AutoSize = true },
                itemsCheckedListBox, progressBar, statusLabel, runButton
            });
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = FileFilters.RawDataFilter })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    sourceTextBox.Text = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// Locks the controls while work runs off the UI thread, then unlocks them. An exception
        /// goes to onError and gives null; otherwise onCompleted gets the result, which is returned.
        /// </summary>
        private async Task<T> RunBackgroundAsync<T>(string operation, Control[] lockControls, Func<T> work, Action<Exception> onError, Action<T> onCompleted) where T : class
        {
            foreach (Control control in lockControls)
            {
                control.Enabled = false;
            }

            try
            {
                T result = await Task.Run(work);
                onCompleted(result);
                return result;
            }
            catch (Exception ex)
            {
                onError(ex);
                return null;
            }
            finally
            {
                foreach (Control control in lockControls)
                {
                    control.Enabled = true;
                }
            }
        }
    }
}
