/*
 * Copies effect template files out of a zip archive into a versioned application-data folder, and
 * packs persistent effect templates into a name-to-stream media dictionary. The folder path is
 * fixed once in the constructor, and the folder is created on import if it is absent.
 */
using Torverex.Contracts.Internal;
using System.IO;
using System;
using System.Collections.Generic;
using Ionic.Zip;

namespace SympholightCore.ShowManagement.Persistence.EffectTemplates
{
internal class EffectTemplateArchive
{
    public EffectTemplateArchive(IPathHelper pathHelper)
    {
        this._templateDirectory = pathHelper.GetPath(RootPathKind.AppDataPath, VersionedPath.Versioned, EffectTemplateArchive.TemplateDirectoryParts);
    }

    private static readonly string[] TemplateDirectoryParts = new string[]
    {
        A.OPS.K(168342)
    };

    public bool ImportTemplates(ZipFile archive)
    {
        if (!Directory.Exists(this._templateDirectory))
        {
            Directory.CreateDirectory(this._templateDirectory);
        }
        foreach (ZipEntry zipEntry in archive.Entries)
        {
            if (zipEntry.FileName.EndsWith(A.OPS.K(168318), StringComparison.Ordinal))
            {
                string fileName = EffectTemplateArchive.MakeValidFileName(zipEntry.FileName);
                string filePath = Path.Combine(this._templateDirectory, fileName);
                // An existing file is not overwritten, so among entries that sanitize to the same
                // name, the first one extracted wins and later ones are skipped.
                if (!File.Exists(filePath))
                {
                    using (FileStream fileStream = new FileInfo(filePath).Create())
                    {
                        zipEntry.Extract(fileStream);
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Replaces each character from Path.GetInvalidFileNameChars with a space. Because path
    /// separators are among them, an entry inside a zip folder lands as one flat file name.
    /// </summary>
    private static string MakeValidFileName(string fileName)
    {
        char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
        for (int i = 0; i < invalidFileNameChars.Length; i++)
        {
            fileName = fileName.Replace(invalidFileNameChars[i], ' ');
        }
        return fileName;
    }

    public void ExportTemplates(IEnumerable<PersistentEffectTemplate> effectTemplates, ref Dictionary<string, Stream> media)
    {
        foreach (PersistentEffectTemplate persistentEffectTemplate in effectTemplates)
        {
            MemoryStream memoryStream = new MemoryStream();
            persistentEffectTemplate.SaveToXml(memoryStream);
            // The stream is rewound so that a reader starts at the beginning of the XML; it is not
            // disposed here and stays in media.
            memoryStream.Seek(0L, SeekOrigin.Begin);
            string key = persistentEffectTemplate.Name + A.OPS.K(168318);
            int num = 1;
            // On a key clash, a counter starting at 1 is built into the key and raised until the
            // key is free, so templates with the same name are all stored.
            while (media.ContainsKey(key))
            {
                key = persistentEffectTemplate.Name + A.OPS.K(46892) + num.ToString() + A.OPS.K(168329);
                num++;
            }
            media.Add(key, memoryStream);
        }
    }

    private readonly string _templateDirectory;
}
}
