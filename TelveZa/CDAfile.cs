/*
 * Loads a text file of tab-separated pairs into a list of two-element [first field, second field]
 * arrays. setFileName stores the path, openFile reads every line into readstr, and readData parses
 * those lines, so the calls must come in that order. Errors are shown in message boxes and never
 * thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
namespace TelveZa
{
    public class CDAfile
    {
        private String[] readstr = null;
        private String filename = null;

        public void setFileName(string name)
        {
            if (name != null)
            {
                this.filename = name;
            }
            else
            {
                // A null name leaves any earlier filename in place, so a later openFile reads that
                // file again.
                MessageBox.Show("文件名不能为空，请重新选择文件");
            }
        }

        public void openFile()
        {
          try
            {
                // On failure readstr is cleared, so readData never returns an earlier file's lines.
                readstr = File.ReadAllLines(this.filename);
            }
            catch (Exception ex)
            {
                readstr = null;
                MessageBox.Show(ex.Message);
            }
        }

       public void readData(ref List<double[]> data_value) 
        {
            try
            {
                 // After a failed openFile readstr is null, so this check throws and the catch
                 // shows the error instead of the empty-file message.
                 if (readstr.Length>0)
                 {
                     int index = 0;
                     double dTime;
                     double dPa;
                     while (index < readstr.Length)
                     {
                         dTime = Convert.ToDouble(readstr[index].Split('\t')[0]);
                         dPa = Convert.ToDouble(readstr[index].Split('\t')[1]);
                         // A pair where either field parses to NaN is skipped and not stored.
                         if (!Double.IsNaN(dTime) && !Double.IsNaN(dPa))
                         {
                             if (data_value == null)
                             {
                                 data_value = new List<double[]>();
                             }

                             double[] pointnow = { dTime, dPa };
                             data_value.Add(pointnow);
                         }
                         index++; 
                     }
                 }
                 else
                 {
                    MessageBox.Show("所加载文件为空，请重新选择文件"); 
                 }
               
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        
        }
    }
}
