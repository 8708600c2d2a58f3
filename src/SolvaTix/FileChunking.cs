/*
 * Splits a file into 64 KB parts, numbered from 1, for upload.
 */
using System;
using System.IO;

namespace SolvaTix
{
    /// <summary>
    /// Cuts a file into parts for upload. Parts are numbered from 1; any other number gives an
    /// empty part.
    /// </summary>
    public static class FileChunking
    {
        public const int CHUNK_SIZE = 64 * 1024;

        public static int GetFileLength(string filePath)
        {
            return (int)new FileInfo(filePath).Length;
        }

        public static int GetFilePartsCount(string filePath)
        {
            // Rounds up, with at least one part: 153,600 bytes gives (153,600 + 65,535) / 65,536 =
            // 3, and an empty file gives 1.
            return Math.Max(1, (GetFileLength(filePath) + CHUNK_SIZE - 1) / CHUNK_SIZE);
        }

        public static byte[] GetFileChunk(string filePath, int chunk, int numchunks)
        {
            if (chunk < 1 || chunk > numchunks)
                return new byte[0];

            using (FileStream fs = File.OpenRead(filePath))
            {
                long offset = (long)(chunk - 1) * CHUNK_SIZE;
                // The last part holds the rest: part 3 of 153,600 bytes starts at 131,072 and is
                // 22,528 bytes long.
                byte[] data = new byte[Math.Max(0, Math.Min(CHUNK_SIZE, fs.Length - offset))];
                fs.Seek(offset, SeekOrigin.Begin);
                fs.ReadExactly(data);
                return data;
            }
        }
    }
}
