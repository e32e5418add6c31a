// Stand-in for CRI ADX2 (CRIWARE Unity plug-in): plays nothing aloud; holds the cue sheets added, the category volumes set and whether each source is playing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CriAtom : MonoBehaviour
{
    private static readonly List<CriAtomCueSheet> sheets = new List<CriAtomCueSheet>();
    private static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

    public CriAtomCueSheet[] cueSheets
    {
        get { return sheets.ToArray(); }
    }

    // A sheet added again under the same name replaces the earlier one.
    public static CriAtomCueSheet AddCueSheet(string name, string acbFile, string awbFile, object binder = null)
    {
        RemoveCueSheet(name);
        var sheet = new CriAtomCueSheet(name);
        sheets.Add(sheet);
        return sheet;
    }

    public static void RemoveCueSheet(string name)
    {
        sheets.RemoveAll(s => s.name == name);
    }

    public static CriAtomCueSheet GetCueSheet(string name)
    {
        return sheets.FirstOrDefault(s => s.name == name);
    }

    public static CriAtomExAcb GetAcb(string cueSheetName)
    {
        var sheet = GetCueSheet(cueSheetName);
        return sheet == null ? null : sheet.acb;
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        categoryVolumes[name] = volume;
    }

    public static float GetCategoryVolume(string name)
    {
        float volume;
        return categoryVolumes.TryGetValue(name, out volume) ? volume : 1f;
    }
}

public class CriAtomCueSheet
{
    internal CriAtomCueSheet(string name)
    {
        this.name = name;
        acb = new CriAtomExAcb();
    }

    public string name;

    internal CriAtomExAcb acb { get; }

    // Nothing is read from the file, so a sheet is never loading.
    public bool IsLoading
    {
        get { return false; }
    }
}

public class CriAtomEx
{
    public struct CueInfo
    {
        public int id;
        public string name;
        public ushort priority;
        public ushort[] categories;
    }

    public static void RegisterAcf(object binder, string acfPath)
    {
    }

    public static void UnregisterAcf()
    {
    }
}

public class CriAtomExAcb
{
    // No cue is read from the ACB file.
    public CriAtomEx.CueInfo[] GetCueInfoList()
    {
        return new CriAtomEx.CueInfo[0];
    }
}

public class CriAtomExAcfDebug
{
    public struct CategoryInfo
    {
        public string name;
        public uint groupNo;
        public uint id;
    }

    // No category is read from the ACF file.
    public static int GetNumCategories()
    {
        return 0;
    }

    public static bool GetCategoryInfoByIndex(ushort index, ref CategoryInfo info)
    {
        return false;
    }
}

public class CriAtomExPlayer
{
    public void AttachFader()
    {
    }

    public void SetFadeInTime(int ms)
    {
    }

    public void SetFadeOutTime(int ms)
    {
    }
}

public class CriAtomSource : MonoBehaviour
{
    public enum Status
    {
        Stop,
        Playing,
        PlayEnd
    }

    public string cueSheet { get; set; }
    public bool loop { get; set; }
    public bool playOnStart { get; set; }
    public CriAtomExPlayer player { get; } = new CriAtomExPlayer();
    public Status status { get; private set; }
    public long time
    {
        get { return 0; }
    }

    // A cue has no length here: a looping source plays until stopped, any other ends at once.
    public void Play(int cueId)
    {
        status = loop ? Status.Playing : Status.PlayEnd;
    }

    public void Play(string cueName)
    {
        status = loop ? Status.Playing : Status.PlayEnd;
    }

    public void Stop()
    {
        status = Status.Stop;
    }

    public void Pause(bool sw)
    {
    }
}
