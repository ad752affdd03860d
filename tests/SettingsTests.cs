/*
 * Round-trips settings through JALVEDORIni and VOCEntityConfig. Each test points the configuration
 * folders at a fresh temporary directory through Folders, writes values with one method and clears
 * or resets the static lists. It then reads the values back with the matching reader and checks
 * GlobalJALVEDOR. Other tests cover case-insensitive INI keys, the fallback ingredient list for a
 * broken file and the compound expression file.
 */
using System.IO;
using TelveZa;
using Xunit;

namespace GCAnalyzer.Tests
{
    /// <summary>
    /// Settings written and read back through JALVEDORIni and the kernel32 stand-in.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// The backup subfolder is created up front, beside the fresh configuration folder; a new
        /// GUID-named directory per call keeps the tests from seeing each other's files.
        /// </summary>
        static string Folders()
        {
            string dir = TestData.TempDir();
            GlobalJALVEDOR.FolderConfHist = dir;
            GlobalJALVEDOR.SysConfPath = Path.Combine(dir, "bak");
            Directory.CreateDirectory(GlobalJALVEDOR.SysConfPath);
            return dir;
        }

        [Fact]
        public void JALVEDORIni_sets_reads_and_deletes_without_regard_to_case()
        {
            string file = Path.Combine(Folders(), "a.ini");
            var ini = new JALVEDORIni();
            // "none" is the default that ReadValue returns for any missing key.
            ini.Init(file, "none");
            ini.SetValue("SYSINFO", "ECOUNT", 2);
            ini.SetValue("组分", "名称", "甲烷");
            // Same section and key in lower case, so this overwrites the 2 written above instead
            // of adding a second section.
            ini.SetValue("sysinfo", "ecount", 3);
            ini.SetValue("SYSINFO", "COEF", 1);

            Assert.Equal("3", ini.ReadValue("SysInfo", "ECount"));
            Assert.Equal("甲烷", ini.ReadValue("组分", "名称"));
            Assert.Equal("none", ini.ReadValue("SYSINFO", "missing"));
            // Lines starting with "[" minus one equals one, so the file holds exactly two
            // sections.
            Assert.Equal(1, System.Array.FindAll(File.ReadAllLines(file), l => l.StartsWith("[")).Length - 1);

            // Deleting one key leaves the other keys of its section in place.
            ini.DelKey("SYSINFO", "ECOUNT");
            Assert.Equal("none", ini.ReadValue("SYSINFO", "ECOUNT"));
            Assert.Equal("1", ini.ReadValue("SYSINFO", "COEF"));
            // Deleting a section must leave the other section untouched.
            ini.DelSection("SYSINFO");
            Assert.Equal("none", ini.ReadValue("SYSINFO", "COEF"));
            Assert.Equal("甲烷", ini.ReadValue("组分", "名称"));
        }

        [Fact]
        public void Compounds_written_by_sysWrite_are_read_back_by_SetVocEntiy()
        {
            string dir = Folders();
            File.WriteAllText(Path.Combine(dir, "SpectralDefault.comp"), "");
            TestData.Compounds();
            // A field that Compounds does not set, so reading it back proves it went through the
            // file.
            GlobalJALVEDOR.vocparamlist[0].WaringValue = 12.5;
            VOCEntityConfig.Instance.sysWrite();
            // Cleared so that SetVocEntiy must rebuild the list from the file alone.
            GlobalJALVEDOR.vocparamlist.Clear();

            VOCEntityConfig.Instance.SetVocEntiy("");

            Assert.Equal(2, GlobalJALVEDOR.vocparamlist.Count);
            VOCEntity ch4 = GlobalJALVEDOR.vocparamlist[0];
            Assert.Equal("CH4", ch4.Name);
            Assert.Equal(0.6f, ch4.StartTime);
            Assert.Equal(1.1f, ch4.EndTime);
            Assert.Equal(255, ch4.ColorR);
            Assert.Equal(12.5, ch4.WaringValue);
            Assert.True(ch4.Visible);
            Assert.Equal("NMHC", GlobalJALVEDOR.vocparamlist[1].Name);
        }

