// Stand-in for the Windows shell's COM library SHDocVw, which these machines lack: the shell's open
// windows, as Shell32.ShellClass.Windows() reads them from its file.
using System.Collections;

namespace SHDocVw
{
    public interface IWebBrowserApp
    {
        string LocationURL { get; }
    }

    public interface IShellWindows : IEnumerable
    {
    }

    public class ShellWindows : IShellWindows
    {
        private ArrayList windows = new ArrayList();

        public ShellWindows(string[] urls)
        {
            foreach (string url in urls)
            {
                windows.Add(new Window(url));
            }
        }

        public IEnumerator GetEnumerator()
        {
            return windows.GetEnumerator();
        }
    }

    public class Window : IWebBrowserApp
    {
        private string url;

        public Window(string url)
        {
            this.url = url;
        }

        public string LocationURL
        {
            get { return url; }
        }
    }
}
