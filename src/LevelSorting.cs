/*
 * Holds an ordered list of levels, each pairing a scene name with a display name, as a
 * ScriptableObject asset reached through a lazily loaded static Instance. Lookups scan the list in
 * order, so list position is the level index, and the first entry with a matching scene name wins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "LevelSorting", menuName = "Settings/LevelSorting", order = 1)]
public class LevelSorting : ScriptableObject
{
    [Serializable]
    public class LevelData
    {
        public string sceneName;
        public string displayName;
    }

    [SerializeField]
    private List<LevelData> levels = new List<LevelData>();

    private static LevelSorting _instance;

    public static LevelSorting Instance
    {
        get
        {
            if (_instance == null)
            {
                // Loads the asset named LevelSorting from a Resources folder on first access; if
                // that fails, _instance stays null, so each later access tries again and logs
                // again.
                _instance = Resources.Load<LevelSorting>("LevelSorting");
                if (_instance == null)
                {
                    Debug.LogError("LevelSorting asset not found! Did you create it in a Resources folder?");
                }
            }
            return _instance;
        }
    }

    // Get the display name for a level by its scene name
    public string GetDisplayName(string sceneName)
    {
        foreach (var level in levels)
        {
            if (level.sceneName == sceneName)
                return level.displayName;
        }
        // Returned for a scene name with no entry; the null that GetLevelNameAt gives for an
        // out-of-range index also lands here unless an entry has a null scene name.
        return "Unknown Level";
    }

    // Get the level index (position) for a scene
    public int GetLevelIndex(string sceneName)
    {
        for (int i = 0; i < levels.Count; i++)
        {
            if (levels[i].sceneName == sceneName)
                return i;
        }
        // -1 means no entry has that scene name.
        return -1;
    }

    public int GetLevelCount()
    {
        return levels.Count;
    }

    // Get all scene names
    public List<string> GetAllSceneNames()
    {
        List<string> names = new List<string>();
        foreach (var level in levels)
        {
            names.Add(level.sceneName);
        }
        return names;
    }

    // Get all display names
    public List<string> GetAllDisplayNames()
    {
        List<string> names = new List<string>();
        foreach (var level in levels)
        {
            names.Add(level.displayName);
        }
        return names;
    }

    public string GetLevelNameAt(int index)
    {
        if (index >= 0 && index < levels.Count)
        {
            return levels[index].sceneName;
        }
        return null;
    }
}
