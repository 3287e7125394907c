using UnityEngine;

public class ChallengeManager : MonoBehaviour
{
    public static ChallengeManager instance;

    public Challenge[] challenges;
    public int currentChallengeIndex;

    public Challenge CurrentChallenge
    {
        get { return challenges[currentChallengeIndex]; }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Ends the current run; the mode shows whether the challenge's goal was reached.
    /// </summary>
    public void ChallengeOver()
    {
        GameManager.instance.CurrentMode.GameOver();
    }
}
