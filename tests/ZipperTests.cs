/*
 * Tests Zipper: files and folders are added to ZipData, ZipFiles writes the archive and returns
 * whether it succeeded, and UnZipFile extracts it into a folder. A file added on its own lands at
 * the archive root, and a folder's contents are stored relative to that folder. A folder given as
 * a relative path is resolved against the current directory when ZipFiles runs, not when it is
 * added. MaxArchiveSize stops adding files once the total goes past it, taking the newest files
 * first. A missing archive makes UnZipFile return false without creating the target folder.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace HealthMonitor.Tests
{
    using HealthMonitor.Util.Zip;

    /// <summary>
    /// Job 10: zipping files and folders, and unzipping.
    /// </summary>
    public class ZipperTests
    {
        /// <summary>
        /// The fixed seed makes file contents the same on every run.
        /// </summary>
        private static readonly Random Bytes = new Random(7);

        private static string WriteFile(string folder, string relativePath, int size, int ageInMinutes = 0)
        {
            var path = Path.Combine(folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var content = new byte[size];
            Bytes.NextBytes(content);
            File.WriteAllBytes(path, content);
            // Backdating the write time lets tests order files by age, in minutes.
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(-ageInMinutes));
            return path;
        }

        private static string[] RelativeFiles(string folder)
        {
            // Paths are made relative to the folder and sorted, so lists can be compared with no
            // concern for enumeration order.
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(p => p.Substring(folder.Length + 1)).OrderBy(p => p).ToArray();
        }

        [Fact]
        public void FilesAndFolder_ComeBackWithTheirBytesAndRelativePaths()
        {
            var source = CheckFile.NewFolder();
            var folder = Path.Combine(source, "folder");
            var files = new[] { WriteFile(source, "loose.txt", 100), WriteFile(folder, "top.bin", 2000), WriteFile(folder, "sub/deep.bin", 3000) };
            var zipper = new Zipper();
            zipper.ZipData.AddFiles(files[0]);
            // The folder's own name is dropped, so top.bin and sub/deep.bin sit beside loose.txt.
            zipper.ZipData.AddFolders(folder);
            var archive = Path.Combine(CheckFile.NewFolder(), "files.zip");
            var target = Path.Combine(CheckFile.NewFolder(), "out");

            Assert.True(zipper.ZipFiles(archive));
            // The out folder does not exist yet; extraction creates it.
            Assert.True(zipper.UnZipFile(archive, target));

            Assert.Equal(new[] { "loose.txt", Path.Combine("sub", "deep.bin"), "top.bin" }, RelativeFiles(target));
            Assert.Equal(File.ReadAllBytes(files[0]), File.ReadAllBytes(Path.Combine(target, "loose.txt")));
            Assert.Equal(File.ReadAllBytes(files[2]), File.ReadAllBytes(Path.Combine(target, "sub", "deep.bin")));
        }

        [Fact]
        public void Folder_AddedByRelativePath_KeepsPathsRelativeToIt()
        {
            var workingFolder = Environment.CurrentDirectory;
            var parent = Path.Combine(CheckFile.NewFolder(), "logs");
            // A logs folder inside logs, with a logs.log file, checks that only the added folder's
            // own prefix is removed from paths.
            WriteFile(parent, "logs/today.log", 100);
            WriteFile(parent, "logs/old/logs.log", 200);
            var zipper = new Zipper();
            // The relative path is added while the working directory is still elsewhere; the
            // expected output shows that it is resolved at zip time.
            zipper.ZipData.AddFolders("logs");
            var archive = Path.Combine(CheckFile.NewFolder(), "relative.zip");
            var target = CheckFile.NewFolder();
            try
            {
                // The working directory is process-wide, so it is restored in finally.
                Environment.CurrentDirectory = parent;
                Assert.True(zipper.ZipFiles(archive));
            }
            finally
            {
                Environment.CurrentDirectory = workingFolder;
            }
            zipper.UnZipFile(archive, target);

            Assert.Equal(new[] { Path.Combine("old", "logs.log"), "today.log" }, RelativeFiles(target));
        }

        [Fact]
        public void MaxArchiveSize_StopsAfterTheFileThatPassesIt()
        {
            var folder = CheckFile.NewFolder();
            // There are three 4000-byte files aged one, two and three minutes; random content
            // keeps each near that size in the archive too.
            WriteFile(folder, "newest.bin", 4000, 1);
            WriteFile(folder, "middle.bin", 4000, 2);
            WriteFile(folder, "oldest.bin", 4000, 3);
            var zipper = new Zipper();
            zipper.ZipData.AddFolders(folder);
            // Newest first: 4000 stays under the 6000 cap, middle brings the total to 8000 and
            // passes it, so zipping stops there and oldest is left out.
            zipper.ZipData.MaxArchiveSize = 6000;
            var archive = Path.Combine(CheckFile.NewFolder(), "capped.zip");
            var target = CheckFile.NewFolder();

            Assert.True(zipper.ZipFiles(archive));
            zipper.UnZipFile(archive, target);

            Assert.Equal(new[] { "middle.bin", "newest.bin" }, RelativeFiles(target));
        }

        [Fact]
        public void UnZip_MissingArchive_ExtractsNothing()
        {
            var target = Path.Combine(CheckFile.NewFolder(), "out");

            // A missing archive gives false and never creates the target folder.
            Assert.False(new Zipper().UnZipFile(Path.Combine(CheckFile.NewFolder(), "missing.zip"), target));
            Assert.False(Directory.Exists(target));
        }
    }
}
