/*
 * Defines the storage contract for save games and hands out one lazily created local-file
 * implementation shared through a static field. Its helpers fill in a default path before saving
 * and scan the listed saves for the newest header date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class SaveFile
{
    protected const string Extension = ".sav";
    private static SaveFile instanceCache;

    public struct Info
    {
        public SaveData.Header header;
        public int index;
        public string fullPath;
    }

    public abstract List<Info> GetAll();
    public abstract bool IsAnyAvailable();
    public abstract string GetNextFilename();
    public abstract IEnumerator Save(SaveDataContext context, Future<bool>.Owner result);
    public abstract SaveData.SupportResult Load(SaveDataContext context);
    public abstract SaveData.Header LoadHeader(string filePath);
    public abstract bool Delete(string filePath);

    public static SaveFile Get()
    {
        if (instanceCache == null)
        {
            // The instance is created on the first call and reused by every later call.
            instanceCache = Memory.New<SaveFileLocal>();
        }

        return instanceCache;
    }

    public IEnumerator SaveCurrentGame(SaveDataContext context, Future<bool>.Owner result)
    {
        if (string.IsNullOrEmpty(context.savePath))
        {
            // Writes the default path back into the context, so the caller can see where the save
            // went.
            context.savePath = GetNextFilename();
        }

        yield return Save(context, result);
    }

    public string GetLastSavePath()
    {
        var availableSaves = GetAll();
        var latest = DateTime.MinValue;
        string latestPath = null;
        for (int i = availableSaves.Count, l = 0; l < i; ++l)
        {
            var saveInfo = availableSaves[l];
            var date = DateTime.FromBinary(saveInfo.header.date);
            // The strict comparison keeps the first of several saves with equal dates; with no
            // saves the result is null.
            if (date > latest)
            {
                latest = date;
                latestPath = saveInfo.fullPath;
            }
        }

        return latestPath;
    }
}
