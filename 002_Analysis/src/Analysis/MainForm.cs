/*
 * Checks the form's inputs, gathers the checked items into a LoadContext and passes that context's
 * Execute, OnError and OnCompleted methods to RunBackgroundAsync as callbacks. Three checks each
 * show a warning box and return early. Only after all three pass does the progress bar switch to
 * marquee and the paths get copied into the context. A non-null tuple result is then shown twice,
 * once in the status label and once in a summary box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using App.Strings;

namespace Analysis
{
    public partial class MainForm : Form
    {
        private async void RunButton_Click(object sender, EventArgs e)
        {
            var context = new LoadContext();
            context.Owner = this;

            if (string.IsNullOrWhiteSpace(sourceTextBox.Text))
            {
                MessageBox.Show(StringTable.SourceRequiredText(), StringTable.SourceRequiredCaption(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(outputTextBox.Text))
            {
                MessageBox.Show(StringTable.OutputRequiredText(), StringTable.OutputRequiredCaption(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Checked items are read by index, and each is stored as its ToString text.
            context.SelectedItems = new List<string>();
            for (int i = 0; i < itemsCheckedListBox.Items.Count; i++)
            {
                if (itemsCheckedListBox.GetItemChecked(i))
                {
                    context.SelectedItems.Add(itemsCheckedListBox.Items[i].ToString());
                }
            }

            // Without this check, an empty selection would reach the background run.
            if (context.SelectedItems.Count == 0)
            {
                MessageBox.Show(StringTable.NoItemsSelectedText(), StringTable.NoItemsSelectedCaption(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            progressBar.Style = ProgressBarStyle.Marquee;
            statusLabel.Text = StringTable.ProcessingStatusText();
            context.SourcePath = sourceTextBox.Text;
            context.OutputPath = outputTextBox.Text;

            Tuple<int, int, int> result = await RunBackgroundAsync<Tuple<int, int, int>>(
                StringTable.OperationName(),
                new Control[] { runButton, browseButton, itemsCheckedListBox },
                context.Execute,
                context.OnError,
                context.OnCompleted);

            // A null result returns with no status text or summary.
            if (result == null)
            {
                return;
            }

            // The status line shows only Item2 and Item3, while the summary below also adds the
            // total from Item1.
            statusLabel.Text = $"{StringTable.StatusPrefix()}{result.Item2}{StringTable.StatusMiddle()}{result.Item3}{StringTable.StatusSuffix()}";

            string summary = $"{StringTable.SummaryHeader()}{StringTable.TotalLabel()}{result.Item1}{StringTable.GetString263()}{StringTable.SucceededLabel()}{result.Item2}{StringTable.GetString263()}{StringTable.FailedLabel()}{result.Item3}";
            MessageBox.Show(summary, StringTable.SummaryCaption(), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
