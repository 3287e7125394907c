/*
 * Flat-scoring variant: every basket adds one point to the score and to the challenge. A swish
 * starts full burn at once with the fire flash and shake, with no multiplier build-up, while a
 * non-swish resets the perfect chain and burn. The direction flip, hoop replacement and timer
 * refill work as in the base OnScoring.
 */
using UnityEngine;

using DG.Tweening;

/// <summary>
/// Describes game hypertype : real time game
/// </summary>
public class NormalLikeWithoutMultGameMode : NormalLikeGameMode 
{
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

            // The colour comes from the inventory ball, not from any challenge special ball.
            UIManager.instance.FlashScreen(InventoryManager.instance.CurrentBallParameters.OnFireSwishColor);
            UIManager.instance.ShakeScreen();

            perfectChain++;
        } else {
            perfectChain = 0;

            currentBall.StopBurn();
            currentBall.StopSoftBurn();
        }

        UIManager.instance.SetChainPerfect(perfectChain);

        // Only on a swish is the +1 popup delayed 0.3 s.
        if(swish)
        {
            DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() => {
                UIManager.instance.ShowScorePlus(new Vector3(0, 4.6f, 0), 1);
            });
        } else {
            UIManager.instance.ShowScorePlus(new Vector3(0, 4.6f, 0), 1);
        }

        // increment score
        SetScore(score + 1);

        if(ChallengeManager.instance.CurrentChallenge.UseNormalGameTimer)
        {
            // update timer 
            SetTimer(timerStart);
            timerSpeedMultiplier = Mathf.Clamp(timerSpeedMultiplier + 0.1f, 0, 6.5f);

            UIManager.instance.ShowTimeOut(false);
        }

        ChallengeManager.instance.CurrentChallenge.AddPoints(1);
    }
}
