/*
 * Writes and extracts zip archives with SharpZipLib. Compress creates the archive, adds the
 * configured files under their bare names and then each existing folder recursively with paths
 * relative to that folder, and stops adding files once the output reaches the size limit.
 * DeCompress extracts every file entry of an existing archive into a target folder, creating
 * subfolders as needed. The size limit lives in a field that Compress updates from the config
 * before writing and that CompressFile and CompressFolder read.
 */
namespace HealthMonitor.Util.Zip
{
    using ICSharpCode.SharpZipLib.Core;
    using ICSharpCode.SharpZipLib.Zip;
    using System;
    using System.Collections.Generic;
    using System.IO;

    internal class ZipFileAdapter : IZipAdapter
    {
                /// <summary>
                /// Starts at long.MaxValue, which sets no effective limit.
                /// </summary>
                private long maxArchiveSize = long.MaxValue;

        public void Compress(string outputPath, ZipConfig zipConfig)
        {
            try
            {
                // A config limit of 0 or less leaves the current field value in place.
                this.maxArchiveSize = ((zipConfig == null) || (zipConfig.MaxArchiveSize <= 0L)) ? this.maxArchiveSize : zipConfig.MaxArchiveSize;
                using (ZipOutputStream stream = new ZipOutputStream(File.Create(outputPath)))
                {
                    stream.SetLevel(zipConfig.Level);
                    stream.Password = zipConfig.Password;
                    // Files are added newest first, and GetSortedFiles drops paths that don't
                    // exist. Each entry uses only the file's name, with no folder part.
                    foreach (FileInfo info in GetSortedFiles(zipConfig.Files))
                    {
                        string entryName = info.Name;
                        this.CompressFile(info.FullName, stream, entryName);
                    }
                    // Folders that don't exist are skipped; each existing folder is the root for
                    // its own entry names.
                    foreach (string folder in zipConfig.Folders)
                    {
                        if (Directory.Exists(folder))
                        {
                            this.CompressFolder(folder, stream, zipConfig, folder);
                        }
                    }
                    // Closing writes the zip's central directory and, because IsStreamOwner is
                    // set, also closes the file from File.Create.
                    stream.IsStreamOwner = true;
                    stream.Close();
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        private void CompressFile(string filePath, ZipOutputStream zipStream, string entryName)
        {
            // The limit is checked before a file is added, so the archive can pass the limit by up
            // to one file's compressed size.
            if ((zipStream != null) && (zipStream.Length < this.maxArchiveSize))
            {
                FileInfo info = new FileInfo(filePath);
                // CleanName turns backslashes into forward slashes and strips a drive and a
                // leading slash, as zip entry names require.
                entryName = ZipEntry.CleanName(entryName);
                ZipEntry entry = new ZipEntry(entryName) {
                    DateTime = info.LastWriteTime,
                    Size = info.Length
                };
                zipStream.PutNextEntry(entry);
                using (FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    byte[] buffer = new byte[0x1000];
                    // Copies in 4 KB chunks; the source opens with FileShare.ReadWrite, so a file
                    // another process holds open for writing can still be read.
                    StreamUtils.Copy(stream, zipStream, buffer);
                }
            }
        }

        private void CompressFolder(string path, ZipOutputStream zipStream, ZipConfig zipModel, string rootDir)
        {
            if ((zipStream != null) && (zipStream.Length < this.maxArchiveSize))
            {
                // Files in this folder go first, newest first, and subfolders after them, so when
                // the limit is hit, older files and deeper folders are what gets left out.
                foreach (FileInfo info in GetSortedFiles(Directory.GetFiles(path)))
                {
                    string filePath = info.FullName;
                    // The entry name is the path past the root folder's full path, so the archive
                    // keeps only the paths relative to the folder that was added.
                    string entryName = filePath.Substring(Path.GetFullPath(rootDir).Length);
                    // Example: root C:\logs and file C:\logs\a\b.txt give "\a\b.txt", which
                    // CleanName turns into "a/b.txt".
                    this.CompressFile(filePath, zipStream, entryName);
                    // Ends the entry so that its compressed bytes count toward the length checked
                    // next.
                    zipStream.CloseEntry();
                    // Stops this folder once the limit is reached; the check below then skips its
                    // subfolders, and each recursive call checks again on entry.
                    if (zipStream.Length >= this.maxArchiveSize)
                    {
                        break;
                    }
                }
                if (zipStream.Length < this.maxArchiveSize)
                {
                    foreach (string subFolder in Directory.GetDirectories(path))
                    {
                        this.CompressFolder(subFolder, zipStream, zipModel, rootDir);
                    }
                }
            }
        }

        /// <summary>
        /// A missing archive is not an error: nothing is extracted and no exception is thrown.
        /// </summary>
        public void DeCompress(string zipFilePath, string targetDir)
        {
            try
            {
                if (File.Exists(zipFilePath))
                {
                    this.ExtractZipFile(zipFilePath, targetDir, null);
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        private void ExtractZipFile(string archiveFilenameIn, string outFolder, string password = null)
        {
            using (FileStream stream = File.Open(archiveFilenameIn, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (ZipFile file = new ZipFile(stream))
                {
                    if (!string.IsNullOrEmpty(password))
                    {
                        file.Password = password;
                    }
                    // The resolved target folder, given a trailing separator so that C:\out does
                    // not also match C:\out2\x.txt in the check below.
                    string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(outFolder) ? "." : outFolder);
                    if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                    {
                        baseFolder += Path.DirectorySeparatorChar;
                    }
                    foreach (ZipEntry entry in file)
                    {
                        // Only file entries are written; folders come into being from the paths of
                        // the files inside them.
                        if (entry.IsFile)
                        {
                            string entryName = entry.Name;
                            string path = Path.GetFullPath(Path.Combine(outFolder, entryName));
                            // An entry whose full path falls outside the target folder, such as
                            // "../x.txt" or an absolute name, is skipped; the comparison ignores
                            // case.
                            if (!path.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }
                            Stream source = file.GetInputStream(entry);
                            byte[] buffer = new byte[0x1000];
                            string directoryName = Path.GetDirectoryName(path);
                            if (directoryName.Length > 0)
                            {
                                Directory.CreateDirectory(directoryName);
                            }
                            // File.Create overwrites an existing file of the same name.
                            using (FileStream targetStream = File.Create(path))
                            {
                                StreamUtils.Copy(source, targetStream, buffer);
                            }
                        }
                    }
                    file.IsStreamOwner = true;
                    file.Close();
                }
            }
        }

        /// <summary>
        /// Keeps only paths that exist as files and sorts them by last write time, newest first. A
        /// null sequence gives null, and no existing path gives an empty list.
        /// </summary>
        private static List<FileInfo> GetSortedFiles(IEnumerable<string> files)
        {
            if (files == null)
            {
                return null;
            }
            List<FileInfo> list = new List<FileInfo>();
            foreach (string file in files)
            {
                if (File.Exists(file))
                {
                    list.Add(new FileInfo(file));
                }
            }
            if (list.Count > 0)
            {
                list.Sort((p, q) => {
                    int order = 0;
                    if ((p != null) && (q != null))
                    {
                        if (p.LastWriteTimeUtc > q.LastWriteTimeUtc)
                        {
                            return -1;
                        }
                        if (p.LastWriteTimeUtc < q.LastWriteTimeUtc)
                        {
                            order = 1;
                        }
                    }
                    else if ((p == null) && (q != null))
                    {
                        order = -1;
                    }
                    else if ((q == null) && (p != null))
                    {
                        order = 1;
                    }
                    return order;
                });
            }
            return list;
        }
    }
}
