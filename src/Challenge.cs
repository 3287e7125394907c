/// <summary>
/// A challenge: its mode, its goal of points in one run, and its timer. With UseNormalGameTimer
/// off, a negative Time means no timer and any other Time a fixed one.
/// </summary>
[System.Serializable]
public class Challenge
{
    public GameMode mode;
    public int goal;
    public float Time = 10;
    public bool UseNormalGameTimer = true;
    public bool ResetOnContinue;
    public BallParameters challengeSpecialBall;

    [System.NonSerialized]
    private int points;

    public void ResetPoints()
    {
        points = 0;
    }

    public void AddPoints(int p)
    {
        points += p;
    }

    public bool IsValid()
    {
        return points >= goal;
    }
}
