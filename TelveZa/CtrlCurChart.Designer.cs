using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TelveZa
{
    partial class CtrlCurChart
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 132);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "label1";
            // 
            // CtrlCurChart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Name = "CtrlCurChart";
            this.Load += new System.EventHandler(this.CtrlCurChart_Load);
            this.SizeChanged += new System.EventHandler(this.CtrlCurChart_SizeChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.CtrlCurChart_Paint);
            this.DoubleClick += new System.EventHandler(this.CtrlCurChart_DoubleClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CtrlCurChart_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CtrlCurChart_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CtrlCurChart_MouseUp);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
    }
}
