/*
 * Turns one raw data file into calibration data for every configured compound. On load, a
 * BackgroundWorker reads the file and fills the static EntityList with one AdjustPointEx per entry
 * of GlobalJALVEDOR.vocparamlist, in the same order. When the worker completes, RefreshGridView
 * shows these entries in a grid whose concentration cells can be edited; editing a concentration
 * refills the THC row with the sum of the other rows. On confirm, GetListData copies the grid back
 * into EntityList. AddLevel then appends a new level to every compound when Layer is empty, or
 * AddFile attaches the file's data to the existing level named by Layer.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System;
using System.ComponentModel;
using System.Drawing;
namespace TelveZa
{
    public partial class FromAdjustAdd : Form
    {
        /// <summary>
        /// Created anew in each Load. DoWork fills EntityList off the UI thread. RunWorkerCompleted
        /// is raised back on the thread that started the worker, so it can build the grid.
        /// </summary>
        private BackgroundWorker BgWorker;
        /// <summary>
        /// Static and replaced by every constructor, so all open instances of this dialog share the
        /// list the latest one created. Entry i belongs to GlobalJALVEDOR.vocparamlist[i], and the
        /// grid code depends on that order.
        /// </summary>
        public static List<AdjustPointEx> EntityList { get; private set; }

        /// <summary>
        /// Overwritten for every row in RefreshGridView, so after a rebuild it holds the MsMode of
        /// the last compound in vocparamlist.
        /// </summary>
        int msmode;
        /// <summary>
        /// Builds one AdjustPointEx per compound in vocparamlist order, the same way
        /// BgWorker_DoWork does, but into a new list and with aLayer in place of Layer, so the
        /// static EntityList is left untouched. Value comes from the first level whose LevelName
        /// equals aLayer. It is 0 when aLayer is null or empty, and keeps the AdjustPointEx default
        /// when no level matches.
        /// </summary>
        public static List<AdjustPointEx> Getajpex(string file,string aLayer)
        {
            List<AdjustPointEx> entityList = new List<AdjustPointEx>();
            RawData rawdata  =  RawDataOperate.read( file);
           List<VOCEntity> load_voc = new List<VOCEntity>();
           // A file with no valid data gives no peaks, so every compound keeps its defaults.
           if (rawdata != null)
               load_voc = rawdata.vocentity;
        
            for (int i = 0; i < GlobalJALVEDOR.vocparamlist.Count; i++)
            {
                VOCEntity vocentity = GlobalJALVEDOR.vocparamlist[i];
                AdjustPointEx adjust = new AdjustPointEx();
                // The name is the only link between a compound and the file's peaks;
                // string.Compare matches it case-sensitively.
                adjust.Name = GlobalJALVEDOR.vocparamlist[i].Name;
                entityList.Add(adjust);
                if (string.IsNullOrEmpty(aLayer))
                {
                    adjust.Value = 0;
                }
                else
                {
                    for (int j = 0; j < vocentity.AdjustPoint.Count; j++)
                    {
                        if (string.Compare(aLayer, vocentity.AdjustPoint[j].LevelName) == 0)
                        {
                            adjust.Value = vocentity.AdjustPoint[j].Value;
                            break;
                        }
                    }
                }
    
                // There is no break here, so if the file lists a name twice, the later peak
                // overwrites the earlier one. Measured is set only for CountType 0 (area) or 1
                // (height), while PeakArea, peakHeight and Rtiem are copied for any matching peak.
                for (int n = 0; n < load_voc.Count; n++)
                {
                    if (string.Compare(adjust.Name, load_voc[n].Name) == 0)
                    {
                        if (GlobalJALVEDOR.vocparamlist[i].CountType == 0)
                        {
                            adjust.Measured = load_voc[n].PeakArea;
                        }
                        else if (GlobalJALVEDOR.vocparamlist[i].CountType == 1)
                        {
                            adjust.Measured = load_voc[n].PeakHeight;
                        }
                        adjust.PeakArea = load_voc[n].PeakArea;
                        adjust.peakHeight = load_voc[n].PeakHeight;
                        adjust.Rtiem = load_voc[n].Rtime;
                    }
                }
            }
            return entityList;
        }
        #region 属性

        /// <summary>
        /// Empty or null means a new level is being created. Any other value names an existing
        /// level; it also locks the unit columns and hides the uniform-concentration controls.
        /// </summary>
        public String Layer { set; get; }       //多浓度点名称
        public string FilePath { set; get; }//曲线单点数据
        /// <summary>
        /// Filled in Load from FilePath without its extension, and left empty if that throws.
        /// GetListData copies it onto every entry.
        /// </summary>
        private string FileName = "";        ////文件名称

        #endregion
        /// <summary>
        /// Replacing the static EntityList here drops whatever an earlier instance loaded. The list
        /// is filled later by the worker, not by the constructor.
        /// </summary>
        public FromAdjustAdd(string filepath,string layer)
        {
            InitializeComponent();
            EntityList = new List<AdjustPointEx>();
            FilePath = filepath;
            Layer = layer;
        }
        /// <summary>
        /// 查看调零明细
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="layer"></param>
        public FromAdjustAdd(string filepath, string layer,int t)
        {
            // Hiding the confirm button means this form can show and edit the grid but never
            // writes anything back into vocparamlist.
            InitializeComponent();
            EntityList = new List<AdjustPointEx>();
            FilePath = filepath;
            Layer = layer;
            button1.Visible = false;
        }

        #region 初始化
        private void FromAdjustAdd_Load(object sender, EventArgs e)
        {
            // The worker starts before the rest of Load runs. FileName is still set here on the UI
            // thread before any click handler can run.
            BgWorker = new BackgroundWorker();
            BgWorker.DoWork += BgWorker_DoWork;
            BgWorker.RunWorkerCompleted += BgWorker_RunWorkerCompleted;
            BgWorker.RunWorkerAsync();

            try
            {
                // GetFileNameWithoutExtension can throw on a malformed path; the empty catch then
                // leaves FileName as an empty string.
                FileName = Path.GetFileNameWithoutExtension(FilePath);
            }
            catch
            {
            }

            // GetListData does not read concentrations back when Layer is set, so the
            // uniform-concentration text box and its button are hidden.
            if (!string.IsNullOrEmpty(Layer))
            {
                textBox1.Visible = false;
                button3.Visible = false;
            }
        }

        /// <summary>
        /// Only a run that completes without error rebuilds the grid. An exception thrown in DoWork
        /// arrives in e.Error and is only traced, so no rows are shown.
        /// </summary>
        private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
            }
            else if (e.Error != null)
            {
                System.Diagnostics.Trace.WriteLine(e.Error);
            }
            else
            {
                RefreshGridView();
            }
        }

        private void BgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // With no file, EntityList stays empty. RefreshGridView's catch then stops at the
            // first row, so the grid shows only its headers.
            if (!File.Exists(FilePath))
            {
                return;
            }

            RawData rawdata = RawDataOperate.read(FilePath);
            // The same happens for a file with no valid data, after the message.
            if (rawdata == null)
            {
                MessageBox.Show("无任何有效数据");
                return;
            }
            List<VOCEntity> load_voc = rawdata.vocentity;

            // Same construction as Getajpex, but appending to the static EntityList. Index i must
            // stay equal to the compound's index in vocparamlist, because RefreshGridView reads
            // EntityList[i] next to vocparamlist[i].
            for (int i = 0; i < GlobalJALVEDOR.vocparamlist.Count; i++)
            {
                VOCEntity vocentity = GlobalJALVEDOR.vocparamlist[i];
                AdjustPointEx point = new AdjustPointEx();
                point.Name = GlobalJALVEDOR.vocparamlist[i].Name;
                EntityList.Add(point);
                if (string.IsNullOrEmpty(Layer))
                {
                    point.Value = 0;
                }
                else
                {
                    for (int j = 0; j < vocentity.AdjustPoint.Count; j++)
                    {
                        if (string.Compare(Layer, vocentity.AdjustPoint[j].LevelName) == 0)
                        {
                            point.Value = vocentity.AdjustPoint[j].Value;
                            break;
                        }
                    }
                }

                for (int n = 0; n < load_voc.Count; n++)
                {
                    if (string.Compare(point.Name, load_voc[n].Name) == 0)
                    {
                        if (GlobalJALVEDOR.vocparamlist[i].CountType == 0)
                        {
                            point.Measured = load_voc[n].PeakArea;
                        }
                        else if (GlobalJALVEDOR.vocparamlist[i].CountType == 1)
                        {
                            point.Measured = load_voc[n].PeakHeight;
                        }
                        point.PeakArea = load_voc[n].PeakArea;
                        point.peakHeight = load_voc[n].PeakHeight;
                        point.Rtiem = load_voc[n].Rtime;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds all columns and rows from EntityList and vocparamlist, so grid edits not yet
        /// copied into EntityList are lost. Cells must be added in exactly the order the columns
        /// are defined. GetListData finds cells by column name, but the THC sum in
        /// dataGridView1_CellValueChanged also depends on Column2 being the fifth column, index 4.
        /// </summary>
        private void RefreshGridView()
        {
            try
            {
                dataGridView1.Columns.Clear();
                dataGridView1.Rows.Clear();
                // a tracks the index of the column just added, so each width is set on that
                // column.
                int a = 0;
                dataGridView1.Columns.Add("Column1", "化合物");
                dataGridView1.Columns[a].Width = 100;
                a++;
                dataGridView1.Columns.Add("Column9", "面积");
                dataGridView1.Columns[a].Width = 100;
                a++;
                dataGridView1.Columns.Add("Column10", "峰高");
                dataGridView1.Columns[a].Width = 100;
                a++;
                dataGridView1.Columns.Add("Column11", "保留时间");
                dataGridView1.Columns[a].Width = 100;
                a++;
                dataGridView1.Columns.Add("Column2", "浓度");
                dataGridView1.Columns[a].Width = 150;
                a++;
                dataGridView1.Columns.Add("Column5", "计算值");
                dataGridView1.Columns[a].Width = 100;
                a++;
                dataGridView1.Columns.Add("Column4", "计算方式");
                dataGridView1.Columns[a].Width = 100;
                a++;
                dataGridView1.Columns.Add("Column6", "FID原始单位");
                dataGridView1.Columns[a].Width = 100;
                a++;
                dataGridView1.Columns.Add("Column7", "FID转换系数");
                dataGridView1.Columns[a].Width = 100;
                a++;
                dataGridView1.Columns.Add("Column8", "转换后单位");
                dataGridView1.Columns[a].Width = 100;

                // No blank new-row line is shown, so RowCount equals the number of compounds,
                // which the name lookups and the THC sum loop rely on.
                dataGridView1.AllowUserToAddRows = false;
                for (int i = 0; i < GlobalJALVEDOR.vocparamlist.Count; i++)
                {
                    VOCEntity vocentity = GlobalJALVEDOR.vocparamlist[i];
                    // EntityList must have at least as many entries as vocparamlist. With fewer,
                    // this index throws and the catch below keeps the rows already added.
                    AdjustPointEx point = EntityList[i];
                    msmode = vocentity.MsMode;

                    DataGridViewRow row = new DataGridViewRow();
                    DataGridViewTextBoxCell cell = new DataGridViewTextBoxCell();
                    cell.MaxInputLength = 20;
                    cell.Value = point.Name;
                    row.Cells.Add(cell);
                    cell.ReadOnly = true;
                    cell.Style.BackColor = SystemColors.Control;


                    cell = new DataGridViewTextBoxCell();

                    cell.MaxInputLength = 20;
                    row.Cells.Add(cell);
                    cell.Value = string.Format("{0:0.00}", point.PeakArea);
                    cell.ReadOnly = true;
                    cell.Style.BackColor = SystemColors.Control;



                    cell = new DataGridViewTextBoxCell();
                    cell.MaxInputLength = 20;
                    row.Cells.Add(cell);
                    cell.Value = string.Format("{0:0.00}", point.peakHeight);
                    cell.ReadOnly = true;
                    cell.Style.BackColor = SystemColors.Control;


                    cell = new DataGridViewTextBoxCell();
                    row.Cells.Add(cell);
                    cell.MaxInputLength = 20;
                    cell.Value = string.Format("{0:0.00}", point.Rtiem);
                    cell.ReadOnly = true;
                    cell.Style.BackColor = SystemColors.Control;


                    cell = new DataGridViewTextBoxCell();
                    cell.MaxInputLength = 20;
                    // NMHC rows get a tooltip prompt. THC rows are read-only because their value
                    // is the sum computed in dataGridView1_CellValueChanged. Every other
                    // compound's concentration is editable and shown green.
                    if (point.Name.Equals("NMHC"))
                    {
                        cell.ToolTipText = "请输入丙烷浓度值";
                    }
                    if (point.Name.Equals("THC"))
                    {
                        cell.ReadOnly = true;
                        cell.MaxInputLength = 20;
                        cell.Style.BackColor = SystemColors.Control;
                    }
                    else
                    {
                        cell.ReadOnly = false;
                        cell.MaxInputLength = 20;
                        cell.Style.BackColor = Color.LightGreen;
                    }
                    // Formatted with two decimals, so a value of 5 appears as 5.00.
                    cell.Value = string.Format("{0:0.00}", point.Value);

                    row.Cells.Add(cell);

                    cell = new DataGridViewTextBoxCell();

                   
                    cell.MaxInputLength = 20;
                    // CountType 0 and 2 both show Measured, 1 shows peakHeight, and any other type
                    // shows an empty cell. DoWork sets Measured only for types 0 and 1, so a type
                    // 2 row shows Measured as the entry was created.
                    if (vocentity.CountType == 0)
                    {
                        cell.Value = string.Format("{0:0.00}", point.Measured);
                    }
                    else if (vocentity.CountType == 1)
                    {
                        cell.Value = string.Format("{0:0.00}", point.peakHeight);
                    }
                    else if (vocentity.CountType == 2)
                    {
                        cell.Value = string.Format("{0:0.00}", point.Measured);
                    }
                    else
                    {
                        cell.Value = "";
                    }


                    row.Cells.Add(cell);
                    cell.ReadOnly = true;
                    cell.Style.BackColor = SystemColors.Control;

                   

                    cell = new DataGridViewTextBoxCell();
                    cell.MaxInputLength = 20;
                    if (vocentity.CountType == 0)
                    {
                        cell.Value = "按峰面积";
                    }
                    else if (vocentity.CountType == 1)
                    {
                        cell.Value = "按峰高";
                    }
                    else if (vocentity.CountType == 2)
                    {
                        cell.Value = "按峰宽";
                    }
                    else
                    {
                        cell.Value = "";
                    }
                    row.Cells.Add(cell);
                    cell.ReadOnly = true;
                    cell.Style.BackColor = SystemColors.Control;
                    if (!string.IsNullOrEmpty(Layer))
                    {
                        cell.ReadOnly = true;
                        cell.Style.BackColor = SystemColors.Control;
                    }
                  

                    cell = new DataGridViewTextBoxCell();
                    cell.MaxInputLength = 20;
                    // A null unit is shown as mV and uV, and a zero factor as 1000. These shown
                    // defaults are what GetListData reads back and AddLevel stores on the
                    // compound.
                    cell.Value = GlobalJALVEDOR.vocparamlist[i].FIDUnit == null ? "mV" : GlobalJALVEDOR.vocparamlist[i].FIDUnit;
                    row.Cells.Add(cell);
                    // When an existing level is extended, the unit and factor cells are locked,
                    // since GetListData ignores them then.
                    if (!string.IsNullOrEmpty(Layer))
                    {
                        cell.ReadOnly = true;
                        cell.Style.BackColor = SystemColors.Control;
                    }
                   

                    cell = new DataGridViewTextBoxCell();
                    cell.MaxInputLength = 20;
                    cell.Value =String.Format("{0}",GlobalJALVEDOR.vocparamlist[i].FIDUnitC==0?1000:GlobalJALVEDOR.vocparamlist[i].FIDUnitC);
                    row.Cells.Add(cell);
                    if (!string.IsNullOrEmpty(Layer))
                    {
                        cell.ReadOnly = true;
                        cell.Style.BackColor = SystemColors.Control;
                    }
                    

                    cell = new DataGridViewTextBoxCell();
                    cell.MaxInputLength = 20;
                    cell.Value = GlobalJALVEDOR.vocparamlist[i].FIDPeakUnit == null ? "uV" : GlobalJALVEDOR.vocparamlist[i].FIDPeakUnit;
                    row.Cells.Add(cell);
                    if (!string.IsNullOrEmpty(Layer))
                    {
                        cell.ReadOnly = true;
                        cell.Style.BackColor = SystemColors.Control;
                    }

                    dataGridView1.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }
        #endregion

        #region 按键功能
        private void button2_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// GetListData runs first so that EntityList carries the grid's values, file path and name
        /// before they are copied into AdjustPoint objects. On a parse error it has already shown a
        /// message, and the dialog stays open. DialogResult.Yes is set even when AddLevel or
        /// AddFile caught an exception.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (!GetListData()) return;

            if (!string.IsNullOrEmpty(Layer))
            {
                AddFile();
            }
            else
            {
                AddLevel();
            }
            this.DialogResult = DialogResult.Yes;
            this.Close();
        }
        #endregion

        #region 添加数据
        /// <summary>
        /// Appends one new AdjustPoint to every compound in vocparamlist, adds this file's data to
        /// its OrigData, and copies the grid's units and FID factor onto the compound itself.
        /// </summary>
        private void AddLevel()
        {
            try
            {
                for (int i = 0; i < GlobalJALVEDOR.vocparamlist.Count; i++)
                {
                    VOCEntity vocentity = GlobalJALVEDOR.vocparamlist[i];
                    AdjustPoint point = new AdjustPoint();
                    if (vocentity.AdjustPoint.Count > 0)
                    { 

                       // The new number is one more than the number formed by all digits in the
                       // last level's name: digits 3 give 4, but digits 1 and 2 spread through the
                       // name are read together as 12 and give 13. A name with no digits makes
                       // Convert.ToInt32 throw, and the catch reports it; compounds handled before
                       // that keep their new level. The number is worked out per compound, so
                       // compounds whose level lists differ can get different names for the same
                       // new level.
                       string strtemp=Regex.Replace(vocentity.AdjustPoint[vocentity.AdjustPoint.Count - 1].LevelName, @"[^0-9]+", "");
                        point.LevelName = string.Format("浓度{0}", Convert.ToInt32(strtemp)+1);
                    }
                    else
                       point.LevelName = string.Format("浓度{0}", (vocentity.AdjustPoint.Count + 1));
                    point.Checked = false;
                    // Entries are matched by name, not by index. A compound with no matching entry
                    // still gets the level, but with no data from this file and a default Value.
                    for (int j = 0; j < EntityList.Count; j++)
                    {
                        if (string.Compare(vocentity.Name, EntityList[j].Name) == 0)
                        {
                            point.OrigData.Add(ExToP(EntityList[j]));
                            point.Value = EntityList[j].Value;
                            // These fields are overwritten each time a level is added, so the
                            // compound keeps the units of the most recently added level.
                            vocentity.ValueUnit = EntityList[j].ValueUnit;
                            vocentity.PeakAreaUnit = EntityList[j].MeasuredUnit;
                            vocentity.FIDPeakUnit = EntityList[j].FIDPeakUnit;
                            vocentity.FIDUnit = EntityList[j].FIDUnit;
                            vocentity.FIDUnitC = EntityList[j].FidUnitC;
                            break;
                        }
                    }
                    vocentity.AdjustPoint.Add(point);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                MessageBox.Show("添加异常");
            }
        }

        /// <summary>
        /// For each compound, adds the file's data to every level whose LevelName equals Layer. Two
        /// levels with that name each get a copy, and a compound with none is left as is. The
        /// level's own Value is not changed.
        /// </summary>
        private void AddFile()
        {
            try
            {
                for (int i = 0; i < GlobalJALVEDOR.vocparamlist.Count; i++)
                {
                    VOCEntity vocentity = GlobalJALVEDOR.vocparamlist[i];
                    for (int j = 0; j < vocentity.AdjustPoint.Count; j++)
                    {
                        AdjustPoint point = vocentity.AdjustPoint[j];
                        if (string.Compare(point.LevelName, Layer) == 0)
                        {
                            for (int n = 0; n < EntityList.Count; n++)
                            {
                                if (string.Compare(vocentity.Name, EntityList[n].Name) == 0)
                                {
                                    point.OrigData.Add(ExToP(EntityList[n]));
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                MessageBox.Show("添加异常");
            }
        }
        #endregion

        #region 帮助函数
        /// <summary>
        /// Copies the grid back into EntityList by compound name. Concentration, units and factor
        /// are read only when a new level is being created, while Checked, FilePath and FileName
        /// are set on every entry. Any failure, such as a null cell or unparsable text, shows one
        /// message and returns false. Entries handled before the failure keep their changes.
        /// </summary>
        private bool GetListData()
        {
            try
            {
                for (int j = 0; j < EntityList.Count; j++)
                {
                    // n stays 0 when no row carries the name, so such an entry reads the first
                    // row's values.
                    int n = 0;
                    AdjustPointEx point = EntityList[j];
                    for (int i = 0; i < dataGridView1.RowCount; i++)
                    {
                        if (dataGridView1.Rows[i].Cells[dataGridView1.Columns["Column1"].Index].Value.ToString() == EntityList[j].Name)
                        {
                            n = i;
                            break;
                        }
                    }
                    if (string.IsNullOrEmpty(Layer))
                    {
                        point.Value = float.Parse(dataGridView1.Rows[n].Cells["Column2"].Value.ToString());
                        point.ValueUnit = "ppm";
                        point.FIDUnit = dataGridView1.Rows[n].Cells["Column6"].Value.ToString();
                        // short.Parse accepts only whole numbers from -32768 to 32767. A factor
                        // such as 1000.5 or 40000 fails and stops the whole copy.
                        point.FidUnitC = short.Parse(dataGridView1.Rows[n].Cells["Column7"].Value.ToString());
                        point.FIDPeakUnit = dataGridView1.Rows[n].Cells["Column8"].Value.ToString();
                        // Derived from the peak unit, so uV becomes uV*sec.
                        point.MeasuredUnit = string.Format("{0}*sec", point.FIDPeakUnit);
                    }
                    point.Checked = true;
                    point.FilePath = FilePath;
                    point.FileName = FileName;
                }
                return true;
            }
            catch
            {
                MessageBox.Show("浓度输入错误");
                return false;
            }
        }

        /// <summary>
        /// Lets through digits, backspace (code 8) and the decimal point, and swallows everything
        /// else, including a minus sign. Pasted text and repeated points still reach button3_Click,
        /// which checks the text with float.Parse.
        /// </summary>
        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsNumber(e.KeyChar) || e.KeyChar == 8 || e.KeyChar == '.')
            {
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Applies one concentration to every entry, THC included, then rebuilds the grid from
        /// EntityList. The rebuild also resets the unit and factor cells to the values in
        /// vocparamlist. Empty text means 0, and a negative or unparsable number shows a message
        /// and changes nothing.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            float value = 0;
            try
            {
                string str = textBox1.Text;
                if (string.IsNullOrEmpty(str))
                {
                    value = 0;
                }
                else
                {
                    value = float.Parse(str);
                    if (value < 0)
                    {
                        value = 0;
                        MessageBox.Show("请输入正确的浓度值");
                        return;
                    }
                }
            }
            catch
            {
                MessageBox.Show("请输入正确的浓度值");
                return;
            }
            for (int i = 0; i < EntityList.Count; i++)
            {
                EntityList[i].Value = value;
            }

            RefreshGridView();
        }
        /// <summary>
        /// Makes a new AdjustPoint from an entry, copying Measured as stored. PeakArea, peakHeight
        /// and Rtiem are not carried over.
        /// </summary>
        private AdjustPoint ExToP(AdjustPointEx pointE)
        {
            AdjustPoint point = new AdjustPoint();
            point.LevelName = pointE.LevelName;
            point.Name = pointE.Name;
            point.Checked = pointE.Checked;
            point.Value = pointE.Value;
            point.ValueUnit = pointE.ValueUnit;
           
                point.Measured = pointE.Measured;
           
            point.MeasuredUnit = pointE.MeasuredUnit;
            point.FileName = pointE.FileName;
            point.FilePath = pointE.FilePath;

            return point;
        }

        /// <summary>
        /// Same copy, but Measured comes from PeakArea for type 0 or from peakHeight for type 1.
        /// Any other type leaves Measured at the new AdjustPoint's default.
        /// </summary>
        private AdjustPoint ExToP(AdjustPointEx pointE,int type)
        {
            AdjustPoint point = new AdjustPoint();
            point.LevelName = pointE.LevelName;
            point.Name = pointE.Name;
            point.Checked = pointE.Checked;
            point.Value = pointE.Value;
            point.ValueUnit = pointE.ValueUnit;
            if (type == 0)
            {
                point.Measured = pointE.PeakArea;
            }
            else if (type == 1)
            {
                point.Measured = pointE.peakHeight;
            }

            point.MeasuredUnit = pointE.MeasuredUnit;
            point.FileName = pointE.FileName;
            point.FilePath = pointE.FilePath;

            return point;
        }
        #endregion

        /// <summary>
        /// Checks edits to concentration cells and keeps the THC row equal to the sum of all the
        /// others. Setting a cell's Value from code raises this event too, including the writes
        /// below, which then pass the same checks with the corrected text.
        /// </summary>
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                int row = e.RowIndex;
                int column = e.ColumnIndex;
                // Only concentrations are checked here; the unit and factor columns keep what is
                // typed. THC rows are skipped, so its computed sum is never clamped or truncated.
                if (dataGridView1.Rows[row].Cells[column].Value != null
                    && column == dataGridView1.Columns["Column2"].Index
                    && dataGridView1.Rows[row].Cells[dataGridView1.Columns["Column1"].Index].Value.ToString() != "THC")
                {
                    double value;
                    // Parsing uses the current culture's number format.
                    if (double.TryParse(dataGridView1.Rows[row].Cells[column].Value.ToString(), out value))
                    {
                        string strValue = dataGridView1.Rows[row].Cells[column].Value.ToString();
                        // Text is cut, not rounded, to two decimals: 12.3456 becomes 12.34, while
                        // 12.3 is kept.
                        if (strValue.IndexOf(".") > -1)
                        {
                            if ((strValue.Length - strValue.IndexOf(".")) > 3)
                            {
                                dataGridView1.Rows[row].Cells[column].Value = strValue.Substring(0, strValue.IndexOf(".") + 3);
                            }
                        }
                        // The range check uses the value parsed before the cut. 12000 becomes
                        // 10000.00 and -5 becomes 0.00, each with a message.
                        if (value > 10000 || value < 0)
                        {
                            value = value < 0 ? 0 : 10000;
                            dataGridView1.Rows[row].Cells[column].Value = value.ToString("0.00");
                            MessageBox.Show("输入值不在0-10000的区间内");
                        }
                    }
                    else if (dataGridView1.Rows[row].Cells[column].Value.ToString() != "")
                    {
                        // Non-numeric text is replaced by 0.00; an empty string is left as it is.
                        value = 0;
                        dataGridView1.Rows[row].Cells[column].Value = value.ToString("0.00");
                        MessageBox.Show("输入值不在0-10000的区间内");
                    }
                }
                // Index 4 is Column2's position from RefreshGridView. An edit there in any row,
                // the THC row included, recomputes the total.
                if (e.ColumnIndex == 4)
                {
                  
                    double sum = 0;
                    for (int i = 0; i < dataGridView1.RowCount; i++)
                    {
                        if (dataGridView1.Rows[i].Cells[dataGridView1.Columns["Column1"].Index].Value.ToString() != "THC")
                        {
                            // Empty concentration cells are set to 0 before summing.
                            if(string.IsNullOrEmpty(dataGridView1.Rows[i].Cells[e.ColumnIndex].Value.ToString()))
                            {
                                dataGridView1.Rows[i].Cells[e.ColumnIndex].Value = 0;
                            }
                            sum = sum + Convert.ToDouble(dataGridView1.Rows[i].Cells[dataGridView1.Columns["Column2"].Index].Value);
                        }
 
                    }

                    for (int i = 0; i < dataGridView1.RowCount; i++)
                    {
                        // Every row named THC receives the total, formatted with two decimals.
                        if (dataGridView1.Rows[i].Cells[dataGridView1.Columns["Column1"].Index].Value.ToString() == "THC")
                        {
               
                                dataGridView1.Rows[i].Cells[dataGridView1.Columns["Column2"].Index].Value = sum.ToString("0.00");
                        }
                    }
                }
            
              
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }


    }
}
