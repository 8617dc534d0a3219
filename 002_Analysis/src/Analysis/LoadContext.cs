using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Strings;
using App.Utilities;

namespace Analysis
{
    /// <summary>
    /// One run of the main window: converts the source kit into each checked format, one output
    /// file per format in the output folder.
    /// </summary>
    public class LoadContext
    {
        public MainForm Owner { get; set; }
        public string SourcePath { get; set; }
        public string OutputPath { get; set; }
        public List<string> SelectedItems { get; set; }

        /// <summary>
        /// Returns the total, succeeded and failed counts of the checked formats.
        /// </summary>
        public Tuple<int, int, int> Execute()
        {
            int succeeded = 0;
            int failed = 0;
            string name = Path.GetFileNameWithoutExtension(SourcePath);
            foreach (string item in SelectedItems)
            {
                ImportFormat format = Enum.GetValues(typeof(ImportFormat)).Cast<ImportFormat>().First(f => f.GetDescription() == item);
                string output = Path.Combine(OutputPath, name + "_" + item + ".txt");
                try
                {
                    using (var merger = new RecordMerger())
                    {
                        merger.ImportRecords(SourcePath, output, true, format);
                    }
                    succeeded++;
                }
                catch (Exception)
                {
                    failed++;
                }
            }
            return Tuple.Create(SelectedItems.Count, succeeded, failed);
        }

        public void OnError(Exception ex)
        {
            OnCompleted(null);
            MessageBox.Show(Owner, StringTable.OperationFailed() + ex.Message, StringTable.OperationName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void OnCompleted(Tuple<int, int, int> result)
        {
            Owner.progressBar.Style = ProgressBarStyle.Continuous;
        }
    }
}
