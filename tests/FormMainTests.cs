/*
 * Drives FormMain through its button and link, then reads two temp files: one shows which programs
 * were started, the other which shell windows remain. The button tests write URLs into the windows
 * file, click, and compare both files. The error tests close the resulting message box from a
 * timer while the click is still running.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Aoe2fix.Tests
{
    // Mono's Windows Forms wants one thread: every form test stays in this one class. Each test has its
    // own STUBS_LOG, where the stand-ins write what was started, and its own SHELL_WINDOWS.
    public class FormMainTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates it empty, and it collects one line per program started.
        /// </summary>
        private string log = Path.GetTempFileName();
        /// <summary>
        /// Holds the shell window URLs, one per line, which the shell calls read and append to.
        /// </summary>
        private string windows = Path.GetTempFileName();

        /// <summary>
        /// xUnit builds a new instance for each test, so these process-wide variables point every
        /// test at its own fresh files before any form exists.
        /// </summary>
        public FormMainTests()
        {
            Environment.SetEnvironmentVariable("STUBS_LOG", log);
            Environment.SetEnvironmentVariable("SHELL_WINDOWS", windows);
        }

        public void Dispose()
        {
            File.Delete(log);
            File.Delete(windows);
        }

        // Clicks the button and closes the message box captioned 错误 that it shows; false if none shows.
        private static bool ClickClosingError(Button button)
        {
            bool shown = false;
            // The timer is disposed as soon as the click returns, so only a box open during the
            // click is seen. Until then it checks every 100 ms.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    foreach (Form open in Application.OpenForms)
                    {
                        // Matches on the caption, closes the first such form and ends this tick.
                        if (open.Text == "错误")
                        {
                            shown = true;
                            open.Close();
                            return;
                        }
                    }
                };
                timer.Start();
                button.PerformClick();
            }
            return shown;
        }

        [Fact]
        public void StartOpensTheWindowWithItsLabelButtonAndLink()
        {
            using (FormMain form = new FormMain())
            {
                form.Show();
                Assert.NotNull(form.Icon);
                Assert.True(form.Controls["lblDesc"].Visible);
                Assert.Equal("运行游戏", form.Controls["btnStart"].Text);
                Assert.IsType<LinkLabel>(form.Controls["lblVisit"]);
            }
        }

        [Fact]
        public void ButtonRunsTheGameBetweenEndingAndRestartingTheShellAndReopensTheFolders()
        {
            // Two folder URLs and one web page: afterwards only the two folder URLs should be
            // listed.
            File.WriteAllLines(windows, new string[] { "file:///home/a", "http://page.example/", "file:///home/b" });
            using (FormMain form = new FormMain())
            {
                form.Show();
                Button button = (Button)form.Controls["btnStart"];
                button.PerformClick();
                // cmd.exe returns once it has started explorer.exe, which may write its line a moment later.
                for (int i = 0; i < 50 && File.ReadAllLines(log).Length < 4; i++)
                {
                    // Waits at most 50 times 100 ms, about five seconds, then compares the log as
                    // it stands.
                    Thread.Sleep(100);
                }
                // The order matters: the shell is ended before the game and restarted only after
                // it.
                Assert.Equal(new string[] { "taskkill.exe /F /IM explorer.exe", "starcraft.exe", "cmd.exe /c start explorer.exe", "explorer.exe" }, File.ReadAllLines(log));
                Assert.Equal(new string[] { "file:///home/a", "file:///home/b" }, File.ReadAllLines(windows));
                Assert.True(button.Enabled);
            }
        }

        [Fact]
        public void ButtonWithoutTheGameShowsAnErrorAndStartsNothing()
        {
            string game = Path.Combine(Application.StartupPath, "starcraft.exe");
            File.WriteAllLines(windows, new string[] { "file:///home/a" });
            // With the game moved aside the form finds it missing, and the finally block puts it
            // back even if an assertion fails.
            File.Move(game, game + ".away");
            try
            {
                using (FormMain form = new FormMain())
                {
                    form.Show();
                    Button button = (Button)form.Controls["btnStart"];
                    Assert.True(ClickClosingError(button));
                    // Nothing is started, not even taskkill, so the log stays empty and the
                    // windows file keeps its line.
                    Assert.Empty(File.ReadAllLines(log));
                    Assert.Equal(new string[] { "file:///home/a" }, File.ReadAllLines(windows));
                    Assert.True(button.Enabled);
                }
            }
            finally
            {
                File.Move(game + ".away", game);
            }
        }

        [Fact]
        public void ButtonStopsBeforeTheGameWhenTheShellCannotBeEnded()
        {
            // Saved so that the finally block can restore the process-wide PATH for later tests.
            string path = Environment.GetEnvironmentVariable("PATH");
            // Without stubs/ on PATH there is no taskkill.exe to start.
            Environment.SetEnvironmentVariable("PATH", "/usr/bin:/bin");
            try
            {
                using (FormMain form = new FormMain())
                {
                    form.Show();
                    Assert.True(ClickClosingError((Button)form.Controls["btnStart"]));
                    // The shell could not be ended, so neither the game nor a shell restart
                    // appears in the log.
                    Assert.Empty(File.ReadAllLines(log));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void LinkHandsTheMakersAddressToTheBrowser()
        {
            using (FormMain form = new FormMain())
            {
                form.Show();
                LinkLabel link = (LinkLabel)form.Controls["lblVisit"];
                // OnLinkClicked is protected, so reflection raises it for the first link, as a
                // user's click would.
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                // The log holds a single line: the address that was handed over.
                Assert.Equal(new string[] { "http://cn.torsabex.example" }, File.ReadAllLines(log));
            }
        }
    }
}
