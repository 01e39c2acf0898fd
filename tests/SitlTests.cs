/*
 * Runs the simulator, joystick and shell config paths against the scripts under stubs, set up once
 * in the static constructor through PATH, a shell home and environment variables. The simulator
 * test wires a network object to a console box and a parameter list, starts the shell, then sends
 * commands and watches the list and port 5762. The joystick test describes the device and its axis
 * state in a file named by environment variables. The config test saves the user's real file and
 * puts it back afterwards.
 */
using System.Diagnostics;
using Consoletest;
using FenmeTec;
using FenmeTec.GS;
using FenmeTec.GS.UIControl;
using FenmeTec.Network;
using Xunit;

namespace Tests
{
    public class SitlTests
    {
        /// <summary>
        /// Runs once before the first test in the class. The colon separator matches Unix PATH
        /// syntax.
        /// </summary>
        static SitlTests()
        {
            // What stubs/start.sh sets up: the stand-in commands first on PATH, and a shell home
            // whose ardupilot folder is the simulator stand-in (the default gswslpath ~/ardupilot).
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Support.Root, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));
            string home = Path.Combine(Path.GetTempPath(), "fenmetec-wsl-home");
            Directory.CreateDirectory(home);
            string link = Path.Combine(home, "ardupilot");
            // The link is made only when missing, and WaitForExit makes sure it exists before any
            // test runs.
            if (!Directory.Exists(link))
                Process.Start("ln", $"-sfn {Path.Combine(Support.Root, "stubs", "sitl")} {link}").WaitForExit();
            Environment.SetEnvironmentVariable("WSL_HOME", home);
        }

        class Net : GSNetwork
        {
            /// <summary>
            /// Exposes the protected shell object so the test can subscribe to its events and send
            /// commands.
            /// </summary>
            public CPWSL Wsl => _wsl;
        }

        [Fact]
        public void SimulatorRunsThroughTheShellAndFeedsTheParameterList()
        {
            using (var form = new Form())
            {
                var box = new TextBox { Multiline = true, MaxLength = 0 };
                var list = new CPGList();
                form.Controls.Add(box);
                form.Controls.Add(list);
                form.Show();
                var net = new Net { ViewWSLConsole = box, ViewParamTree = list };
                list.Enabled = false;
                bool offUiThread = false;
                // Records whether any change to Enabled happened while a cross-thread call would
                // be needed.
                list.EnabledChanged += (s, e) => offUiThread |= list.InvokeRequired;
                bool started = false;
                net.Wsl.OnSITLStarted += (s, e) => started = true;
                net.WSLStart();
                try
                {
                    // Starting the simulator can be slow, so this wait allows 30000 instead of the
                    // default.
                    Assert.True(Support.WaitUntil(() => started && box.Text.Contains("source_system=255"), 30000), box.Text);
                    // The list is enabled once the link has connected to the simulator's port
                    // 5762.
                    Assert.True(Support.WaitUntil(() => list.Enabled && CPTcpIP.GetListeningPorts().Contains(5762)));
                    Assert.False(offUiThread, "the link's connect event changed the list off the UI thread");
                    // The result is not asserted; the wait only lets IsStarted settle before
                    // commands are sent.
                    Support.WaitUntil(() => net.Wsl.IsStarted);

                    net.Wsl.Command("param set FENCE_RADIUS 150");
                    Assert.True(Support.WaitUntil(() => list.Items.Count == 1 && list.Items[0].SubItems[2].Text == "150"), box.Text);
                    Assert.Equal(new[] { "1", "FENCE_RADIUS" }, new[] { list.Items[0].Text, list.Items[0].SubItems[1].Text });
                    // A second set of the same name updates the existing row instead of adding
                    // one.
                    net.Wsl.Command("param set FENCE_RADIUS 90");
                    Assert.True(Support.WaitUntil(() => list.Items[0].SubItems[2].Text == "90"));
                    Assert.Single(list.Items);

                    net.Wsl.Command("rc 3 1500");
                    Assert.True(Support.WaitUntil(() => box.Text.Contains("rc 3 1500")), box.Text);
                }
                finally { net.Close(); }
                // Closing the network object must also stop the simulator, which is seen as the
                // port no longer listening.
                Assert.True(Support.WaitUntil(() => !CPTcpIP.GetListeningPorts().Contains(5762)), "the simulator is still listening");
                form.Close();
            }
        }

        [Fact]
        public void JoystickAxesAndButtonsBecomeChannels()
        {
            string state = Path.GetTempFileName();
            // Axes range from 0 to 65535, and the button list names the buttons that are pressed.
            File.WriteAllText(state, "X=0\nY=65535\nZ=32767\nRotationX=65535\nbuttons=1,3\n");
            Environment.SetEnvironmentVariable("FENMETEC_JOYSTICK", "BETAFPV LR3PRO Joystick");
            Environment.SetEnvironmentVariable("FENMETEC_JOYSTICK_STATE", state);
            try
            {
                var hid = new HIDDriverCGPT();
                Assert.All(hid.GetChannels(), c => Assert.Equal(0, c));   // no device started yet
                var dev = HIDDriverCGPT.GetDevices().Single();
                Assert.True(hid.StartWithName(dev.InstanceName));
                var ch = hid.GetChannels();
                // Worked example: Z at 32767 maps to 1000 + 32767 × 1000 / 65535 ≈ 1499.98, and
                // the expected 1499 shows the fraction is cut off, not rounded.
                Assert.Equal(new ushort[] { 1000, 2000, 1499, 2000, 1000, 2000, 1000, 2000, 1000 }, ch.Take(9));
                hid.Release();
            }
            finally
            {
                Environment.SetEnvironmentVariable("FENMETEC_JOYSTICK", null);
                File.Delete(state);
            }
        }

        [Fact]
        public void ConfigWritesTheDefaultFileOnlyWhenNoneExists()
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".wslconfig");
            string kept = File.Exists(file) ? File.ReadAllText(file) : null;
            try
            {
                File.Delete(file);
                // The handler is static and ignores its arguments, so it is called directly
                // without a form.
                MainForm.configToolStripMenuItem_Click(null, EventArgs.Empty);
                Assert.StartsWith("[wsl2]", File.ReadAllText(file));
                // Once a file exists, a second click must leave its contents alone.
                File.WriteAllText(file, "mine");
                MainForm.configToolStripMenuItem_Click(null, EventArgs.Empty);
                Assert.Equal("mine", File.ReadAllText(file));
            }
            finally
            {
                // Puts back the user's earlier file, or removes the one the test created.
                if (kept == null) File.Delete(file); else File.WriteAllText(file, kept);
            }
        }
    }
}
