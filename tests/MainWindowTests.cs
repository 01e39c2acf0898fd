/*
 * Exercises the window-level UI through real forms and checks what appears on screen. The device
 * list is fed a port record file through an environment variable, and the tests rewrite that file
 * to see the list refill. The main dock tests share one layout file next to the executable and
 * reset the saved version setting so the changelog stays away, except in the test that wants it.
 * Protected handlers such as key presses and activation are called by reflection, because no user
 * input reaches these windows. The remaining tests call the static text builders directly.
 */
using System.Text;
using FenmeTec;
using FenmeTec.DockerForm;
using FenmeTec.Forms;
using FenmeTec.GS.UIControl;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace Tests
{
    public class DeviceListTests
    {
        [Fact]
        public void ListFillsFromWmiAndDropsAnUnpluggedPort()
        {
            Support.InitGlobals();
            string file = Path.GetTempFileName();
            // Builds one tab-separated port record with a description ending in "(COMn)", a device
            // id, a provider and a device path. The four records share one adapter id and differ
            // in channel letter and COM number; the trailing COM1 record has a different id and is
            // expected to stay out of the list.
            string Line(string ch, int com) => $"USB-Enhanced-SERIAL-{ch} CH344 (COM{com})\tUSB\\VID_1A86&PID_55D5&MI_0{com}\\T{com}\twch.cn\t/dev/tty{ch}\n";
            File.WriteAllText(file, Line("A", 3) + Line("B", 4) + Line("C", 5) + Line("D", 6)
                + "Communications Port (COM1)\tACPI\\PNP0501\\0\t(Standard port types)\t/dev/ttyS0\n");
            // Points the list's port query at the temporary file, so rewriting the file stands in
            // for plugging and unplugging.
            Environment.SetEnvironmentVariable("FENMETEC_WMI_PORTS", file);
            var list = new CPListview { Dock = DockStyle.Fill };
            using (var form = new Form())
            {
                form.Controls.Add(list);
                form.Show();
                // Polls until the list has caught up with the file, because it fills after the
                // form is shown rather than in the constructor.
                Assert.True(Support.WaitUntil(() => list.Items.Count == 4));
                var rows = list.Items.Cast<ListViewItem>().Select(i => (i.Text, i.SubItems[1].Text, i.SubItems[2].Text)).ToList();
                // Each row is its 1-based number, the device path and a label chosen by the
                // device's position within the adapter.
                Assert.Equal(new[] {
                    ("1", "/dev/ttyA", "Vandi Link SBUS"), ("2", "/dev/ttyB", "Vandi Link Serial1"),
                    ("3", "/dev/ttyC", "Vandi Link Serial2"), ("4", "/dev/ttyD", "Vandi Link Serial3") }, rows);

                // The device leaves the list: the watcher's event rescans and the rows renumber.
                File.WriteAllText(file, Line("A", 3) + Line("B", 4) + Line("D", 6));
                Assert.True(Support.WaitUntil(() => list.Items.Count == 3));
                Assert.Equal(new[] { "1", "2", "3" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                // The fourth device keeps its Serial3 label after moving up to row three, so
                // labels follow the device while row numbers follow the order.
                Assert.Equal("Vandi Link Serial3", list.Items[2].SubItems[2].Text);

                // '-' shrinks the font down to the smallest size and no further.
                var keyPress = typeof(Control).GetMethod("OnKeyPress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                // OnKeyPress is protected, so it is invoked by reflection. Twelve presses are
                // enough to reach the floor from the start size, and the assert shows the size
                // stops at 1 instead of going lower.
                for (int i = 0; i < 12; i++) keyPress.Invoke(list, new object[] { new KeyPressEventArgs('-') });
                Assert.Equal(1f, list.Font.Size);
                form.Close();
            }
            // Clears the variable so later tests do not read this test's port file.
            Environment.SetEnvironmentVariable("FENMETEC_WMI_PORTS", null);
        }
    }

    public class MainDockTests
    {
        /// <summary>
        /// Storing the running assembly's version as the last seen version keeps the changelog
        /// dialog from opening in the tests that do not want it.
        /// </summary>
        static readonly string Version = typeof(MainDock).Assembly.GetName().Version.ToString();
        /// <summary>
        /// The layout is saved beside the executable, so every test here reads and writes the same
        /// file and deletes it when done.
        /// </summary>
        static string LayoutFile => Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "qualano.mdi.config");

        // Under Xvfb no window manager gives the window focus, so the activation it would bring is raised here.
        static void Activate(Form f) => typeof(Form).GetMethod("OnActivated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(f, new object[] { EventArgs.Empty });

        [Fact]
        public void ClosingSavesTheLayoutAndTheNextStartRestoresIt()
        {
            Support.InitGlobals();
            FenmeTec.Properties.Settings.Default.last_version = Version;
            // Deleting the file makes the first window start from the default layout that the
            // asserts below describe.
            File.Delete(LayoutFile);

            var first = new MainDock();
            first.Show();
            // Docks is built after the window is shown, so the test waits until it is set instead
            // of reading it straight away.
            Assert.True(Support.WaitUntil(() => first.Docks != null));
            Activate(first);
            var docks = first.Docks;
            Assert.Equal(DockState.DockLeft, docks.ComDevice.DockState);
            // The six bridge documents are named after serial numbers 0, 1, 2, 5, 6 and 7, not by
            // their index, so Serial6 is bridge index 4.
            Assert.Equal(new[] { "Serial0", "Serial1", "Serial2", "Serial5", "Serial6", "Serial7" }, docks.Bridges.Select(b => b.Text));
            Assert.All(docks.Bridges, b => Assert.Equal(DockState.Document, b.DockState));
            Assert.Equal(DockState.Document, docks.ConsoleView.DockState);
            Assert.Equal(DockState.DockRightAutoHide, docks.MavlinkMonitor.DockState);
            Assert.StartsWith("QualaNo Gate " + Version, first.Text);

            // Moving the device dock before closing lets the second window prove that it restored
            // the saved file and not the defaults.
            docks.ComDevice.DockState = DockState.DockBottom;
            first.Close();
            Assert.True(File.Exists(LayoutFile));

            var second = new MainDock();
            second.Show();
            Assert.True(Support.WaitUntil(() => second.Docks != null));
            Assert.Equal(DockState.DockBottom, second.Docks.ComDevice.DockState);
            // The monitor keeps its auto-hide state across the save and the restore as well.
            Assert.Equal(DockState.DockRightAutoHide, second.Docks.MavlinkMonitor.DockState);
            second.Close();
            File.Delete(LayoutFile);
        }

        [Fact]
        public void BridgingWorksAfterWindowsReset()
        {
            Support.InitGlobals();
            FenmeTec.Properties.Settings.Default.last_version = Version;
            var dock = new MainDock();
            dock.Show();
            Assert.True(Support.WaitUntil(() => dock.Docks != null));
            // Reset puts the docks back to the default layout while the window is open; the bridge
            // check then shows that the reset docks are still wired to the live bridges.
            dock.Docks.Reset();
            Assert.Equal(DockState.DockLeft, dock.Docks.ComDevice.DockState);
            using (var r = new BridgeTests.Running(1))
            {
                // Bridge 1's document becomes enabled once the bridge runs, and it shares its
                // console view with that bridge.
                Assert.True(Support.WaitUntil(() => dock.Docks.Bridges[1].Enabled));
                Assert.Same(dock.Docks.Bridges[1].ConsoleView, r.Bridge.ConsoleView);
            }
            dock.Close();
            File.Delete(LayoutFile);
        }

        [Fact]
        public void ChangelogShowsOncePerVersion()
        {
            Support.InitGlobals();
            // A last version older than the assembly's makes the changelog due on activation.
            FenmeTec.Properties.Settings.Default.last_version = "0.0.0.1";
            int shown = 0;
            var seen = new HashSet<Form>();
            var dock = new MainDock();
            // seen.Add returns false for a dialog that was already counted, so each dialog adds to
            // the count once even when both timers find it. Activating again after the first close
            // mimics the focus coming back, which must not open a second dialog.
            EventHandler close = (s, e) =>
            {
                // Closing the dialog gives the main window back its focus, which activates it again.
                foreach (var f in Application.OpenForms.OfType<ChangelogForm>().Where(seen.Add).ToList()) { shown++; f.Close(); if (shown == 1) Activate(dock); }
            };
            // Two closers: a timer does not tick while its own handler runs, and a dialog opened there needs closing too.
            var closers = new[] { new System.Windows.Forms.Timer { Interval = 50 }, new System.Windows.Forms.Timer { Interval = 50 } };
            foreach (var t in closers) { t.Tick += close; t.Start(); }
            dock.Show();
            Activate(dock);
            // Two activations in a row must still produce a single dialog.
            Activate(dock);
            // The condition never holds, so this waits out the whole 300 timeout while the timers
            // close any dialog.
            Support.WaitUntil(() => false, 300);
            foreach (var t in closers) t.Stop();
            dock.Close();
            Assert.Equal(1, shown);
            // Showing the changelog records the current version, so the next start will not show
            // it again.
            Assert.Equal(Version, FenmeTec.Properties.Settings.Default.last_version);
        }

        [Fact]
        public void ChangelogTextParsesTheEmbeddedFile()
        {
            // Headings take the form "## version · date". Lines with "- " and plain lines both
            // become items, blank lines are skipped, and CRLF and LF endings are both accepted.
            var entries = Changelog.Parse("## 1.2 · 2020-01-01\r\n- first\r\n\r\nplain\n## 1.1\n- old");
            Assert.Equal(2, entries.Count);
            Assert.Equal(("1.2", "2020-01-01"), (entries[0].Version, entries[0].Date));
            Assert.Equal(new[] { "first", "plain" }, entries[0].Items);
            // A heading without "· date" gives an empty date rather than null.
            Assert.Equal("", entries[1].Date);
            // Text with no "##" heading yields no entries at all.
            Assert.Empty(Changelog.Parse("no heading"));

            Assert.Contains(Version, Changelog.Text);
            // The dialog's text begins with the newest entry, which is the first one parsed from
            // the embedded changelog.
            Assert.StartsWith(Changelog.Parse(Changelog.Text)[0].Version, ChangelogForm.BuildText());
        }

        [Fact]
        public void PerformanceTextKeepsFixedWidths()
        {
            var sb = new StringBuilder("old");
            // Worked example: 12.34 prints as 12.3 in a field five wide, and 1610612736 bytes
            // divided by 1048576 is 1536 MB in a field six wide. The thread count of 42 gets three
            // columns, the COM count 7 is padded to 0007, and 12345 overflows the four TCP digits
            // without being cut. The old builder content is gone from the result.
            Assert.Equal("CPU  12.3%  RAM   1536MB  TH  42  COM 0007  TCP 12345",
                MidDock.BuildPerformanceText(sb, 12.34f, 1610612736L, 42, 7, 12345));
            // 1000 bytes rounds down to 0 MB by integer division, and the zero counts still print
            // as four digits.
            Assert.Equal("CPU   0.0%  RAM      0MB  TH   1  COM 0000  TCP 0000",
                MidDock.BuildPerformanceText(sb, 0f, 1000L, 1, 0, 0));
        }

        [Fact]
        public void OlderMainFormAndPictureDialogLoadTheirResources()
        {
            Support.InitGlobals();
            using (var main = new MainForm())
                Assert.Equal(16, main.Icon.Width);
            using (var pic = new FormImage())
                Assert.NotNull(pic.Controls.OfType<PictureBox>().Single().Image);
        }
    }
}
