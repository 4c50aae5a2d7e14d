/*
 * Recursively copies a directory tree into a destination, creating folders as needed and
 * overwriting files that already exist there.
 */
using System;
using System.IO;

namespace SysaLix.EVSLib
{
    public class IOUtility
    {
        public static void CopyDirectory(string srcDir, string dstDir)
        {
            var srcDi = new DirectoryInfo(srcDir);
            var dstDi = new DirectoryInfo(dstDir);
            // A single trailing separator is forced on both paths, so "C:\a" does not match
            // "C:\ab" as a prefix in the nesting check below.
            var srcPath = srcDi.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var dstPath = dstDi.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // This rejects a destination equal to or inside the source, which would otherwise copy
            // into itself. The comparison ignores case.
            if (dstPath.StartsWith(srcPath, StringComparison.CurrentCultureIgnoreCase))
            {
                throw new Exception("父目录不能拷贝到子目录");
            }
            // A missing source returns without creating the destination or throwing.
            if (!srcDi.Exists)
            {
                return;
            }
            if (!dstDi.Exists)
            {
                dstDi.Create();
            }
            var fileList = srcDi.GetFiles();
            foreach (var f in fileList)
            {
                var srcImgFile = $"{f.FullName}";
                var dstImgFile = $"{dstDi.FullName}{Path.DirectorySeparatorChar}{f.Name}";
                File.Copy(srcImgFile, dstImgFile, true);
            }

            var dirList = srcDi.GetDirectories();
            foreach (var d in dirList)
            {
                var srcChildDir = $"{d.FullName}";
                var dstChildDir = $"{dstDi.FullName}{Path.DirectorySeparatorChar}{d.Name}";
                // Recursion repeats the nesting check and creates each subfolder before filling
                // it.
                CopyDirectory(srcChildDir, dstChildDir);
            }
        }

    }
}
