using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;

namespace Prirerio.Osprey.Common
{
    /// <summary>
    /// Used to compress and decompress a file/binary data.
    /// </summary>
    public sealed class ArchiveOperations
    {
        /// <summary>
        /// Initializes a new instance of the ArchiveOperations class.
        /// </summary>
        private ArchiveOperations()
        {
        }

        /// <summary>
        /// Used for compress binary data.
        /// </summary>
        /// <param name="buffer">byte [] binary object</param>
        /// <param name="zipBuffer">Result byte [] out prm</param>
        /// <returns>true, if success otherwise false</returns>
        public static bool Zip(byte[] buffer, out byte[] zipBuffer)
        {
            // Assume the process will be failed.
            bool isZip = false;

            // Result binary data.
            byte[] tmpzipBuffer = null;

            // Ensure the buffer is not null and length is bigger than zero.
            if (buffer != null && buffer.Length > 0)
            {
                // The input memory stream, the source buffer.
                MemoryStream input = null;

                // The output memory stream, the target buffer.
                ZipOutputStream output = null;

                try
                {
                    // Initialize the input stream instance.
                    input = new MemoryStream();

                    // Initialize the output stream instance.
                    output = new ZipOutputStream(input);

                    // Initialize the zip entry.
                    ZipEntry zipEntry = new ZipEntry("ZippedFile");

                    // Set the data stream into zip entry.
                    output.PutNextEntry(zipEntry);

                    // Set the zipping compression level.
                    output.SetLevel(9);

                    // Write the source binary data into zip output stream.
                    output.Write(buffer, 0, buffer.Length);

                    // Finish the writing process.
                    output.Finish();

                    // Close the output stream.
                    output.Close();

                    // Put the zipped data into result byte buffer.
                    tmpzipBuffer = input.ToArray();

                    // Close the input stream.
                    input.Close();

                    // Assume the process is succeeded.
                    isZip = true;
                }
                catch (Exception)
                {
                    // Assume the process is failed.
                    isZip = false;

                    // Close the input stream.
                    if (input != null)
                    {
                        input.Close();
                    }

                    // Close the output stream.
                    if (output != null)
                    {
                        output.Close();
                    }
                }
            }

            // Return the out binary data value.
            zipBuffer = tmpzipBuffer;

            // Return the result of the zip process.
            return isZip;
        }

        /// <summary>
        /// Used for decompress binary data.
        /// </summary>
        /// <param name="buffer">byte [] binary object</param>
        /// <param name="unzipBuffer">Result byte [] out prm</param>
        /// <returns>true, if success otherwise false</returns>
        public static bool Unzip(byte[] buffer, out byte[] unzipBuffer)
        {
            // Assume the process will be failed.
            bool isUnzip = false;

            // Result binary data.
            byte[] tmpunzipBuffer = null;

            // Ensure the buffer is not null and length is bigger than zero.
            if (buffer != null && buffer.Length > 0)
            {
                // The input memory stream, the source buffer.
                MemoryStream input = null;

                // The output memory stream, the target buffer.
                MemoryStream output = null;

                try
                {
                    // Initialize the input stream instance.
                    input = new MemoryStream(buffer);

                    // Initialize the output stream instance.
                    output = new MemoryStream();

                    // Initialize the input zip stream data.
                    ZipInputStream zipInputStream = new ZipInputStream(input);

                    // Extract the first entry in the zip.
                    ZipEntry zipEntry = zipInputStream.GetNextEntry();

                    // Temp buffer to decompress the input.
                    byte[] tempBuffer = new byte[2048];

                    // Default buffer size is 2048.
                    int bufferSize = 2048;

                    // Read the input zipped input stream.
                    while (true)
                    {
                        // Read the input zip binary.
                        bufferSize = zipInputStream.Read(tempBuffer, 0, tempBuffer.Length);

                        // If the length is okay write it to output stream.
                        if (bufferSize > 0)
                        {
                            // Write the decompressed data to output stream.
                            output.Write(tempBuffer, 0, bufferSize);
                        }
                        else
                        {
                            // Break if the length is zero or less.
                            break;
                        }
                    }

                    // Copy the decompressed data.
                    tmpunzipBuffer = output.ToArray();

                    // Close the input stream.
                    input.Close();

                    // Close the output stream.
                    output.Close();

                    // Assume the process is succeeded.
                    isUnzip = true;
                }
                catch (Exception)
                {
                    // Assume the process is failed.
                    isUnzip = false;

                    // Close the input stream.
                    if (input != null)
                    {
                        input.Close();
                    }

                    // Close the output stream.
                    if (output != null)
                    {
                        output.Close();
                    }
                }
            }

            // Return decompressed data.
            unzipBuffer = tmpunzipBuffer;

            // Return the result of the unzip process.
            return isUnzip;
        }

        /// <summary>
        ///  Zip Multiple Files
        /// </summary>
        /// <param name="filenames"></param>
        /// <param name="docs"></param>
        /// <param name="zipBuffer"></param>
        /// <returns></returns>
        public static bool ZipMultipleFiles(string[] filenames, byte[][] docs, out byte[] zipBuffer)
        {
            MemoryStream outputMemStream = new MemoryStream();
            try
            {
                using (ZipOutputStream zipOutStream = new ZipOutputStream(outputMemStream))
                {
                    // Use the maximum compression level
                    zipOutStream.SetLevel(9);

                    // Add the file(s) in the Zip file
                    for (int i = 0; i < docs.Length; i++)
                    {
                        string fileName = filenames[i];

                        // Proper name
                        ZipEntry entry = new ZipEntry(fileName);

                        // Override 
                        entry.DateTime = DateTime.Now;

                        zipOutStream.PutNextEntry(entry);

                        zipOutStream.Write(docs[i], 0, docs[i].Length);
                    }

                    zipOutStream.Finish();

                    // Properly close the stream so the contents are flushed into the output buffer
                    zipOutStream.Close();

                    zipBuffer = outputMemStream.ToArray();
                    outputMemStream.Close();

                    return true;
                }
            }
            catch (Exception)
            {
                zipBuffer = null;
                return false;
            }
        }

        public static void ZipMultipleFilesFromDir(List<string> Path, string outPathAndZipFile)
        {
            FileStream fsOut;
            byte[] buffer;

            if (Path.Count.Equals(0))
            {

            }
            else
            {
                int index = System.IO.Directory.GetParent(Path[0]).ToString().Length;
                index++;
                using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(outPathAndZipFile)))
                {
                    zipStream.SetLevel(9);

                    foreach (string _file in Path)
                    {

                        ZipEntry entry = new ZipEntry(_file.Remove(0, index));
                        zipStream.PutNextEntry(entry);

                        if (!_file.EndsWith(@"/"))
                        {
                            using (fsOut = File.OpenRead(_file))
                            {
                                buffer = new byte[fsOut.Length];
                                fsOut.Read(buffer, 0, buffer.Length);
                                zipStream.Write(buffer, 0, buffer.Length);
                            }
                        }

                    }

                    zipStream.Finish();
                }
            }


        }
    }
}
