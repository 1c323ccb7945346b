using System;
using System.Windows.Forms;
using Skybound.Gecko;

namespace DalroBex
{   //浏览器
    public class LiuLanQi : Form
    {
        private GeckoWebBrowser geckoWebBrowser1;
        private System.ComponentModel.IContainer components = null;

        public LiuLanQi(string url)
        {
            InitializeComponent();
            this.geckoWebBrowser1.Navigate(url);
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
            // LiuLanQi
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.Controls.Add(this.geckoWebBrowser1);
            this.Name = "LiuLanQi";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "浏览器";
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
