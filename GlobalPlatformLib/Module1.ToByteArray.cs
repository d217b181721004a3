internal partial class Module1 {
    /// <summary>
    /// Copies a native byte buffer into a new managed array, using the buffer's reported length
    /// both to size the array and to bound the copy.
    /// </summary>
    internal static unsafe byte[] ToByteArray(Dranolin.ByteBuffer* bb) {
        byte[] bytes = new byte[(int)GetBufferLength(bb)];
        System.IntPtr data = new System.IntPtr((void*)GetBufferData(bb));
        System.Runtime.InteropServices.Marshal.Copy(data, bytes, 0, (int)GetBufferLength(bb));
        return bytes;
    }
}
