/*
 * Copies matching entries from a zip archive into an effects folder, and serializes effect
 * templates into named in-memory streams for a caller-supplied file set. The folder path is
 * resolved once in the constructor and is the only state the two operations share. Extraction
 * writes files to disk, while AddTemplates only adds entries to the dictionary it is given.
 */
using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal;
using Ionic.Zip;
using SympholightCore.ShowManagement.Persistence.EffectTemplates;

namespace A
{
    
    internal class EffectTemplateArchive
    {
        private readonly string effectsPath;
        
        public EffectTemplateArchive(IPathHelper pathHelper)
        {
            // effectsFolders is a static field, so it is set before this constructor runs even
            // though it is declared below.
            this.effectsPath = pathHelper.GetPath(RootPathKind.Show, VersionedPath.Effects, effectsFolders);
        }

        private static readonly string[] effectsFolders = { EHC.H(155814) };

        public bool ExtractTemplates(ZipFile archive)
        {
            // Creating the folder first lets FileInfo.Create succeed for the first extracted
            // entry.
            if (!System.IO.Directory.Exists(this.effectsPath))
            {
                System.IO.Directory.CreateDirectory(this.effectsPath);
            }

            foreach (var entry in archive.Entries)
            {
                // Only entries whose names end with the EHC.H(155790) suffix are extracted,
                // compared ordinally and so case-sensitively; other entries are ignored.
                if (entry.FileName.EndsWith(EHC.H(155790), StringComparison.Ordinal))
                {
                    var file = SanitizeFileName(entry.FileName);
                    string filePath = System.IO.Path.Combine(this.effectsPath, file);
                    // A file that already exists under the cleaned name is kept, and the entry is
                    // not written.
                    if (!System.IO.File.Exists(filePath))
                    {
                        using (System.IO.FileStream stream = new System.IO.FileInfo(filePath).Create())
                        {
                            entry.Extract(stream);
                        }
                    }
                }
            }

            // Every path that completes returns true; failures surface only as exceptions.
            return true;
        }

        /// <summary>
        /// Each character that Path.GetInvalidFileNameChars reports is replaced with a space.
        /// Directory separators are in that set, so an entry named "dir/a" becomes "dir a" and
        /// lands directly in the effects folder.
        /// </summary>
        private static string SanitizeFileName(string fileName)
        {
            var chars = System.IO.Path.GetInvalidFileNameChars();
            for (int i = 0; i < chars.Length; i++)
            {
                fileName = fileName.Replace(chars[i], ' ');
            }

            return fileName;
        }

        public void AddTemplates(IEnumerable<PersistentEffectTemplate> templates, ref Dictionary<string, System.IO.Stream> files)
        {
            foreach (var template in templates)
            {
                var stream = new System.IO.MemoryStream();
                template.SaveToXml(stream);
                // The stream is rewound so a reader taking it from the dictionary gets the whole
                // XML; it stays open, and the dictionary's owner must dispose it.
                stream.Seek(0, System.IO.SeekOrigin.Begin);

                string fileName = template.Name + EHC.H(155790);

                // On a name clash, numbered names are tried from 1 upward until one is free: a
                // second template with the same name gets index 1, and a third gets index 2.
                int index = 1;
                while (files.ContainsKey(fileName))
                {
                    fileName = template.Name + EHC.H(24926) + index + EHC.H(155801);
                    ++index;
                }

                files.Add(fileName, stream);
            }
        }
    }
}
