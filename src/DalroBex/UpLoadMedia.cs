/*
 * Lets the user choose a video of at most 10 MB for the current fyguid and uploads it in the
 * background. For each file it shows a group box with a speed label and a progress bar whose names
 * begin with that guid. SelectMedia records the file in the static uplist, builds the group and
 * starts a thread whose AsynUp begins UpMedia asynchronously. UpMedia marks the guid in upinglist
 * and hands the file, the cookies and the guid's controls to HttpClient.Upload_Request, with
 * HttpClient's static events routed to handlers that marshal onto the UI thread. FinishCallBack
 * then drops the guid from both lists and shows the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DalroBex.Common;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using DalroBex.Config;
using System.IO;

namespace DalroBex
{   //上传媒体文件
    public class UpLoadMedia : Form
    {
        /// <summary>
        /// Only ever incremented; it decides where the next group box goes and how much the form
        /// grows.
        /// </summary>
        private int groupcount = 0;//分组的数目
        public string action = "";//上传或选择视频
        public string fyguid = "";//反映GUID
        /// <summary>
        /// Static, so every UpLoadMedia instance shares these lists, each keyed by the fyguid a
        /// file was chosen for.
        /// </summary>
        private static Dictionary<string, string> uplist = new Dictionary<string, string>();//未上传的列表,GUID--文件名
        private static Dictionary<string, string> upinglist = new Dictionary<string, string>();//正在上传的列表,GUID--文件名
        public string Cookies { get => cookies; set => cookies = value; }//cookies用于上传头

        [DllImport("USER32.DLL")]  //导入 user32.dll         
        public static extern int GetSystemMenu(int hwnd, int bRevert);
        [DllImport("USER32.DLL")]
        public static extern int RemoveMenu(int hMenu, int nPosition, int wFlags);

        //系统菜单行为常数，可以使用本来许多WM_SYSCOMMAND发送的命令。
        private const int MF_REMOVE = 0x1000;
        /// <summary>
        /// Written in decimal; SC_CLOSE, for example, is 0xF060.
        /// </summary>
        private const int SC_RESTORE = 61728; //向下还原
        private const int SC_MOVE = 61456; //移动
        private const int SC_SIZE = 61440; //调整大小
        private const int SC_MINIMIZE = 61472; //最小化
        private const int SC_MAXIMIZE = 61488; //最大化
        private const int SC_CLOSE = 61536; //关闭窗口

        private OpenFileDialog openFileDialog1;
        private string cookies;//保存cookies
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Lets UpMedia run through BeginInvoke so FinishCallBack is called when it returns or
        /// throws.
        /// </summary>
        private delegate void UpMediaHandler(string file, string guid);

        public UpLoadMedia()
        {
            InitializeComponent();
            // Replaces the catch-all filter that InitializeComponent set.
            this.openFileDialog1.Filter = "视频文件(*.mp4,*.flv,*.rmvb,*.wmv,*.avi)|*.mp4;*.flv;*.rmvb;*.wmv;*.avi";
            this.openFileDialog1.FileName = "";

        }

        private void UpLoadMedia_Load(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// 选择本地媒体文件
        /// </summary>
        public void SelectMedia()
        {
            // action is matched against these exact strings; any other value does nothing.
            if (action == "上传视频")
            {
                if (uplist.Count == 0)//未选择文件
                {
                    return;
                }
                if (KeysContains(upinglist, fyguid))//是否正在上传
                {
                    return;
                }
            }
            else if (action == "选择视频")
            {
                // A guid not yet in uplist gets a new group and upload; one already listed,
                // meaning its upload has not finished, only has its file swapped.
                if (!KeysContains(uplist, fyguid))//没选过,添加GUID
                {
                    if (this.openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // Opened only to read its length, then closed at once.
                        FileStream file_box = File.OpenRead(this.openFileDialog1.FileName);
                        long fileLength = file_box.Length;
                        file_box.Close();
                        // 10485760 = 10 × 1024 × 1024 bytes; a file of exactly that size is
                        // accepted.
                        if (fileLength > 10485760)
                        {
                            MessageBox.Show("文件大小不能超过10M", "提示", MessageBoxButtons.OK);
                            return;
                        }

                        // The uplist entry and the named controls must exist before the thread
                        // starts, because AsynUp and UpMedia look both up by guid.
                        uplist.Add(fyguid, this.openFileDialog1.FileName);
                        this.AddUpGroup(this.openFileDialog1.FileName);
                        this.Show();
                        new Thread(new ThreadStart(AsynUp)) { IsBackground = true }.Start();
                    }
                }
                else//重新选择，不添加GUID
                {
                    if (this.openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        FileStream file_box = File.OpenRead(this.openFileDialog1.FileName);
                        long fileLength = file_box.Length;
                        file_box.Close();
                        if (fileLength > 10485760)
                        {
                            MessageBox.Show("文件大小不能超过10M", "提示", MessageBoxButtons.OK);
                            return;
                        }

                        // Affects the upload only if AsynUp has not yet read uplist; otherwise
                        // just the group title changes.
                        uplist[fyguid] = this.openFileDialog1.FileName;
                        this.UpdateGroup(this.openFileDialog1.FileName);
                    }
                }
            }
        }
        /// <summary>
        /// 新建进度条,每建1个，高度增加100
        /// </summary>
        /// <param name="medianame">文件名</param>
        private void AddUpGroup(string medianame)
        {
            Label lblSpeed = new Label();
            lblSpeed.Location = new Point(20, 25);
            // Every control name starts with the guid so UpMedia and FinishCallBack can find this
            // group's controls later through GetControl.
            lblSpeed.Name = this.fyguid + "lblSpeed";
            lblSpeed.Size = new Size(65, 12);
            lblSpeed.Text = "上传速度：";

            Label lblMediaSpeed = new Label();
            lblMediaSpeed.Location = new Point(92, 25);
            lblMediaSpeed.Name = this.fyguid + "lblMediaSpeed";

            ProgressBar prog = new ProgressBar();
            prog.Name = this.fyguid + "prog";
            prog.Location = new Point(22, 49);
            prog.Size = new Size(530, 23);
            // The range is 0 to int.MaxValue, so any value passed to HttpClient_OnProgressChange
            // must lie within it.
            prog.Maximum = int.MaxValue;
            prog.Minimum = 0;
            prog.Value = 0;

            GroupBox group = new GroupBox();
            group.Controls.Add(lblSpeed);
            group.Controls.Add(lblMediaSpeed);
            group.Controls.Add(prog);
            if (groupcount == 0)
            {
                group.Location = new Point(12, 12);
            }
            else
            {
                // Each box is 80 high with 12 between boxes: groupcount 1 gives y = 80 + 24 = 104,
                // and groupcount 2 gives y = 160 + 36 = 196.
                group.Location = new Point(12, groupcount * 80 + (groupcount + 1) * 12);
            }
            group.Name = this.fyguid + "group";
            group.Size = new Size(580, 80);
            group.Text = medianame;

            if (groupcount == 0)
            {
                // The first box adds 100, for its 80 plus margins, and each later one adds 92, for
                // its 80 plus one 12 gap.
                this.Height += 100;
            }
            else
            {
                this.Height += 92;
            }
            this.Controls.Add(group);
            groupcount++;
        }

        /// <summary>
        /// 重新选择文件后更新UI
        /// </summary>
        /// <param name="medianame"></param>
        private void UpdateGroup(string medianame)
        {
            GroupBox grp = this.GetControl(this.fyguid + "group") as GroupBox;
            grp.Text = medianame;
        }

        /// <summary>
        /// 通过控件名称获取到控件
        /// </summary>
        /// <param name="controlname"></param>
        /// <returns></returns>
        private Control GetControl(string controlname)
        {
            // Searches nested controls too, since the labels and bar live inside group boxes; if
            // no control has that name, control[0] throws.
            Control[] control = this.Controls.Find(controlname, true);
            return control[0];
        }

        private bool KeysContains(Dictionary<string, string> dic, string key)
        {
            // Gives the same answer as ContainsKey with the dictionary's default ordinal comparer.
            foreach (string guid in dic.Keys)
            {
                if (guid == key)
                {
                    return true;
                }
            }
            return false;
        }

        #region thread and callback

        public void AsynUp()
        {
            UpMediaHandler handler = new UpMediaHandler(this.UpMedia);
            AsyncCallback callback = new AsyncCallback(FinishCallBack);
            // fyguid is read when this thread runs, not when it was started, and is passed as the
            // async state so FinishCallBack knows which entry finished.
            handler.BeginInvoke(uplist[fyguid], fyguid, callback, fyguid);
        }

        #endregion

        public void UpMedia(string file, string guid)
        {
            // The static HttpClient events keep one subscription per window, however many uploads it runs.
            HttpClient.OnLabelChange -= HttpClient_OnLabelChange;
            HttpClient.OnLabelChange += HttpClient_OnLabelChange;
            HttpClient.OnProgressChange -= HttpClient_OnProgressChange;
            HttpClient.OnProgressChange += HttpClient_OnProgressChange;
            // Dictionary.Add throws if this guid is already uploading, and FinishCallBack then
            // reports the upload as failed.
            upinglist.Add(guid, file);
            // The uploaded name is a fresh GUID with the file's extension, then "|" and the guid
            // this upload was started for.
            HttpClient.Upload_Request(SysConfig.GetConfig().UpMediaPath, file, Guid.NewGuid().ToString() + "." + FileHelper.GetExtension(file) + "|" + guid, Cookies, this.GetControl(guid + "prog") as ProgressBar, this.GetControl(guid + "lblMediaSpeed") as Label);
        }

        /// <summary>
        /// 循环构建该方法
        /// </summary>
        /// <param name="lblSpeed"></param>
        /// <param name="state"></param>
        delegate void LabelChangeHandler(Label lblSpeed, string state);
        public void HttpClient_OnLabelChange(Label lblSpeed, string state)
        {
            if (lblSpeed.InvokeRequired)
            {
                // Invoke blocks the worker until the UI thread runs this method again, and that
                // second call takes the direct path below.
                lblSpeed.Invoke(new LabelChangeHandler(HttpClient_OnLabelChange), new object[] { lblSpeed, state });
                return;
            }
            lblSpeed.Text = state;
        }

        /// <summary>
        /// 循环构建该方法
        /// </summary>
        /// <param name="progressBar"></param>
        /// <param name="value"></param>
        delegate void ProgressChangeHandler(ProgressBar progressBar, int value);
        public void HttpClient_OnProgressChange(ProgressBar progressBar, int value)
        {
            if (progressBar.InvokeRequired)
            {
                progressBar.Invoke(new ProgressChangeHandler(HttpClient_OnProgressChange), new object[] { progressBar, value });
                return;
            }
            // A value outside the bar's Minimum to Maximum range throws
            // ArgumentOutOfRangeException.
            progressBar.Value = value;
        }

        public void FinishCallBack(IAsyncResult res)
        {
            // The state is the guid AsynUp passed as the last BeginInvoke argument.
            string guid = res.AsyncState.ToString();
            // This runs after UpMedia returns or throws, so both lists are cleared either way;
            // EndInvoke rethrows what UpMedia threw, and the label then says the upload failed.
            uplist.Remove(guid);
            upinglist.Remove(guid);
            string state = "上传完成";
            try
            {
                ((UpMediaHandler)((AsyncResult)res).AsyncDelegate).EndInvoke(res);
            }
            catch (Exception)
            {
                state = "上传失败";
            }

            Label label = this.GetControl(guid + "lblMediaSpeed") as Label;
            // Runs on the pool thread, so the update goes through the handler's Invoke path.
            HttpClient_OnLabelChange(label, state);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpLoadMedia));
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.Filter = "media files (*.*)|*.*";
            // 
            // UpLoadMedia
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(605, 0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "UpLoadMedia";
            this.Text = "上传视频";
            this.Load += new System.EventHandler(this.UpLoadMedia_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The static events hold a reference to this form, so without removing the handlers a
            // disposed form would stay reachable and keep receiving upload updates.
            HttpClient.OnLabelChange -= HttpClient_OnLabelChange;
            HttpClient.OnProgressChange -= HttpClient_OnProgressChange;
            base.Dispose(disposing);
        }
    }
}
