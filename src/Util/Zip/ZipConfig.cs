/*
 * Holds what to archive and how: lists of file and folder paths plus a compression level, a size
 * limit and a password, all read by ZipFileAdapter.Compress.
 */
namespace HealthMonitor.Util.Zip
{
    using System;
    using System.Collections.Generic;

    public sealed class ZipConfig
    {
        private List<string> files;
        private List<string> folders;

        public ZipConfig()
        {
            this.files = new List<string>();
            this.folders = new List<string>();
        }

        public void AddFiles(params string[] filePaths)
        {
            this.AddToList<string>(this.files, filePaths);
        }

        public void AddFolders(params string[] folderPaths)
        {
            this.AddToList<string>(this.folders, folderPaths);
        }

        /// <summary>
        /// A null or empty array changes nothing; duplicates are kept, so a path added twice is
        /// listed twice.
        /// </summary>
        private void AddToList<T>(List<T> list, params T[] objects)
        {
            if ((list != null) && (objects != null))
            {
                if (objects.Length != 0)
                {
                    list.AddRange(objects);
                }
            }
        }

        /// <summary>
        /// Removes every occurrence of each given path, so one call also clears duplicates; strings
        /// compare by ordinal, case-sensitive equality.
        /// </summary>
        private void RemoveFromList<T>(List<T> list, params T[] objects)
        {
            if ((list != null) && (objects != null))
            {
                if (objects.Length != 0)
                {
                    List<T> objectsList = new List<T>(objects);
                    list.RemoveAll(p => {
                        return objectsList.Contains(p);
                    });
                }
            }
        }

        public void RemoveFiles(params string[] filePaths)
        {
            this.RemoveFromList<string>(this.files, filePaths);
        }

        public void RemoveFolders(params string[] folderPaths)
        {
            this.RemoveFromList<string>(this.folders, folderPaths);
        }

        /// <summary>
        /// Returns the list itself rather than a copy, so later Add and Remove calls show through.
        /// </summary>
        public IEnumerable<string> Files
        {
            get
            {
                return this.files;
            }
        }

        public IEnumerable<string> Folders
        {
            get
            {
                return this.folders;
            }
        }

        /// <summary>
        /// Passed straight to the zip stream's SetLevel.
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// Compress treats 0 or less as no new limit.
        /// </summary>
        public long MaxArchiveSize { get; set; }

        public string Password { get; set; }
    }
}
