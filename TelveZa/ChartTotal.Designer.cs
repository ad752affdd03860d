namespace TelveZa
{
    partial class ChartTotal
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 137);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "label1";
            // 
            // ChartTotal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Name = "ChartTotal";
            this.Load += new System.EventHandler(this.ChartTotal_Load);
            this.SizeChanged += new System.EventHandler(this.ChartTotal_SizeChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ChartTotal_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ChartTotal_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ChartTotal_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ChartTotal_MouseUp);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
    }
}
