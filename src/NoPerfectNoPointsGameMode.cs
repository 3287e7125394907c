/*
 * Only swishes earn points: each basket flips the direction, queues the next hoop 0.3 s later and
 * sends the scored hoop away, but just a swish adds one to the score and to the challenge. No
 * perfect chain is kept and the timer is never refilled here.
 */
using UnityEngine;

using DG.Tweening;

/// <summary>
/// Describes game hypertype : real time game
/// </summary>
public class NoPerfectNoPointsGameMode : NormalLikeWithoutMultGameMode {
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
            SetScore(score + 1);
        } else {
            // A plain basket clears both burn levels and scores nothing.
            currentBall.StopBurn();
            currentBall.StopSoftBurn();
        }
    }
}
