/*
 * Watches a root folder in the background and deletes its oldest third-level folders, either when
 * they pass a retention age in months or when free space on the root's drive drops below a
 * megabyte threshold. SpaceThread stores the root, threshold and retention in the static Space
 * settings. SpaceStart launches a background thread that wakes about once a minute and, on set
 * minutes, starts one of two BackgroundWorkers. The age job deletes folders created before the
 * cutoff. The space job deletes the oldest folders until the shortfall is covered. process
 * supplies the listings, free space and deletion, tracing and swallowing its own errors, so
 * failures show up as empty lists or zero; SpaceStop sets the event the thread waits on.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;

namespace SpaceM
{
    /// <summary>
    /// Drive and folder helpers; each public method traces its exceptions and returns what it had
    /// so far instead of throwing.
    /// </summary>
    public class process
    {
        /// <summary>
        /// 获取文件目录剩余容量
        /// <param name="driveName">字符：c/d/e/f</param>
        /// </summary>
        /// <returns>c盘剩余大小（M）</returns>
        public Int64 GetFreeSpacesize(string driveName)
        {
            Int64 num = 0;
            try
            {
                // Only the first character is used, so a full root path works: "D:\data" becomes
                // "D". The double is already whole megabytes; an empty string makes Substring
                // throw, giving 0.
                num = Convert.ToInt64(GetFreeSpaceSize(driveName.Substring(0, 1)));
                return num;
            }
            catch (Exception e)
            {
                Trace.Write(e);
                return num;
            }
        }


        /// <summary>    
        /// 获取文件目录剩余容量
        /// </summary>    
        /// <param name="driveName">字符：c/d/e/f</param>    
        /// <returns>c盘剩余大小（M）</returns>    
        public double GetFreeSpaceSize(string driveName)
        {
            Int64 num = 0;
            try
            {
                // Builds the root form DriveInfo names use, e.g. "d" becomes "d:\" on Windows; the
                // lower-case compare below lets it match "D:\".
                driveName = driveName + ":" + Path.DirectorySeparatorChar;
                DriveInfo[] drives = DriveInfo.GetDrives();
                foreach (DriveInfo info in drives)
                {
                    if (info.Name.ToLower() == driveName.ToLower())
                    {
                        // If no drive matches, num stays 0 and 0 is returned.
                        num = info.TotalFreeSpace;
                    }
                }
                // Integer division by 1048576 (1024*1024) floors bytes to whole megabytes before
                // conversion to double, e.g. 1,572,864,000 bytes gives 1500.
                return num/1048576;
            }
            catch (Exception e)
            {
                Trace.Write(e);
                return num;
            }
        }


        /// <summary>
        /// 删除指定的文件
        /// </summary>
        public void DelFile(string path)
        {
            try
            {
                // The attributes tell a folder from a file; a missing path throws here and is only
                // traced, so deleting an item already gone is silent.
                FileAttributes files = File.GetAttributes(path);

                if ((files & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    // Recursive delete removes the folder with everything in it; an error partway
                    // is traced and the delete stops there.
                    Directory.Delete(path, true);
                }
                else
                {
                    File.Delete(path);
                }
            }
            catch (Exception e)
            {
                Trace.Write(e);
            }
        }


        /// <summary>
        /// 返回当前目录里的文件夹
        /// </summary>
        private List<string> GetDirectory(string path)
        {
            // Lists only the immediate subfolders as full paths; a missing or unreadable path
            // yields an empty list.
            List<string> folders = new List<string>();
            try
            {
                DirectoryInfo direction = new DirectoryInfo(path);

                if (direction.GetDirectories() != null)
                {
                    DirectoryInfo[] directory = direction.GetDirectories();

                    if (directory != null && directory.Length > 0)
                        for (int i = 0; i < directory.Length; i++)
                        {
                            folders.Add(directory[i].FullName);
                        }
                }
                return folders;
            }
            catch (Exception e)
            {
                Trace.Write(e);
                return folders;
            }

        }


        /// <summary>
        /// 返回当前目录里的文件夹
        /// </summary>
        private List<SpaceInfo> GetDirectorytime(string path)
        {
            // Same listing as GetDirectory, but each subfolder is paired with its creation time,
            // the value both delete jobs sort and filter by.
            List<SpaceInfo> folders = new List<SpaceInfo>();
            try
            {
                DirectoryInfo direction = new DirectoryInfo(path);

                if (direction.GetDirectories() != null)
                {
                    DirectoryInfo[] directory = direction.GetDirectories();

                    if (directory != null && directory.Length > 0)
                        for (int i = 0; i < directory.Length; i++)
                        {
                            folders.Add(new SpaceInfo(directory[i].FullName, directory[i].CreationTime));
                        }
                }
                return folders;
            }
            catch (Exception e)
            {
                Trace.Write(e);
                return folders;
            }

        }
        /// <summary>
        /// 返回当前目录及子目录里的文件夹
        /// </summary>
        public List<string> GetDirectoryTwo(string path)
        {
            // Returns folders exactly two levels below path, not the first level: root\A\B is
            // listed, root\A is not.
            List<string> result = new List<string>();
            try
            {
                List<string> folders = GetDirectory(path);

                if (folders.Count > 0)
                {
                    foreach (var v in folders)
                    {
                        result.AddRange(GetDirectory(v));
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                Trace.Write(e);
                return result;
            }

        }
        /// <summary>
        /// 返回当前目录及子目录里的文件夹-时间分类
        /// </summary>
        public List<SpaceInfo> GetDirectoryTwoTime(string path)
        {
            List<SpaceInfo> result = new List<SpaceInfo>();
            try
            {
                // ret is level one, folders level two, and GetDirectorytime adds level three with
                // creation times, so root\A\B\C comes back with C's creation time.
                List<string> ret = GetDirectory(path);
                List<string> folders = new List<string>();
                foreach (var v in ret)
                {
                    folders.AddRange(GetDirectory(v));
                }
                if (folders.Count > 0)
                {
                    foreach (var v in folders)
                    {
                        result.AddRange(GetDirectorytime(v));
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                Trace.Write(e);
                return result;
            }

        }

        /// <summary>
        /// 返回当前目录及子目录里的文件夹-时间分类
        /// </summary>
        public List<SpaceInfo> GetDirectoryTwoTime(string path, int month)
        {
            List<SpaceInfo> result = new List<SpaceInfo>();
            try
            {
                // Year folders ("yyyy年") earlier than the cutoff year hold only expired
                // recordings, so their day folders are all listed.
                string cutoffyear = string.Format("{0:yyyy}", DateTime.Now.AddMonths(-month)) + "年";
                // Ordinal comparison works because year names share a four-digit prefix, so an
                // earlier year's name sorts first.
                foreach (var y in GetDirectory(path))
                {
                    if (string.CompareOrdinal(Path.GetFileName(y), cutoffyear) < 0)
                        foreach (var v in GetDirectory(y))
                            result.AddRange(GetDirectorytime(v));
                }
                // Then the cutoff year's folder is read, and the current year's too when the
                // cutoff falls in an earlier year.
                if (DateTime.Now.AddMonths(-month).ToString("yyyy") == DateTime.Now.ToString("yyyy"))
                {
                    // The year name is appended with no separator, so the root must end with one;
                    // this year folder's second-level folders are expanded to third-level entries.
                    path = path + string.Format("{0:yyyy}", DateTime.Now.AddMonths(-month)) + "年";
                    List<string> folders = GetDirectory(path);
                    if (folders.Count > 0)
                    {
                        foreach (var v in folders)
                        {
                            result.AddRange(GetDirectorytime(v));
                        }
                    }
                }
                else
                {
                    string filestr = path + string.Format("{0:yyyy}", DateTime.Now.AddMonths(-month)) + "年";
                    List<string> folders = GetDirectory(filestr);
                    // When the retention window crosses a year change, e.g. three months back from
                    // February, both the cutoff year's and the current year's folders are scanned;
                    // DelTime keeps those created after the cutoff.
                    folders.AddRange(GetDirectory(path + string.Format("{0:yyyy}", DateTime.Now) + "年"));
                    if (folders.Count > 0)
                    {
                        foreach (var v in folders)
                        {
                            result.AddRange(GetDirectorytime(v));
                        }
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                Trace.Write(e);
                return result;
            }
        }

        /// <summary>
        /// 返回没有文件的文件夹
        /// </summary>
        public List<string> DelFileNull(string path)
        {
            List<string> result = new List<string>();
            try
            {
                // Deletes nothing itself; it returns immediate subfolders holding no files or
                // folders. An error reading one subfolder ends the scan with those found so far.
                List<string> folders = GetDirectory(path);

                if (folders.Count > 0)
                {
                    foreach (var v in folders)
                    {
                        string[] filesystem = Directory.GetFileSystemEntries(v);
                        if (filesystem.Length == 0)
                        {
                            result.Add(v);
                        }
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                Trace.Write(e);
                return result;
            }

        }


    }


    /// <summary>
    /// Process-wide settings shared by every SpaceThread; each constructor overwrites them, and
    /// Monitor and both workers read them on every run.
    /// </summary>
    public static class Space
    {

        /// <summary>
        /// Root folder being cleaned; its first character also picks the drive whose free space is
        /// checked.
        /// </summary>
        public static string stringfile { get; set; }

        /// <summary>
        /// 剩余空间大小—M
        /// </summary>
        public static int spaceSize { get; set; }

        /// <summary>
        /// 保留时间
        /// </summary>
        public static int Month { get; set; }

    }

    /// <summary>
    /// A folder's full path with its creation time, the unit both delete jobs sort and compare.
    /// </summary>
    public class SpaceInfo
    {
        /// <summary>
        /// 文件
        /// </summary>
        public string filestr { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime datetime { get; set; }
        public SpaceInfo(string str, DateTime dt)
        {
            this.filestr = str;
            this.datetime = dt;
        }
    }


    public class SpaceThread
    {
        /// <summary>
        /// Runs Monitor; marked background so it does not keep the process alive.
        /// </summary>
        private Thread SThread;
        /// <summary>
        /// Stop signal: clear while running, set by SpaceStop so Monitor's timed wait returns true.
        /// </summary>
        ManualResetEvent datamre = new ManualResetEvent(false);
        /// <summary>
        /// Age-based deletion job.
        /// </summary>
        BackgroundWorker TimerDel;
        /// <summary>
        /// Free-space deletion job.
        /// </summary>
        BackgroundWorker Space_Del;
        process pr = new process();

        /// <summary>
        /// Only stores the settings; nothing runs until SpaceStart.
        /// </summary>
        public SpaceThread(string filestr, int size, int monthsize)
        {
            Space.spaceSize = size;
            Space.stringfile = filestr;
            Space.Month = monthsize;
        }


        public void SpaceStart()
        {
            try
            {
                if (datamre != null)
                {
                    // Clearing the event lets a stopped instance start again; left set, Monitor
                    // would return after its first pass.
                    datamre.Reset();
                }
                // The workers exist before the thread starts because Monitor reads their IsBusy.
                TimerDel = new BackgroundWorker();
                TimerDel.DoWork += new DoWorkEventHandler(BgWorkerTimer_DoWork);
                TimerDel.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BgWorkerTimer_RunworkerCompleted);
                TimerDel.WorkerSupportsCancellation = true;
                Space_Del = new BackgroundWorker();
                Space_Del.DoWork += new DoWorkEventHandler(BgWorkerSpace_DoWork);
                Space_Del.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BgWorkerSpace_RunworkerCompleted);
                Space_Del.WorkerSupportsCancellation = true;
                SThread = new Thread(Monitor);
                SThread.IsBackground = true;
                SThread.Start();
            }
            catch (Exception e)
            {
                Trace.Write(e);
            }
        }

        public void SpaceStop()
        {
            try
            {
                // Monitor waits on this event between passes, so setting it ends the loop.
                datamre.Set();
            }
            catch (Exception e)
            {
                Trace.Write(e);
            }
        }

        private void Monitor()
        {

            while (true)
            {
                try
                {
                    // Minutes 0 and 30 satisfy % 30, minutes 0 and 59 satisfy % 59: at minute 0
                    // both jobs start, at 30 only the space job, at 59 only the age job.
                    if (DateTime.Now.Minute % 30 == 0 || DateTime.Now.Minute % 59 == 0)
                    {
                        // A non-positive threshold or retention ends the thread at the first
                        // trigger minute; SpaceStart must be called again to resume.
                        if (Space.spaceSize <= 0)
                        {
                            return;
                        }

                        if (Space.Month <= 0)
                        {
                            return;
                        }

                        // A job still running from the minute before is left to finish.
                        if (DateTime.Now.Minute % 59 == 0 && !TimerDel.IsBusy)
                        {
                            //删除时间超过月份
                            TimerDel.RunWorkerAsync();
                        }
                        if (DateTime.Now.Minute % 30 == 0 && !Space_Del.IsBusy)
                        {
                            //大小不足修改----------
                            Space_Del.RunWorkerAsync();
                        }

                    }

                    // Waiting a full minute makes each trigger minute match about once. Drift can
                    // occasionally skip a minute or hit the same one twice. SpaceStop ends the wait
                    // and the loop.
                    if (datamre.WaitOne(60000))
                    {
                        return;
                    }

                }
                catch (Exception e)
                {
                    // Errors are traced and the loop keeps going.
                    Trace.Write(e);
                }
            }



        }



        /// <summary>
        /// 删除指定的文件
        /// </summary>
        private void DelTime(List<SpaceInfo> filestr, TimeSpan ts)
        {
            try
            {
                if (filestr.Count <= 0)
                    return;
                foreach (var v in filestr)
                {
                    // Both sides subtract the same reference time, so this is just creation before
                    // the cutoff: with 6 months' retention, a folder made 7 months ago is deleted,
                    // one made 5 months ago kept.
                    if (ts > v.datetime.Subtract(Convert.ToDateTime("2018-1-1 00:00:00")))
                    {
                        pr.DelFile(v.filestr);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.Write(e);
            }
        }



        /// <summary>
        /// 删除指定的文件
        /// </summary>
        private void SpaceDel(List<SpaceInfo> filestr, Int64 spacesize)
        {
            try
            {
                double size = 0;

                // Oldest first by creation time, so the earliest folders go first.
                filestr.Sort(delegate(SpaceInfo x, SpaceInfo y) { return x.datetime.CompareTo(y.datetime); });

                //获取文件大小
                foreach (var v in filestr)
                {
                    // The check runs before each size is added, so deletion goes on until the
                    // freed total exceeds spacesize: with a 500 MB shortfall and 300 MB folders,
                    // two are deleted (600 MB) and the loop stops at the third.
                    if (size <= spacesize)
                    {
                        // Size is measured in bytes before the delete, then converted to MB to
                        // match spacesize.
                        double filesize = filesSize(v.filestr);

                        size += filesize / 1048576;
                        pr.DelFile(v.filestr);

                    }
                    else
                    {
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                Trace.Write(e);
            }

        }

        /// <summary>
        /// 获取文件大小-文件夹
        /// </summary>
        public double filesSize(string path) //递归
        {
            // Recursive total in bytes of every file under path; a folder with a 10 MB file and a
            // subfolder holding 5 MB returns 15 MB worth of bytes.
            double size = 0;
            try
            {
                DirectoryInfo di = new DirectoryInfo(path);
                FileInfo[] fileInfo = di.GetFiles();
                foreach (FileInfo fi in fileInfo)
                {
                    // Sizes are summed in bytes. An error inside the tree returns what was summed
                    // before it.
                    size += fi.Length;
                }
                DirectoryInfo[] dirInfo = di.GetDirectories();
                foreach (DirectoryInfo dis in dirInfo)
                {
                    size += filesSize(dis.FullName);
                }
                return size;
            }
            catch (Exception e)
            {
                Trace.Write(e);
                return size;
            }
        }


        /// <summary>
        /// 后台返回结果
        /// </summary>
        private void BgWorkerTimer_RunworkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // DoWork catches its own exceptions, so Error stays null unless something escapes that
            // catch.
            if (e.Cancelled)
            {
                // 如果操作被取消
                return;
            }
            if (e.Error != null)
            {
                // 如果有错误
                Trace.Write(e.Error);
            }
        }

        private void BgWorkerTimer_DoWork(object sender, DoWorkEventArgs e)
        {
            // The listing covers year folders before the cutoff year plus the cutoff and current
            // years; DelTime then removes those created before the cutoff.
            try
            {
                //删除超过一定的时间
                TimeSpan ts = DateTime.Now.AddMonths(-Space.Month).Subtract(Convert.ToDateTime("2018-1-1 00:00:00"));
                //获取文件夹目录
                List<SpaceInfo> filestr = pr.GetDirectoryTwoTime(Space.stringfile, Space.Month);
                //提出不符合条件文件
                DelTime(filestr, ts);
            }
            catch (Exception e1)
            {
                Trace.Write(e1);

            }

        }

        /// <summary>
        /// 后台返回结果
        /// </summary>
        private void BgWorkerSpace_RunworkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Same handling as the age job's completion handler.
            if (e.Cancelled)
            {
                // 如果操作被取消
                return;
            }
            if (e.Error != null)
            {
                // 如果有错误
                Trace.Write(e.Error);
            }
        }

        private void BgWorkerSpace_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {

                //磁盘剩余容量
                Int64 space = pr.GetFreeSpacesize(Space.stringfile);
                // A result of 0 means the drive was not found or not read, so it is skipped; a
                // 2000 MB threshold with 1500 MB free passes a 500 MB shortfall to SpaceDel.
                if (space < Space.spaceSize && space > 0)
                {
                    //获取文件夹目录及时间
                    List<SpaceInfo> filestr = pr.GetDirectoryTwoTime(Space.stringfile);
                    //提出不符合条件文件
                    SpaceDel(filestr, Space.spaceSize - space);
                }

            }
            catch (Exception e1)
            {
                Trace.Write(e1);

            }

        }
    }

}
