/*
 * Checks the shared helper library through its public calls: zip archives in memory and on disk,
 * the two encryption methods and the password hash, generated passwords, month ends and date
 * checks under two cultures, folder and file operations, and the messages kept by two exception
 * types. Files go only into folders from NewFolder, so runs do not meet each other's files.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Prirerio.Osprey.Common;
using Prirerio.Osprey.Common.Exceptions;
using Xunit;

namespace Osprey.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// Each call makes a new folder under the temp path, named from a GUID in the N format (32
        /// hex digits, no hyphens), so names do not clash between calls. It is internal so other
        /// test classes can use it.
        /// </summary>
        internal static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "osprey-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Maps each entry name of a zip stream to its unpacked bytes, read with SharpZipLib rather
        /// than the code under test; a repeated name keeps the last entry's bytes.
        /// </summary>
        static Dictionary<string, byte[]> Entries(Stream zip)
        {
            Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
            using (ZipInputStream input = new ZipInputStream(zip))
                for (ZipEntry entry = input.GetNextEntry(); entry != null; entry = input.GetNextEntry())
                {
                    MemoryStream content = new MemoryStream();
                    input.CopyTo(content);
                    entries[entry.Name] = content.ToArray();
                }
            return entries;
        }

        [Fact]
        public void ZipRoundTripsAndPacksNamedEntries()
        {
            // Five thousand repeated characters compress well, so the zipped form must be shorter
            // than the 5,003 input bytes; the trailing text checks that the end survives the round
            // trip.
            byte[] data = Encoding.UTF8.GetBytes(new string('x', 5000) + "end");
            Assert.True(ArchiveOperations.Zip(data, out byte[] zipped));
            Assert.True(zipped.Length < data.Length);
            Assert.True(ArchiveOperations.Unzip(zipped, out byte[] unzipped));
            Assert.Equal(data, unzipped);
            // Empty input is expected to fail with a null output, and a null input to Unzip to
            // fail rather than throw.
            Assert.False(ArchiveOperations.Zip(new byte[0], out zipped));
            Assert.Null(zipped);
            Assert.False(ArchiveOperations.Unzip(null, out unzipped));

            Assert.True(ArchiveOperations.ZipMultipleFiles(new[] { "a.txt", "b.txt" }, new[] { new byte[] { 1 }, new byte[] { 2, 3 } }, out byte[] multiple));
            Dictionary<string, byte[]> entries = Entries(new MemoryStream(multiple));
            Assert.Equal(new byte[] { 2, 3 }, entries["b.txt"]);
            Assert.Equal(2, entries.Count);

            string folder = NewFolder();
            File.WriteAllText(Path.Combine(folder, "one.txt"), "one");
            File.WriteAllText(Path.Combine(folder, "two.txt"), "two");
            // The archive goes into a second new folder, and its entries are expected to carry
            // only the file names, not the source folder.
            string zipFile = Path.Combine(NewFolder(), "out.zip");
            ArchiveOperations.ZipMultipleFilesFromDir(new List<string> { Path.Combine(folder, "one.txt"), Path.Combine(folder, "two.txt") }, zipFile);
            using (FileStream file = File.OpenRead(zipFile))
                Assert.Equal("two", Encoding.UTF8.GetString(Entries(file)["two.txt"]));
        }

        [Fact]
        public void EncryptionRoundTripsAndHashes()
        {
            foreach (EncryptionMethod method in new[] { EncryptionMethod.DES, EncryptionMethod.TripleDES })
            {
                // The £ sign checks that text outside ASCII survives encryption and decryption; an
                // empty string is expected to encrypt to an empty string.
                string secret = Encryption.Encrypt("client £ 42", method);
                Assert.NotEqual("client £ 42", secret);
                Assert.Equal("client £ 42", Encryption.Decrypt(secret, method));
                Assert.Equal("", Encryption.Encrypt("", method));
            }
            Assert.NotEqual(Encryption.Encrypt("abc", EncryptionMethod.DES), Encryption.Encrypt("abc", EncryptionMethod.TripleDES));
            // default(EncryptionMethod) is the enum's zero value, which is expected to give null.
            Assert.Null(Encryption.Encrypt("abc", default(EncryptionMethod)));

            // The expected hash is SHA-1 of the password followed by the salt in UTF-8, written as
            // uppercase hex with no separators: BitConverter writes the bytes 0xAB, 0x01 as
            // "AB-01", which becomes "AB01".
            byte[] sha1 = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes("pass" + "salt"));
            Assert.Equal(BitConverter.ToString(sha1).Replace("-", ""), Encryption.CreatePasswordHash("pass", "salt"));
            Assert.Equal(16, Convert.FromBase64String(Encryption.CreateSalt(16)).Length);
        }

        [Fact]
        public void PasswordsDatesFoldersAndFiles()
        {
            string password = PasswordGenerator.GeneratePassword(12);
            Assert.Equal(12, password.Length);
            Assert.DoesNotContain('l', password);
            Assert.Matches("^[a-zA-Z0-9]+$", password);

            // The thread culture is restored in finally even when an assertion fails. The two
            // cultures order day and month oppositely, and EndOfMonth must give the same date in
            // both, including 29 February in the leap year 2024.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                foreach (string name in new[] { "en-GB", "en-US" })
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
                    Assert.Equal(new DateTime(2024, 2, 29), DateOperations.EndOfMonth(new DateTime(2024, 2, 10)));
                    Assert.Equal(new DateTime(2024, 12, 31), DateOperations.EndOfMonth(new DateTime(2024, 12, 1)));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.True(DateOperations.checkDates(new DateTime(2024, 1, 1), new DateTime(2024, 1, 2)));
            Assert.False(DateOperations.checkDates(new DateTime(2024, 1, 2), new DateTime(2024, 1, 1)));
            // An end date of DateTime.MinValue is expected to pass even though it comes before the
            // start.
            Assert.True(DateOperations.checkDates(new DateTime(2024, 1, 2), DateTime.MinValue));
            Assert.Equal("05/03/2024", new DateTime(2024, 3, 5).ToString(DateTimeSettings.DateTimeFormats.ShortDatePattern));
            Assert.Equal(DayOfWeek.Monday, DateTimeSettings.DateTimeFormats.FirstDayOfWeek);

            string folder = Path.Combine(NewFolder(), "a", "b");
            Assert.True(DirectoryOperations.CheckFolderExists(folder));
            Assert.True(Directory.Exists(folder));
            Assert.False(DirectoryOperations.CheckFolderExists(null));

            Assert.Equal("C:\\data\\", StringOperations.AddFolderDivider("C:\\data"));
            Assert.Equal("C:\\data\\", StringOperations.AddFolderDivider("C:\\data\\"));

            string source = NewFolder();
            string target = NewFolder();
            File.WriteAllText(Path.Combine(source, "a.txt"), "a");
            FileSystemOperations.CopyFiles(target, new[] { source + "\\a.txt" });
            Assert.Equal("a", File.ReadAllText(Path.Combine(target, "a.txt")));
            Directory.CreateDirectory(Path.Combine(target, "sub"));
            // A folder holding a subfolder is expected to throw when deletion is not recursive,
            // and to go with everything in it when it is.
            Assert.ThrowsAny<IOException>(() => FileSystemOperations.DeleteFolders(new[] { target }, false));
            FileSystemOperations.DeleteFolders(new[] { target, source }, true);
            Assert.False(Directory.Exists(target) || Directory.Exists(source));
        }

        [Fact]
        public void ExceptionsKeepTheirMessages()
        {
            OspreyTransactionSprocException posting = new OspreyTransactionSprocException("PostFees", 3);
            Assert.Equal("SQL Posting Error.", posting.Message);
            Assert.Equal("PostFees", posting.procedureName);
            Assert.Equal(3, posting.intStatus);
            Assert.Equal("denied", new InternalSecurityException("denied").Message);
        }
    }
}
