// Stand-in for ZipStorer (a single-file zip library), reading only: the members src/InstallUpdates.cs uses,
// with the work handed to System.IO.Compression.ZipArchive. A file that is not a zip throws
// InvalidDataException from Open; entry data that does not inflate to its size throws from
// ExtractFile (net48's ZipArchiveEntry has no CRC to check).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace SolvoRix
{
    public class ZipStorer
    {
        public class ZipFileEntry
        {
            public string FilenameInZip;
            internal ZipArchiveEntry Entry;

            public override string ToString() { return FilenameInZip; }
        }

        private ZipArchive Archive;

        public static ZipStorer Open(string filename, FileAccess access)
        {
            if (access != FileAccess.Read)
                throw new NotSupportedException("ZipStorer stand-in only reads");
            FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            try
            {
                return new ZipStorer { Archive = new ZipArchive(stream, ZipArchiveMode.Read) };
            }
            catch
            {
                stream.Dispose();
                throw;
            }
        }

        public List<ZipFileEntry> ReadCentralDir()
        {
            List<ZipFileEntry> entries = new List<ZipFileEntry>();
            foreach (ZipArchiveEntry entry in Archive.Entries)
                entries.Add(new ZipFileEntry { FilenameInZip = entry.FullName, Entry = entry });
            return entries;
        }

        // Writes the entry to filename, creating its folder; a folder entry only creates the folder.
        public bool ExtractFile(ZipFileEntry entry, string filename)
        {
            if (entry.FilenameInZip.EndsWith("/"))
            {
                Directory.CreateDirectory(filename);
                return true;
            }
            string folder = Path.GetDirectoryName(filename);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            using (Stream input = entry.Entry.Open())
            using (FileStream output = new FileStream(filename, FileMode.Create, FileAccess.Write))
            {
                input.CopyTo(output);
                if (output.Length != entry.Entry.Length)
                    throw new InvalidDataException("Zip entry " + entry.FilenameInZip + " is damaged");
            }
            return true;
        }

        public void Close()
        {
            Archive.Dispose();
        }
    }
}
