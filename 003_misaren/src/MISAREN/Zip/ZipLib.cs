using System;
using System.IO.Compression;

namespace MISAREN.Zip
{
    public interface IZip
    {
        /// <summary>Unpacks the zip file into the target folder, which is created when missing.</summary>
        void Unzip(String zipFile, String targetDir);
    }

    public class ZipLib : IZip
    {
        public void Unzip(String zipFile, String targetDir)
        {
            ZipFile.ExtractToDirectory(zipFile, targetDir);
        }
    }
}
