/*
 * Front end that reports zip work as booleans: callers fill ZipData with files and folders, and
 * each operation is handed to a ZipFileAdapter, with any exception swallowed.
 */
namespace HealthMonitor.Util.Zip
{
    using System;
    using System.IO;

    public class Zipper : IZipper
    {
                private IZipAdapter zipAdapter;

        public Zipper()
        {
            this.zipAdapter = new ZipFileAdapter();
            this.ZipData = new ZipConfig();
        }

        /// <summary>
        /// True only if no exception was thrown and the target directory exists afterwards; a
        /// missing archive throws nothing, so an existing target directory still gives true.
        /// </summary>
        public bool UnZipFile(string srcZipFilePath, string targetDirectory)
        {
            bool success = false;
            try
            {
                this.zipAdapter.DeCompress(srcZipFilePath, targetDirectory);
                success = Directory.Exists(targetDirectory);
            }
            catch (Exception)
            {
            }
            return success;
        }

        /// <summary>
        /// True when compression finished without an exception and the zip file exists; an empty
        /// ZipData still writes an archive and returns true.
        /// </summary>
        public bool ZipFiles(string targetZipFilePath)
        {
            bool success = false;
            try
            {
                this.zipAdapter.Compress(targetZipFilePath, this.ZipData);
                success = File.Exists(targetZipFilePath);
            }
            catch (Exception)
            {
            }
            return success;
        }

        public ZipConfig ZipData { get; private set; }
    }
}
