/*
 * Wraps the Win32 private-profile functions to read and write an INI file. Init must be called
 * first: it sets the file path, creates an empty file if none exists, and sets the default
 * returned for missing keys. After that, each read or write goes straight to the file, with
 * nothing cached.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
namespace TelveZa
{
    public class JALVEDORIni
    {
        /// <summary>
        /// 声明INI文件的写操作函数 WritePrivateProfileString()
        /// </summary> 
        [DllImport("kernel32")]
        private static extern int WritePrivateProfileString(string section, string key, string value, string filePath);
        /// <summary>
        /// 声明INI文件的读操作函数 GetPrivateProfileString()
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder returnval, int size, string iniPath);
        private string filePath=null;
        private string defvalue;
        /// <summary>
        /// The path is used as given. The Win32 profile functions look for a name with no directory
        /// in the Windows directory, not in the working directory.
        /// </summary>
        public void Init(string path, string def="")
        {
            //要读取或者写入的ini文件名(INI文件路径)
            if (!File.Exists(path))
            {
                FileStream fs = File.Create(path);
                fs.Close();
            }
            filePath = path;
            defvalue = def;
        }


        /// <summary>
        /// Reads into a 255-character buffer, so longer values come back cut short. A missing
        /// section or key yields the default given to Init, and the catch returns a single space.
        /// </summary>
        public string ReadValue(string section, string key)
        {
            try
            {
          
                StringBuilder returnval = new StringBuilder(255);
                GetPrivateProfileString(section, key, defvalue, returnval, 255, filePath);
                return returnval.ToString();
            }
            catch(Exception ex)
            {
                Trace.Write(ex);
                return " ";
            }
        }

        public void SetValue(string section, string key, object value)
        {
            // The value is written as its ToString() text.
            WritePrivateProfileString(section, key, value.ToString(), filePath);
        }

        /// <summary>
        /// 删除某段
        /// </summary> 
        public long DelSection(string section)
        {
           // A null key makes WritePrivateProfileString delete the whole section; the return value
           // is nonzero on success.
           return WritePrivateProfileString(section, null, null, filePath);
        }
        /// <summary>
        /// 删除某行
        /// </summary> 
        public long DelKey(string section, string key)
        {
            // A null value deletes just this key and leaves the rest of the section.
            return WritePrivateProfileString(section, key, null, filePath);
        }
    }
}
