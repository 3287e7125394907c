/*
 * Keeps integer achievement counters in PlayerPrefs under "Achievement." plus the key name, e.g.
 * "Achievement.Bounce". A missing key reads as 0, and every write saves at once.
 */
using UnityEngine;

/// <summary>
/// Achievement counters, kept in PlayerPrefs.
/// </summary>
public class AchievementManager : MonoBehaviour
{
    public static AchievementManager instance;

    void Awake()
    {
        instance = this;
    }

    public int GetData(AchievementKeys key)
    {
        return PlayerPrefs.GetInt("Achievement." + key, 0);
    }

    public void SetPersistentData(AchievementKeys key, int value)
    {
        PlayerPrefs.SetInt("Achievement." + key, value);
        PlayerPrefs.Save();
    }

    public void IncrementPersistentData(AchievementKeys key, int amount)
    {
        SetPersistentData(key, GetData(key) + amount);
    }
}
