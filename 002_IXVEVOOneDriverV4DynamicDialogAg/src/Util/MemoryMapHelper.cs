namespace IXVEVO.OneDriver.V4.DynamicDialogAgent.Util
{
    using System;
    using System.IO.MemoryMappedFiles;

    /// <summary>
    /// Reads and writes a named shared memory block the driver has made: UTF-8 text from offset 0, NUL padded.
    /// </summary>
    public class MemoryMapHelper : IDisposable
    {
        #region Fields

        private MemoryMappedFile _MemoryMappedFile;

        private MemoryMappedViewAccessor _Accessor;

        private long _Size;

        #endregion

        #region Public Methods

        /// <summary>
        /// Opens the existing block and maps its first size bytes.
        /// </summary>
        public void OpenSharedMemory(string key, long size)
        {
            this._MemoryMappedFile = MemoryMappedFile.OpenExisting(key, MemoryMappedFileRights.ReadWrite);
            this._Accessor = this._MemoryMappedFile.CreateViewAccessor(0, size);
            this._Size = size;
        }

        public string ReadString()
        {
            var bytes = new byte[this._Size];
            this._Accessor.ReadArray(0, bytes, 0, bytes.Length);
            return bytes.ByteToString();
        }

        public void WriteMemory(byte[] data)
        {
            this._Accessor.WriteArray(0, data, 0, data.Length);
        }

        public static byte[] StringToByte(string value)
        {
            return value.StringToBytes<byte>();
        }

        public void Dispose()
        {
            this._Accessor?.Dispose();
            this._MemoryMappedFile?.Dispose();
        }

        #endregion
    }
}
