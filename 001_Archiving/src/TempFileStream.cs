namespace Archiving
{
    /// <summary>
    /// Reads a spooled temp file and deletes it when disposed.
    /// </summary>
    public class TempFileStream : FileStream
    {
        public TempFileStream(string path)
            : base(path, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete, 81920, FileOptions.DeleteOnClose)
        {
        }
    }
}
