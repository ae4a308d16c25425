using System;
using System.IO;

namespace GARSATEC
{
    /// <summary>
    /// 工程目录：从工作目录向上找到放 .csproj 的目录。
    /// </summary>
    public class FILE
    {
        /// <summary>
        /// Captured once when the type is initialised, so later changes to the current directory
        /// are not seen.
        /// </summary>
        public static String WORKDIR = Environment.CurrentDirectory;

        public String GETRELEASEDIR()
        {
            try
            {
                // Walks up to the root, and the first directory holding any .csproj wins.
                for (DirectoryInfo dir = new DirectoryInfo(WORKDIR); dir != null; dir = dir.Parent)
                {
                    if (GetCsproj(dir.FullName).Length > 0) return dir.FullName;
                }
            }
            catch (Exception) { }
            // Also returned when a directory cannot be read, because the exception ends the
            // search.
            return "";
        }

        public String GetCsproj(String dir)
        {
            if (Directory.Exists(dir))
            {
                String[] fs = Directory.GetFiles(dir, "*.csproj");
                if (fs.Length > 0) return fs[0];
            }
            return "";
        }
    }
}
