using System.IO;
using UnityEngine;

/// <summary>
/// The saved data, a JSON file each in Application.persistentDataPath. Each is read on first use
/// and again when that folder changes; a missing file gives new data.
/// </summary>
public static class DataSaveManager
{
    static string m_path;
    static PlayerSaveData m_playerSaveData;
    static DailyRewardData m_dailyRewardData;

    public static PlayerSaveData playerSaveData => Read(ref m_playerSaveData);
    public static DailyRewardData dailyRewardData => Read(ref m_dailyRewardData);

    public static void SavePlayerData()
    {
        Write(playerSaveData);
    }

    public static void SaveDailyRewardData()
    {
        dailyRewardData.m_EventClaim = Singleton<MainCanvas>.Instance.popupGameplay.m_EventClaim;
        Write(dailyRewardData);
    }

    static T Read<T>(ref T data) where T : class, new()
    {
        if (m_path != Application.persistentDataPath)
        {
            m_path = Application.persistentDataPath;
            m_playerSaveData = null;
            m_dailyRewardData = null;
        }
        string path = Path.Combine(m_path, typeof(T).Name + ".json");
        return data ??= File.Exists(path) ? JsonUtility.FromJson<T>(File.ReadAllText(path)) : new T();
    }

    static void Write(object data)
    {
        File.WriteAllText(Path.Combine(m_path, data.GetType().Name + ".json"), JsonUtility.ToJson(data));
    }
}
