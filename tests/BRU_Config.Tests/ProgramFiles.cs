/*
 * Finds the built program's files from AssemblyMetadata attributes on the test assembly:
 * ProgramFolder and Configuration. Source points into the project folder and Intermediate into
 * obj/<Configuration>/net48. ResourceKeys lists the keys of the resource embedded in Welreren.exe
 * by reading the file's metadata, without loading the exe.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Resources;

namespace BRU_Config.Tests
{
    /// <summary>
    /// The built program's files: the test project builds it first and learns where it lies.
    /// </summary>
    static class ProgramFiles
    {
        static string Metadata(string key)
        {
            // Single throws if no attribute, or more than one, has the key.
            return typeof(ProgramFiles).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == key).Value;
        }

        public static string Source(string relative)
        {
            return Path.Combine(Metadata("ProgramFolder"), relative);
        }

        /// <summary>
        /// The markup compiler's output for the program's XAML.
        /// </summary>
        public static string Intermediate(string relative)
        {
            return Path.Combine(Metadata("ProgramFolder"), "obj", Metadata("Configuration"), "net48", relative);
        }

        /// <summary>
        /// The keys of Welreren.g.resources, embedded in Welreren.exe.
        /// </summary>
        public static HashSet<string> ResourceKeys()
        {
            string exe = Path.Combine(Metadata("ProgramFolder"), "bin", Metadata("Configuration"), "net48", "Welreren.exe");
            // PEReader only reads the file's bytes, so the net48 exe is never loaded into the test
            // process.
            using (var pe = new PEReader(File.OpenRead(exe)))
            {
                var md = pe.GetMetadataReader();
                // Single throws if the exe holds no resource of that name.
                var resource = md.ManifestResources.Select(md.GetManifestResource).Single(r => md.GetString(r.Name) == "Welreren.g.resources");
                // Manifest resources lie in the CLI header's resources directory, which is located
                // through its relative virtual address.
                var section = pe.GetSectionData(pe.PEHeaders.CorHeader.ResourcesDirectory.RelativeVirtualAddress).GetContent();
                // Offset counts from the start of that directory. Each resource there begins with
                // a four-byte length, so offset 0 and length 1000 mean the data is bytes 4..1003.
                int offset = (int)resource.Offset;
                int length = BitConverter.ToInt32(section.AsSpan(offset, 4));
                var keys = new HashSet<string>();
                // The slice is copied into a MemoryStream, because ResourceReader needs a stream.
                using (var reader = new ResourceReader(new MemoryStream(section.AsSpan(offset + 4, length).ToArray())))
                {
                    foreach (DictionaryEntry entry in reader)
                        keys.Add((string)entry.Key);
                }
                return keys;
            }
        }
    }
}
