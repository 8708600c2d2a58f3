/*
 * Converts managed strings and 32-bit integers into pinned native buffers, and reads
 * NUL-terminated UTF-8 text or little-endian integers back. Each To-Ptr method pins a new array
 * with a GCHandle and records that handle, so the returned pointer stays valid until FreeMemory or
 * the finalizer releases the recorded handles. Pointers must not be used after that. The static
 * readers take only a pointer and need no instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace System.Runtime.InteropServices
{
    /// <summary>
    /// A simple Marshaler from a .net string to a native pointer and back
    /// Supports UTF8, UTF16 and UTF32
    /// </summary>
    public class MarshalString
    {
        // Storage of the original native pointer
        private List<GCHandle> myStringsForObject = new List<GCHandle>();

        public IntPtr StringToNewPtr(String filePath)
        {
            return StringToPtr(filePath);
        }

        public IntPtr StringToPtr(String filePath)
        {
            if (filePath == null)
                return System.IntPtr.Zero;
            // Appending '\0' before encoding puts the terminator inside the pinned buffer, so "ab"
            // becomes 3 UTF-8 bytes ending in zero.
            filePath += '\0';

            byte[] utf8Bytes = new UTF8Encoding().GetBytes(filePath);

            GCHandle handle = GCHandle.Alloc(utf8Bytes, GCHandleType.Pinned);

            IntPtr ptr = handle.AddrOfPinnedObject();
            myStringsForObject.Add(handle);

            return ptr;
        }

        public IntPtr StringToUtf16Ptr(String filePath)
        {
            if (filePath == null)
                return System.IntPtr.Zero;
            filePath += '\0';

            // No encoder is needed because .NET chars are already UTF-16 code units, so the char
            // array is pinned as it is.
            char[] chars = filePath.ToCharArray();

            GCHandle handle = GCHandle.Alloc(chars, GCHandleType.Pinned);

            IntPtr ptr = handle.AddrOfPinnedObject();
            myStringsForObject.Add(handle);

            return ptr;
        }
        public IntPtr StringToUtf32Ptr(String filePath)
        {
            if (filePath == null)
                return System.IntPtr.Zero;
            filePath += '\0';

            // A default UTF32Encoding writes little-endian without a byte order mark, so each char
            // takes 4 bytes and the terminator is 4 zero bytes.
            byte[] utf32Bytes = new UTF32Encoding().GetBytes(filePath);

            GCHandle handle = GCHandle.Alloc(utf32Bytes, GCHandleType.Pinned);

            IntPtr ptr = handle.AddrOfPinnedObject();
            myStringsForObject.Add(handle);

            return ptr;
        }

        /// <summary>
        /// Int to Ptr converter.
        /// </summary>
        public IntPtr IntToPtr(uint i)
        {
            // Splits the value into little-endian bytes: 0x12345678 gives 78 56 34 12, and % 256
            // keeps only the low byte of each shift.
            byte[] intBytes = new byte[]{	(byte)(i % 256),
											(byte)((i >> 8) % 256),
											(byte)((i >> 16) % 256),
											(byte)((i >> 24) % 256)};


            GCHandle handle = GCHandle.Alloc(intBytes, GCHandleType.Pinned);

            IntPtr ptr = handle.AddrOfPinnedObject();
            myStringsForObject.Add(handle);

            return ptr;
        }

        public static unsafe UInt32 PtrToInt(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
                return 0;

            byte* p = (byte*)ptr.ToPointer();

            // Rebuilds the value in the same little-endian order that IntToPtr writes, so 78 56 34
            // 12 reads back as 0x12345678.
            return (UInt32)p[0] + ((UInt32)p[1]) * 256 + ((UInt32)p[2]) * 256 * 256 + ((UInt32)p[3]) * 256 * 256 * 256;
        }

        ~MarshalString()
        {
            FreeMemory();
        }

        /// <summary>
        /// Because the list is cleared after freeing, a second call, such as the one from the
        /// finalizer, has no handles left to free again.
        /// </summary>
        public void FreeMemory()
        {
            foreach (GCHandle handle in myStringsForObject)
                handle.Free();
            myStringsForObject.Clear();
        }

        public static String StringFromNativeUtf8(IntPtr nativeUtf8)
        {
            int _;
            return StringFromNativeUtf8(nativeUtf8, out _);
        }


        public static String StringFromNativeUtf8(IntPtr nativeUtf8, out int len)
        {
            len = 0;
            // Counts bytes up to the first zero, and the terminator itself is not copied into the
            // result.
            while (Marshal.ReadByte(nativeUtf8, len) != 0)
            {
                len += 1;
            }
            if (len == 0)
            {
                return string.Empty;
            }
            byte[] buffer = new byte[len];
            Marshal.Copy(nativeUtf8, buffer, 0, buffer.Length);
            return Encoding.UTF8.GetString(buffer);
        }

        public static unsafe String PtrToString(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
                return string.Empty;

            byte* p = (byte*)ptr.ToPointer();

            int len;
            for (len = 0; p[len] != 0; len++)
                ;

            // Plus terminator
            len++;

            // Unlike StringFromNativeUtf8, the copy includes the terminator, so the returned
            // string ends with a '\0' char.
            byte[] messageBytes = new byte[len];

            for (int i = 0; i < len; i++)
                messageBytes[i] = p[i];

            return new UTF8Encoding().GetString(messageBytes);
        }
    }
}
