/*
 * Reads a stream to its end into a byte array through an in-memory buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace WelroTor.Utils
{
    public static class ImageUtils
    {
        public static byte[] ReadFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Copies from the stream's current position; input itself is not disposed here.
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
