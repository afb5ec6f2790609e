using System;
using System.Windows.Forms;
using Xunit;

namespace Aoe2fix.Tests
{
    // Mono's Windows Forms wants one thread: every form test stays in this one class.
    public class FormMainTests
    {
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
    }
}
