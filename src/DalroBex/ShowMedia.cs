using System;
using System.Windows.Forms;
using DalroBex.Config;
using Skybound.Gecko;

namespace DalroBex
{   //查看视频
    public class ShowMedia : Form
    {
        private GeckoWebBrowser geckoWebBrowser1;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 显示该房源上传的视频
        /// </summary>
        /// <param name="fyguid">房源GUID</param>
        public ShowMedia(string fyguid)
        {
            InitializeComponent();
            this.geckoWebBrowser1.Navigate(SysConfig.GetConfig().SiteHost + "/ShowMedia.aspx?guid=" + fyguid);
        }

        private void InitializeComponent()
        {
            this.geckoWebBrowser1 = new Skybound.Gecko.GeckoWebBrowser();
            this.SuspendLayout();
            // 
            // geckoWebBrowser1
            // 
            this.geckoWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.geckoWebBrowser1.Name = "geckoWebBrowser1";
            // 
            // ShowMedia
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.Controls.Add(this.geckoWebBrowser1);
            this.Name = "ShowMedia";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "查看视频";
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
            base.Dispose(disposing);
        }
    }
}
