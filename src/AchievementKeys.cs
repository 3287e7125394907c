/// <summary>
/// Names the achievement counters; each name becomes part of its PlayerPrefs key.
/// </summary>
public enum AchievementKeys
{
    ChainedPerfect,
    Bounce
}
