namespace LorvaDex
{
    partial class wtcurve
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.MidTemp = new System.Windows.Forms.Label();
            this.Drawboard = new System.Windows.Forms.Panel();
            this.MaxTemp = new System.Windows.Forms.Label();
            this.MinTemp = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 45);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(20, 39);
            this.label1.TabIndex = 0;
            this.label1.Text = "温度℃";
            // 
            // MidTemp
            // 
            this.MidTemp.AutoSize = true;
            this.MidTemp.Location = new System.Drawing.Point(29, 45);
            this.MidTemp.Name = "MidTemp";
            this.MidTemp.Size = new System.Drawing.Size(23, 12);
            this.MidTemp.TabIndex = 1;
            this.MidTemp.Text = "50-";
            // 
            // Drawboard
            // 
            this.Drawboard.BackColor = System.Drawing.Color.White;
            this.Drawboard.Location = new System.Drawing.Point(64, 4);
            this.Drawboard.Name = "Drawboard";
            this.Drawboard.Size = new System.Drawing.Size(450, 100);
            this.Drawboard.TabIndex = 2;
            // 
            // MaxTemp
            // 
            this.MaxTemp.AutoSize = true;
            this.MaxTemp.Location = new System.Drawing.Point(29, 4);
            this.MaxTemp.Name = "MaxTemp";
            this.MaxTemp.Size = new System.Drawing.Size(29, 12);
            this.MaxTemp.TabIndex = 3;
            this.MaxTemp.Text = "100-";
            // 
            // MinTemp
            // 
            this.MinTemp.AutoSize = true;
            this.MinTemp.Location = new System.Drawing.Point(29, 92);
            this.MinTemp.Name = "MinTemp";
            this.MinTemp.Size = new System.Drawing.Size(17, 12);
            this.MinTemp.TabIndex = 4;
            this.MinTemp.Text = "0-";
            // 
            // wtcurve
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.MinTemp);
            this.Controls.Add(this.MaxTemp);
            this.Controls.Add(this.Drawboard);
            this.Controls.Add(this.MidTemp);
            this.Controls.Add(this.label1);
            this.Name = "wtcurve";
            this.Size = new System.Drawing.Size(521, 125);
            this.Load += new System.EventHandler(this.wtcurve_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label MidTemp;
        private System.Windows.Forms.Panel Drawboard;
        private System.Windows.Forms.Label MaxTemp;
        private System.Windows.Forms.Label MinTemp;
    }
}
