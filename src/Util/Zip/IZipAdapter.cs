using System.Linq;

namespace HealthMonitor.Util.Zip
{
    using HealthMonitor.Interfaces;

    /// <summary>
    /// Per-format backend for compressing and extracting archives.
    /// </summary>
    internal interface IZipAdapter
    {
        /// <summary>
        /// to compress file with defined zipConfig
        /// </summary>
        void Compress(string outputPath, ZipConfig zipConfig);

        /// <summary>
        /// to de-compress file from input zipped file to targetDir
        /// </summary>
        void DeCompress(string zipFilePath, string targetDir);
    }
}
