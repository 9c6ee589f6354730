// Stand-in for the phone's Java asset access (android.content.res.AssetManager, AssetFileDescriptor, java.io.FileDescriptor): an APK's assets/ read from Assets/StreamingAssets.
using System.IO;
using UnityEngine;

namespace JavaStandIns
{
    [UnityEngine.AndroidJavaStandIn("android.content.res.AssetManager")]
    public class AssetManager
    {
        /// <summary>Where an APK's assets/ folder is read from here.</summary>
        internal static string Root
        {
            get { return Application.dataPath + "/Assets/StreamingAssets"; }
        }

        /// <summary>Opens an asset; a missing one throws, as Java's FileNotFoundException.</summary>
        public AssetFileDescriptor openFd(string fileName)
        {
            string path = Root + "/" + fileName;
            if (!File.Exists(path))
                throw new FileNotFoundException("This file can not be opened as a file descriptor: " + fileName, path);
            return new AssetFileDescriptor(new FileDescriptor(path), 0, new FileInfo(path).Length);
        }
    }

    [UnityEngine.AndroidJavaStandIn("android.content.res.AssetFileDescriptor")]
    public class AssetFileDescriptor
    {
        readonly FileDescriptor fd;
        readonly long startOffset, length;

        public AssetFileDescriptor(FileDescriptor fd, long startOffset, long length)
        {
            this.fd = fd;
            this.startOffset = startOffset;
            this.length = length;
        }

        public long getStartOffset() { return startOffset; }
        public long getLength() { return length; }
        public FileDescriptor getFileDescriptor() { return fd; }
        public void close() { }
    }

    /// <summary>An open file, known here by its path.</summary>
    [UnityEngine.AndroidJavaStandIn("java.io.FileDescriptor")]
    public class FileDescriptor
    {
        internal readonly string Path;
        internal FileDescriptor(string path) { Path = path; }
    }
}
