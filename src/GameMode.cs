using UnityEngine;

/// <summary>
/// The rules of a challenge. GameManager creates one for each run and calls InitMode; taps, the
/// hoops, the ground and the UI's buttons reach the rest.
/// </summary>
public abstract class GameMode : MonoBehaviour
{
    public abstract void InitMode();

    public abstract void GameStart();

    public abstract void GameExit();

    public abstract void GameOver();

    public abstract void DestroyMode();

    public abstract void OnScoring(Ball ball, Hoop hoop, bool swish);

    public abstract void OnTouchGround(Ball ball);

    /// <summary>
    /// A mode without a continue ends the challenge at once.
    /// </summary>
    public virtual void GameOverOrContinue()
    {
        ChallengeManager.instance.ChallengeOver();
    }

    public virtual void OnAcceptRewardedVideo()
    {
    }

    public virtual void OnDeclineRewardedVideo()
    {
        ChallengeManager.instance.ChallengeOver();
    }
}
