namespace HealthMonitor.Util.Zip
{
    /// <summary>
    /// Returns bool success instead of throwing.
    /// </summary>
    public interface IZipper
    {
        /// <summary>
        /// To zip the files contained in the zipData
        /// </summary>
        bool ZipFiles(string zipFilePath);

        /// <summary>
        /// To unzip the file to the specified location
        /// </summary>
        bool UnZipFile(string zipFilePath, string targetDirectory);


        ZipConfig ZipData { get; }
    }
}
