namespace HealthMonitor.Util.Zip
{
    using System;
    using System.IO;

    /// <summary>
    /// Wraps the zip adapter and reports success as a bool instead of throwing.
    /// </summary>
    public class Zipper : IZipper
    {
                private IZipAdapter zipAdapter;

        public Zipper()
        {
            this.zipAdapter = new ZipFileAdapter();
            this.ZipData = new ZipConfig();
        }

        public bool UnZipFile(string srcZipFilePath, string targetDirectory)
        {
            bool flag = false;
            try
            {
                this.zipAdapter.DeCompress(srcZipFilePath, targetDirectory);
                // Success here means only that the target folder exists afterwards, even if
                // nothing was extracted.
                flag = Directory.Exists(targetDirectory);
            }
            catch (Exception)
            {
            }
            return flag;
        }

        public bool ZipFiles(string targetZipFilePath)
        {
            bool flag = false;
            try
            {
                this.zipAdapter.Compress(targetZipFilePath, this.ZipData);
                // True when the archive file exists, even if the cap left it partly filled.
                flag = File.Exists(targetZipFilePath);
            }
            catch (Exception)
            {
            }
            return flag;
        }

        public ZipConfig ZipData { get; private set; }
    }
}
