using System.Windows.Forms;
using Analysis;
using Xunit;

public class MainFormTests
{
    /// <summary>
    /// Mono's Windows Forms context posts to the first thread that made a control; each test has
    /// its own window thread, so awaits come back through the test's window instead.
    /// </summary>
    sealed class FormContext : SynchronizationContext
    {
        readonly Control control;
        public FormContext(Control control) { this.control = control; }
        public override void Post(SendOrPostCallback d, object state) => control.BeginInvoke(d, state);
    }

    /// <summary>
    /// Opens the main window on its own STA thread, fills it, clicks Run and closes every message
    /// box that opens, counting them, until done says the run is over; then checks the window.
    /// </summary>
    static void ClickRun(Action<MainForm> fill, Func<MainForm, int, bool> done, Action<MainForm, int> check)
    {
        Exception failure = null;
        var thread = new Thread(() =>
        {
            var form = new MainForm();
            int boxes = 0;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                if (done(form, boxes))
                {
                    timer.Stop();
                    try { check(form, boxes); } catch (Exception ex) { failure = ex; }
                    form.Close();
                    return;
                }
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                {
                    open.Close();
                    boxes++;
                }
            };
            form.Shown += (s, e) =>
            {
                SynchronizationContext.SetSynchronizationContext(new FormContext(form));
                fill(form);
                timer.Start();
                form.runButton.PerformClick();
            };
            Application.Run(form);
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        Assert.True(thread.Join(60000), "the window did not close");
        if (failure != null) throw failure;
    }

    static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void RunConvertsTheSourceIntoEachCheckedFormat()
    {
        string dir = NewFolder(), output = NewFolder();
        string source = Path.Combine(dir, "kit.txt");
        File.WriteAllLines(source, new[] { "rs1\t1\t100\tAG", "rs2\t2\t200\tCC" });
        ClickRun(form =>
        {
            form.sourceTextBox.Text = source;
            form.outputTextBox.Text = output;
            form.itemsCheckedListBox.SetItemChecked(2, true);
            form.itemsCheckedListBox.SetItemChecked(4, true);
        },
        (form, boxes) => boxes == 1 && form.runButton.Enabled,
        (form, boxes) =>
        {
            Assert.Equal(2, Directory.GetFiles(output).Length);
            Assert.Equal(ProgressBarStyle.Continuous, form.progressBar.Style);
        });

        var context = new LoadContext { SourcePath = source, OutputPath = NewFolder(), SelectedItems = new List<string> { "23andme", "Ancestry" } };
        Assert.Equal(Tuple.Create(2, 2, 0), context.Execute());
        context.SourcePath = Path.Combine(dir, "missing.txt");
        Assert.Equal(Tuple.Create(2, 0, 2), context.Execute());
    }

    [Theory]
    [InlineData("", "out", true)]
    [InlineData("kit.txt", " ", true)]
    [InlineData("kit.txt", "out", false)]
    public void RunStopsAtTheFirstMissingInput(string source, string output, bool check)
    {
        ClickRun(form =>
        {
            form.sourceTextBox.Text = source;
            form.outputTextBox.Text = output;
            form.itemsCheckedListBox.SetItemChecked(0, check);
        },
        (form, boxes) => boxes == 1,
        (form, boxes) =>
        {
            Assert.NotEqual(ProgressBarStyle.Marquee, form.progressBar.Style);
            Assert.True(form.runButton.Enabled);
        });
    }
}
