/*
 * Stores save games as ".sav" files in a "saves" folder under the persistent data path. Listing
 * opens each file's header and keeps only the supported ones. Saving streams the game into a file
 * opened for exclusive write. Loading, header reads and deletion each open or remove one path and
 * log only the exception types they catch.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SaveFileLocal : SaveFile
{
    private const string SaveFolder = "saves";
    private const string SearchPattern = "*" + Extension;

    public SaveFileLocal() { }

    private static FileInfo[] GetAllSaveFiles()
    {
        var savesDirectory = Path.Combine(Application.persistentDataPath, SaveFolder);
        var savesInfo = new DirectoryInfo(savesDirectory);

        if (!savesInfo.Exists)
        {
            savesInfo.Create();
        }

        return savesInfo.GetFiles(SearchPattern, SearchOption.TopDirectoryOnly);
    }

    public override List<Info> GetAll()
    {
        var files = GetAllSaveFiles();

        int fileCount = files.Length;
        var availableSaves = new List<Info>(fileCount);
        for (int i = 0; i < fileCount; ++i)
        {
            var file = files[i];
            // A three-letter pattern such as *.sav can also match names like x.save on Windows, so
            // the exact extension is compared again here, and this comparison is case-sensitive.
            if (file.Extension != Extension)
                continue;

            var header = LoadHeader(file.FullName);
            if (SaveData.IsSupported(header) != SaveData.SupportResult.Supported)
                continue;

            int index;
            // A numeric file name is taken as a one-based slot, so "3.sav" gives index 2; any
            // other name falls back to the file's position in the directory listing.
            if (int.TryParse(Path.GetFileNameWithoutExtension(file.FullName), out index))
                --index;
            else
                index = i;

            availableSaves.Add(new Info()
            {
                header = header,
                index = index,
                fullPath = file.FullName
            });
        }

        return availableSaves;
    }

    public override bool IsAnyAvailable()
    {
        var files = GetAllSaveFiles();

        int length = files.Length;
        for (int i = 0; i < length; ++i)
        {
            var file = files[i];
            if (file.Extension != Extension)
                continue;

            var header = LoadHeader(file.FullName);
            if (SaveData.IsSupported(header) != SaveData.SupportResult.Supported)
                continue;

            return true;
        }

        return false;
    }

    public override string GetNextFilename()
    {
        var path = Path.Combine(Application.persistentDataPath, SaveFolder);
        // Every call returns the same path, so each save written through it replaces the previous
        // file of that name.
        var filename = string.Format("{0}{1}", "Crest", Extension);
        return System.IO.Path.Combine(path, filename);
    }

    public override System.Collections.IEnumerator Save(SaveDataContext context, Future<bool>.Owner result)
    {
        Stream file = null;
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(context.savePath));
            // FileMode.Create truncates an existing file, and only a FileNotFoundException is
            // caught here; other open failures propagate out of the coroutine.
            file = File.Open(context.savePath, FileMode.Create, FileAccess.Write, FileShare.None);
        }
        catch (FileNotFoundException e)
        {
            Debug.LogException(e);
            result.SetValue(false);
            yield break;
        }

        // The stream stays open while SaveData.Save runs as a nested coroutine and is disposed
        // only after it completes.
        yield return SaveData.Save(file, context, result);

        file.Dispose();
    }

    public override SaveData.SupportResult Load(SaveDataContext context)
    {
        try
        {
            using (var file = File.Open(context.savePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return SaveData.Load(file, context);
            }
        }
        catch (FileNotFoundException e)
        {
            Debug.LogException(e);
        }

        return SaveData.SupportResult.FailedToLoad;
    }

    public override SaveData.Header LoadHeader(string filePath)
    {
        try
        {
            using (var file = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return SaveData.LoadHeader(file);
            }
        }
        catch (FileNotFoundException e)
        {
            Debug.LogException(e);
        }

        return null;
    }

    public override bool Delete(string filePath)
    {
        try
        {
            // File.Delete does not throw for a missing file, so a nonexistent file inside an
            // existing folder still returns true.
            File.Delete(filePath);
            return true;
        }
        catch (DirectoryNotFoundException e)
        {
            Debug.LogException(e);
        }
        catch (IOException e)
        {
            Debug.LogException(e);
        }

        return false;
    }
}