        [Fact]
        public void Calibration_written_by_ECCWrite_is_read_back_by_SetECCVocEntiy()
        {
            string dir = Folders();
            string file = Path.Combine(dir, "other.std");
            File.WriteAllText(file, "");
            TestData.Compounds();
            VOCEntity ch4 = GlobalJALVEDOR.vocparamlist[0];
            ch4.CountType = 1;
            ch4.BValue = 0.25f;
            ch4.CValue = -1.5f;
            ch4.ZeroCross = true;
            ch4.StdGUnti = 7;
            var level = new AdjustPoint { Checked = true, LevelName = "浓度1", Value = 10, ValueUnit = "ppm", Measured = 4000, MeasuredUnit = "uV*sec" };
            level.OrigData.Add(new AdjustPoint { Measured = 3990, MeasuredUnit = "uV*sec", FileName = "run1", FilePath = "/data/run1.txt" });
            ch4.AdjustPoint.Add(level);
            // Cleared first so the file gets exactly one correction entry.
            GlobalJALVEDOR.adjustasEx.Clear();
            GlobalJALVEDOR.adjustasEx.Add(new AdjustASEx { name = "CH4", Iszero = true, zero = 1.5, IsFull = false, Full = 2.5, IsMinArea = true, MinArea = 3.5, IsMinPeakH = true, MinPeakH = 4.5 });
            VOCEntityConfig.Instance.ECCWrite(file);

            // Compounds rebuilds the list, dropping CountType, C, ZeroCross, StdGUnti and the
            // level, so these must come back from the file; AdjustType 2 and B 0.001 are set again
            // by Compounds itself.
            TestData.Compounds();
            GlobalJALVEDOR.adjustasEx.Clear();
            VOCEntityConfig.Instance.SetECCVocEntiy(file);

            ch4 = GlobalJALVEDOR.vocparamlist[0];
            Assert.Equal(1, ch4.CountType);
            Assert.Equal(2, ch4.AdjustType);
            Assert.Equal(0.25f, ch4.BValue);
            Assert.Equal(-1.5f, ch4.CValue);
            Assert.True(ch4.ZeroCross);
            Assert.Equal(7, ch4.StdGUnti);
            AdjustASEx ex = Assert.Single(GlobalJALVEDOR.adjustasEx, a => a.name == "CH4");
            Assert.True(ex.Iszero && !ex.IsFull && ex.IsMinArea && ex.IsMinPeakH);
            Assert.Equal(new[] { 1.5, 2.5, 3.5, 4.5 }, new[] { ex.zero, ex.Full, ex.MinArea, ex.MinPeakH });
            AdjustPoint p = Assert.Single(ch4.AdjustPoint);
            Assert.Equal("浓度1", p.LevelName);
            // The level's own 4000 is expected, not the 3990 of its source run.
            Assert.Equal(4000f, p.Measured);
            Assert.Equal("/data/run1.txt", Assert.Single(p.OrigData).FilePath);
        }

        [Fact]
        public void SetIngredient_reads_the_file_and_falls_back_on_a_broken_one()
        {
            string file = Path.Combine(Folders(), "Ingredient.ini");
            // The entries are written with IDs 2 then 1; the expected list puts the ID 1 name
            // first.
            File.WriteAllText(file, "[SYSINFO]\nECOUNT=2\n[ENTITY0]\nID=2\nNAME=THC\n[ENTITY1]\nID=1\nNAME=甲烷\n");
            GlobalJALVEDOR.PcVersion = (int)GlobalJALVEDOR.Version.WindowsCE;
            VOCEntityConfig.Instance.SetIngredient(file);
            Assert.Equal(new[] { "甲烷", "THC" }, GlobalJALVEDOR.IngredientList.ConvertAll(i => i.name));

            // A non-numeric ID with a count of three is expected to replace the list with the
            // fallback NMHC, THC, CH4.
            File.WriteAllText(file, "[SYSINFO]\nECOUNT=3\n[ENTITY0]\nID=x\n");
            VOCEntityConfig.Instance.SetIngredient(file);
            Assert.Equal(new[] { "NMHC", "THC", "CH4" }, GlobalJALVEDOR.IngredientList.ConvertAll(i => i.name));
        }

        [Fact]
        public void Secondary_correction_written_by_WriteAutoAdjust_is_read_back()
        {
            string file = Path.Combine(Folders(), "AutoAdjust.ini");
            GlobalJALVEDOR.adjustTwo.Clear();
            GlobalJALVEDOR.adjustTwo.Add(new AutoAdjustTwo { name = "CH4", BValue = 1.1, CValue = -0.2, RsdV = 3 });
            VOCEntityConfig.Instance.WriteAutoAdjust(file);
            GlobalJALVEDOR.adjustTwo.Clear();

            // No path is passed, so the reader must find AutoAdjust.ini in the folder set by
            // Folders.
            VOCEntityConfig.Instance.SetAutoAdjust();

            AutoAdjustTwo two = Assert.Single(GlobalJALVEDOR.adjustTwo);
            Assert.Equal("CH4", two.name);
            Assert.Equal(1.1, two.BValue);
            Assert.Equal(-0.2, two.CValue);
            // Index is expected to take the RsdV of 3.
            Assert.Equal(3, GlobalJALVEDOR.Index);
            // Reading must also publish exactly one B/C coefficient pair to SharedSpace.
            SharedSpace.AdjustCoef coef = Assert.Single(SharedSpace.Data.listCoef);
            Assert.Equal(new[] { 1.1, -0.2 }, new[] { coef.Bvale, coef.Cvale });
        }

        [Fact]
        public void readcpdexp_reads_the_compound_expressions()
        {
            string file = Path.Combine(Folders(), "cpd.ini");
            File.WriteAllText(file, "[CpdCount]\nCount=1\n[Compound0]\nName=CH4\nIUnit=ppm\nOUnit=mg/m3\nIExpression=x*2\nOExpression=x/1.4\n");
            VOCEntityConfig.Instance.readcpdexp(file);
            CompoundExpression e = Assert.Single(GlobalJALVEDOR.cpdExpressions);
            Assert.Equal("CH4", e.Name);
            Assert.Equal("mg/m3", e.OUnit);
            Assert.Equal("x*2", e.IExpression);
        }
    }
}
