/*
 * Archive formats by name: zip, tar, gzip and bzip files.
 */
namespace HealthMonitor.Enumerations
{
    public enum ZipType
    {
        ZipFile,
        TarFile,
        GZipFile,
        BZipFiles
    }
}
