/*
 * Shows a small window whose button closes the Windows shell, runs a game executable found beside
 * this program, then restarts the shell and reopens the Explorer folders that were open before.
 * The click handler records open folder locations into a shared list, kills explorer.exe, waits
 * with no timeout for the game to exit, starts explorer again and reopens the recorded folders.
 * Every external process goes through one helper that hides its window and turns any exception
 * into a false result.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace Aoe2fix
{
    public class FormMain : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        private ArrayList OpenedFolder = new System.Collections.ArrayList();
        private System.Windows.Forms.Label lblDesc;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.LinkLabel lblVisit;
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.lblDesc = new System.Windows.Forms.Label();
            this.btnStart = new System.Windows.Forms.Button();
            this.lblVisit = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // lblDesc
            // 
            this.lblDesc.ForeColor = System.Drawing.Color.Red;
            this.lblDesc.Location = new System.Drawing.Point(23, 9);
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.Size = new System.Drawing.Size(313, 32);
            this.lblDesc.TabIndex = 0;
            this.lblDesc.Text = "本补丁解决星际在Windows7下花屏的问题，将此补丁拷贝到游戏目录下运行即可";
            this.lblDesc.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnStart
            //
            this.btnStart.Location = new System.Drawing.Point(136, 59);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(75, 23);
            this.btnStart.TabIndex = 1;
            this.btnStart.Text = "运行游戏";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // lblVisit
            // 
            this.lblVisit.AutoSize = true;
            this.lblVisit.Location = new System.Drawing.Point(23, 100);
            this.lblVisit.Name = "lblVisit";
            this.lblVisit.Size = new System.Drawing.Size(305, 12);
            this.lblVisit.TabIndex = 2;
            this.lblVisit.TabStop = true;
            this.lblVisit.Text = "TorsaBex出品 更多精彩访问:http://cn.torsabex.example";
            this.lblVisit.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblVisit_LinkClicked);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(358, 132);
            this.Controls.Add(this.lblVisit);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.lblDesc);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMain";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "星际争霸1系列 Windows7花屏补丁1.0";
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public FormMain()
        {
            InitializeComponent();
        }

        private void FormMain_Load(object sender, System.EventArgs e)
        {

        }


        /// <summary>
        /// Returns true when the process starts and, if waited on, ends in time; a zero timeout
        /// means wait indefinitely, any exception yields false, and with waitfor false it returns
        /// true right after starting.
        /// </summary>
        private bool execCmd(string cmd, string args, bool waitfor, int milliseconds)
        {
            Process p = null;
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo(cmd, args);
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                p = Process.Start(psi);
                if (waitfor)
                {
                    if (milliseconds == 0)
                    {
                        p.WaitForExit();
                    }
                    else
                    {
                        // False on timeout, e.g. 5000 ms elapsed with the process still running;
                        // finally still releases the handle.
                        return p.WaitForExit(milliseconds);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (p != null)
                {
                    p.Close();
                    p.Dispose();
                }
            }

            return true;
        }

        private void EnumOpenedFolder()
        {
            OpenedFolder.Clear();
            Shell32.Shell shell = new Shell32.ShellClass();
            SHDocVw.IShellWindows wins = shell.Windows() as SHDocVw.IShellWindows;
            foreach (SHDocVw.IWebBrowserApp iwb in wins)
            {
                if (iwb.LocationURL.StartsWith("file://"))
                {
                    OpenedFolder.Add(iwb.LocationURL);
                }
            }
        }

        private void ReOpenFolder()
        {
            Shell32.Shell shell = new Shell32.ShellClass();

            foreach (string folder in OpenedFolder)
            {
                // Each saved location is opened again through the shell, passing the minimized
                // window style value.
                shell.ShellExecute(folder, null, null, "open", ProcessWindowStyle.Minimized);
            }
            OpenedFolder.Clear();

    
        }
        #region Event Handle
        private void btnStart_Click(object sender, System.EventArgs e)
        {
            // Stays disabled for the whole run, including the wait on the game, and finally
            // re-enables it even after an early return.
            btnStart.Enabled = false;
            try
            {
                //储存下来，一会打开
                EnumOpenedFolder();
                string exefilename = System.Windows.Forms.Application.StartupPath + @"\starcraft.exe";
                if (!System.IO.File.Exists(exefilename))
                {
                    System.Windows.Forms.MessageBox.Show("找不到游戏执行文件！", "错误");
                    return;
                }
                // The shell is force-killed with up to 5000 ms of waiting; on failure the game is
                // never started.
                if (!execCmd("taskkill.exe", "/F /IM explorer.exe", true, 5000))
                {
                    System.Windows.Forms.MessageBox.Show("游戏补丁执行失败！", "错误");
                    return;
                }
               
                // A zero timeout blocks the UI thread until the game exits; failures here and
                // below only warn, so the shell is still restarted and folders reopened.
                if (!execCmd(exefilename, "", true, 0))
                {
                    System.Windows.Forms.MessageBox.Show("游戏补丁执行失败！", "错误");
                }
                if (!execCmd("cmd.exe", "/c start explorer.exe", true, 5000))
                {
                    System.Windows.Forms.MessageBox.Show("游戏补丁执行失败！", "错误");
                }
                ReOpenFolder();

            }
            finally
            {
                btnStart.Enabled = true;
            }

        }

        private void lblVisit_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Opens the link through the same helper; its result is ignored.
            execCmd("http://cn.torsabex.example", "", true, 5000);
        }
        #endregion
    }
}
