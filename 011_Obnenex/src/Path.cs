using System;
using System.IO;

namespace Obnenex
{
    /// <summary>
    /// A file or directory path as the scripts use it: a path resolved against the file that names
    /// it (includes, files opened by a script), the directory that holds a file, and the short form
    /// of a path under a base directory (messages). An empty path stands for the current directory.
    /// </summary>
    public class Path
    {
        private readonly string _path;

        public Path(string path)
        {
            _path = path ?? "";
        }

        public string GetPath()
        {
            return _path;
        }

        /// <summary>
        /// The full directory that holds this path; the current directory for an empty path.
        /// </summary>
        public string GetDirectory()
        {
            if (_path.Length == 0)
                return Directory.GetCurrentDirectory();

            string fullPath = System.IO.Path.GetFullPath(_path);
            // A root has no parent: it is its own directory.
            return System.IO.Path.GetDirectoryName(fullPath) ?? fullPath;
        }

        /// <summary>
        /// The given path resolved against this one: against this path itself when it names a
        /// directory (an existing one, or one written with a trailing separator), otherwise against
        /// the directory holding it. A rooted path is kept, only made full.
        /// </summary>
        public Path NewPath(string path)
        {
            string baseDirectory = IsDirectory() ? System.IO.Path.GetFullPath(_path) : GetDirectory();

            return new Path(System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDirectory, path ?? "")));
        }

        /// <summary>
        /// This path written relative to baseDirectory when it lies below it; otherwise (or with no
        /// base directory) the path as it is.
        /// </summary>
        public Path NewRelativePath(string baseDirectory)
        {
            if (string.IsNullOrEmpty(baseDirectory) || _path.Length == 0)
                return new Path(_path);

            string fullPath = System.IO.Path.GetFullPath(_path);
            string fullBase = System.IO.Path.GetFullPath(baseDirectory);
            if (!EndsWithSeparator(fullBase))
                fullBase += System.IO.Path.DirectorySeparatorChar;

            // Windows paths are compared without case, as the file system does.
            StringComparison comparison = System.IO.Path.DirectorySeparatorChar == '\\'
                ? StringComparison.OrdinalIgnoreCase
                : StringComparison.Ordinal;

            if (fullPath.StartsWith(fullBase, comparison))
                return new Path(fullPath.Substring(fullBase.Length));

            return new Path(_path);
        }

        public override string ToString()
        {
            return _path;
        }

        private bool IsDirectory()
        {
            return _path.Length > 0 && (EndsWithSeparator(_path) || Directory.Exists(_path));
        }

        private static bool EndsWithSeparator(string path)
        {
            char last = path[path.Length - 1];
            return last == System.IO.Path.DirectorySeparatorChar || last == System.IO.Path.AltDirectorySeparatorChar;
        }
    }
}
