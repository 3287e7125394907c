/*
 * A non-swish basket counts as failure and goes to GameOverOrContinue, which can still allow one
 * continue; a swish burns the ball and adds a challenge point. Nothing here refills the timer or
 * tracks a chain.
 */
using UnityEngine;

using DG.Tweening;

/// <summary>
/// Describes game hypertype : real time game
/// </summary>
public class PerfectOrDieGameMode : NormalLikeWithoutMultGameMode {
    public override void OnScoring(Ball ball, Hoop hoop, bool swish)
    {
        if(isGameOver)
            return;

        if(currentBall.IsBurning)
            hoop.Burn();

        // change direction
        ChangeDirection();

        // wait for ball to fall
        DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() => {
            // spawn new hoop
            CreateHoop();
        });

        RemoveHoop(hoop);

        if(swish)
        {
            hoop.Swish();

            currentBall.StartBurn();

            UIManager.instance.FlashScreen(InventoryManager.instance.CurrentBallParameters.OnFireSwishColor);
            UIManager.instance.ShakeScreen();

            ChallengeManager.instance.CurrentChallenge.AddPoints(1);
        } else {
            currentBall.StopBurn();
            currentBall.StopSoftBurn();

            // After this call returns, the score still gains one.
            GameOverOrContinue();
        }

        // increment score
        SetScore(score + 1);
    }
}
