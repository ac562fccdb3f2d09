/*
 * Writes a StringBuilder's text to a TextWriter asynchronously in slices of at most chunkSize
 * characters, so the whole content never has to become one string.
 */
using System.Threading.Tasks;
using System.Text;
using System;
using System.IO;

namespace Core.Helpers.Extensions {
    public static class SrtringBuilderEx {
        public static async Task WriteToStream(this StringBuilder sb, int chunkSize, TextWriter writer) {
            int currentIndex = 0;
            while(currentIndex < sb.Length) {
                // Only the last slice shrinks: length 10 with chunkSize 4 writes 4, 4, then 2.
                chunkSize = Math.Min(sb.Length - currentIndex, chunkSize);                
                await writer.WriteAsync(sb.ToString(currentIndex, chunkSize));
                currentIndex += chunkSize;
            }
        }
    }
}
