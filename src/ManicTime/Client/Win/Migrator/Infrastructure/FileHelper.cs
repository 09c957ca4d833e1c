/*
 * Copies a file asynchronously in large chunks and reports the running byte count after each
 * chunk. CopyAsync opens both files and hands the streams to the CopyToAsync stream extension,
 * checking cancellation before each open and before the copy starts.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ManicTime.Client.Win.Migrator.Infrastructure
{
    public static class FileHelper
    {
        public static async Task CopyAsync(
            string sourceFileName, 
            string destinationFileName,
            bool overwrite,
            Action<long> progress,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            using(var source = File.Open(sourceFileName, FileMode.Open))
            {
                cancellationToken.ThrowIfCancellationRequested();
                // If overwrite is false, CreateNew makes the open throw when the destination
                // exists; if it is true, Create truncates an existing file.
                using (var destination = File.Open(destinationFileName, overwrite ? FileMode.Create : FileMode.CreateNew))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await source.CopyToAsync(destination, progress, cancellationToken);
                }
            }
        }

        public static async Task CopyToAsync(
            this Stream source, 
            Stream destination, 
            Action<long> progress,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // The buffer holds 327,680 bytes, four times 81,920.
            var buffer = new byte[81920 * 4];
            var totalBytesRead = 0L;
            int bytesRead;
            // The loop stops when ReadAsync returns 0 at the end of the stream;
            // ConfigureAwait(false) lets the continuations run without the caller's context.
            while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
            {
                await destination.WriteAsync(buffer, 0, bytesRead, cancellationToken).ConfigureAwait(false);
                totalBytesRead += bytesRead;
                // The callback gets the cumulative total rather than the chunk size, so a
                // 700,000-byte file reports 327,680, then 655,360, then 700,000; a null progress
                // is skipped.
                progress?.Invoke(totalBytesRead);
            }
        }
    }
}
