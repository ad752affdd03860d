namespace TelveZa
{
    partial class FromMain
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

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.打开历史数据ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.添加标定ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox1 = new System.Windows.Forms.ToolStripComboBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.ctrlCurChart1 = new TelveZa.CtrlCurChart();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.ctrlHistChart1 = new TelveZa.CtrlHistChart();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.ctrlWaveTotal1 = new TelveZa.CtrlWaveTotal();
            this.label1 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.menuStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.打开历史数据ToolStripMenuItem,
            this.添加标定ToolStripMenuItem,
            this.toolStripComboBox1});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(984, 27);
            this.menuStrip1.TabIndex = 0;
            // 
            // 打开历史数据ToolStripMenuItem
            // 
            this.打开历史数据ToolStripMenuItem.Name = "打开历史数据ToolStripMenuItem";
            this.打开历史数据ToolStripMenuItem.Size = new System.Drawing.Size(92, 23);
            this.打开历史数据ToolStripMenuItem.Text = "打开历史数据";
            this.打开历史数据ToolStripMenuItem.Click += new System.EventHandler(this.打开历史数据ToolStripMenuItem_Click);
            // 
            // 添加标定ToolStripMenuItem
            // 
            this.添加标定ToolStripMenuItem.Name = "添加标定ToolStripMenuItem";
            this.添加标定ToolStripMenuItem.Size = new System.Drawing.Size(68, 23);
            this.添加标定ToolStripMenuItem.Text = "添加标定";
            this.添加标定ToolStripMenuItem.Click += new System.EventHandler(this.添加标定ToolStripMenuItem_Click);
            // 
            // toolStripComboBox1
            // 
            this.toolStripComboBox1.Name = "toolStripComboBox1";
            this.toolStripComboBox1.Size = new System.Drawing.Size(121, 23);
            this.toolStripComboBox1.ToolTipText = "标定等级：空白为新建等级";
            this.toolStripComboBox1.DropDown += new System.EventHandler(this.toolStripComboBox1_DropDown);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 27);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(984, 512);
            this.tabControl1.TabIndex = 1;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.ctrlCurChart1);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Text = "实时谱图";
            // 
            // ctrlCurChart1
            // 
            this.ctrlCurChart1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlCurChart1.Name = "ctrlCurChart1";
            this.ctrlCurChart1.zoom = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.ctrlHistChart1);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Text = "历史谱图";
            // 
            // ctrlHistChart1
            // 
            this.ctrlHistChart1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlHistChart1.Name = "ctrlHistChart1";
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.ctrlWaveTotal1);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Text = "浓度趋势";
            // 
            // ctrlWaveTotal1
            // 
            this.ctrlWaveTotal1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlWaveTotal1.Name = "ctrlWaveTotal1";
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(984, 22);
            this.label1.TabIndex = 2;
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "原始数据|*.txt|所有文件|*.*";
            // 
            // FromMain
            // 
            this.ClientSize = new System.Drawing.Size(984, 561);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FromMain";
            this.Text = "GC分析仪";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FromMain_FormClosing);
            this.Shown += new System.EventHandler(this.FromMain_Shown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 打开历史数据ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 添加标定ToolStripMenuItem;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private TelveZa.CtrlCurChart ctrlCurChart1;
        private TelveZa.CtrlHistChart ctrlHistChart1;
        private TelveZa.CtrlWaveTotal ctrlWaveTotal1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
    }
}
