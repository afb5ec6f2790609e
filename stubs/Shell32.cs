// Stand-in for the Windows shell's COM library Shell32, which these machines lack. The shell's open
// windows are a text file, one location URL a line, named by the environment variable SHELL_WINDOWS
// (unset: shell-windows.txt in the temp folder); no file means no window is open.
using System;
using System.IO;

namespace Shell32
{
    public interface Shell
    {
        object Windows();
        void ShellExecute(string file, object vArgs, object vDir, object vOperation, object vShow);
    }

    public class ShellClass : Shell
    {
        private static string WindowsFile()
        {
            string file = Environment.GetEnvironmentVariable("SHELL_WINDOWS");
            return String.IsNullOrEmpty(file) ? Path.Combine(Path.GetTempPath(), "shell-windows.txt") : file;
        }

        public object Windows()
        {
            string file = WindowsFile();
            return new SHDocVw.ShellWindows(File.Exists(file) ? File.ReadAllLines(file) : new string[0]);
        }

        // "open" opens the file in a new shell window.
        public void ShellExecute(string file, object vArgs, object vDir, object vOperation, object vShow)
        {
            if ("open".Equals(vOperation))
            {
                File.AppendAllText(WindowsFile(), file + Environment.NewLine);
            }
        }
    }
}
