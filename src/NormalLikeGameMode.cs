/*
 * Runs a timed hoop game. InitMode resets counters, timer and ball choice from the current
 * challenge; GameStart spawns the ball, attaches the shared net collider to it and, 0.2 s later,
 * gives the first impulse and creates a hoop. Each press in Update pushes the ball, and OnScoring
 * swaps sides, replaces the hoop and adds 2^multiplier points. The timer drains only after the
 * first bounce; once it reaches zero, a ground touch calls GameOverOrContinue, which can offer one
 * rewarded-video continue before the challenge ends.
 */
using UnityEngine;

using DG.Tweening;

/// <summary>
/// Describes game hypertype : real time game
/// </summary>
public class NormalLikeGameMode : GameMode 
{
    /// <summary>
    /// Inspector-set scene values: the ball spawns at ballStartPosition on start and on continue,
    /// gets firstImpulseForce once after spawning, and impulseForce on every press.
    /// </summary>
    [System.Serializable]
    public class EditorReferences
    {
        [Header("Game")]
        public Transform ballStartPosition;
        public Vector2 firstImpulseForce;

        public Vector2 impulseForce;

        public Walls walls;
    }

    [SerializeField]
    public EditorReferences references = new EditorReferences();

    // THINGS STORED

    protected Ball currentBall;
    /// <summary>
    /// Set by CreateHoop; only GameOverOrContinue nulls it after removal, so other paths leave it
    /// pointing at the departing hoop until the next CreateHoop.
    /// </summary>
    protected Hoop currentHoop;

    protected int score = 0;
    /// <summary>
    /// Consecutive swishes capped at 3; a basket scores 2^multiplier, so 1, 2, 4 or 8 points.
    /// </summary>
    protected int multiplier = 0;
    /// <summary>
    /// Consecutive swishes without a cap; shown in the UI and kept as the ChainedPerfect
    /// achievement when it beats the stored value.
    /// </summary>
    protected int perfectChain = 0;

    #region DIRECTION
    /// <summary>
    /// Signs used as directions; also passed to Ball.UpdateBallDirection.
    /// </summary>
    public static int DIRECTION_LEFT = -1;
    public static int DIRECTION_RIGHT = 1;

    /// <summary>
    /// Side on which the next hoop spawns; flipped on every basket.
    /// </summary>
    protected int direction = DIRECTION_LEFT;
    #endregion

    /// <summary>
    /// Full timer value and the ceiling SetTimer clamps to; the timer refills to it on scoring
    /// (normal-timer challenges) and on continue.
    /// </summary>
    protected float timerStart = 10;
    /// <summary>
    /// Scales Time.deltaTime in UpdateTimer: 0 freezes the timer, and each basket adds 0.1 up to
    /// 6.5 in normal-timer challenges.
    /// </summary>
    protected float timerSpeedMultiplier = 1;
    protected float timer = 10;

    protected int scoreRequiredForTimer = 0;

    /// <summary>
    /// UpdateTimer counts down only once this is true: after the first press, or straight after a
    /// continue.
    /// </summary>
    protected bool hasBounce = false;
    protected bool hasGameStarted;
    protected bool isGameOver;
    protected bool isOvertime;
    /// <summary>
    /// Limits the continue offer to one per InitMode.
    /// </summary>
    protected bool isAskingRewardedVideo;

    private BallParameters currentBallParameters;

    public override void InitMode() 
    {
        // so hoopnetcollider  is not destroyed
        HoopsManager.instance.HoopNetCollider.transform.SetParent(null);

        // destroy ball if exists
        if(currentBall != null)
        {
            // The net collider is detached just above, so destroying the old ball leaves it
            // intact.
            GameObject.Destroy(currentBall.gameObject);
            currentBall = null;
        }

        // reset perfect chain
        perfectChain = 0;
        multiplier = 0;

        UIManager.instance.SetChainPerfect(perfectChain);

        // Three timer setups: the normal 10 s timer; a negative challenge Time, which freezes the
        // timer at int.MaxValue and hides its bar; or the challenge's own Time at normal speed.
        if(ChallengeManager.instance.CurrentChallenge.UseNormalGameTimer)
        {
            UIManager.instance.references.timerBarContainer.gameObject.SetActive(true);
            timerSpeedMultiplier = 1;
            timerStart = 10;
        } else if(ChallengeManager.instance.CurrentChallenge.Time < 0) {
            timerSpeedMultiplier = 0;
            UIManager.instance.references.timerBarContainer.gameObject.SetActive(false);
            timerStart = int.MaxValue;
        } else {
            timerSpeedMultiplier = 1;
            timerStart = ChallengeManager.instance.CurrentChallenge.Time;
            UIManager.instance.references.timerBarContainer.gameObject.SetActive(true);
        }

        // The positive value means SetTimer shows no timeout here.
        SetTimer(timerStart);

        SetScore(0);
        // The first hoop therefore spawns on the right.
        SetDirection(DIRECTION_RIGHT);

        isGameOver = false;
        hasGameStarted = false;
        hasBounce = false;
        isOvertime = false;
        isAskingRewardedVideo = false;

        // choose ball
        if(ChallengeManager.instance.CurrentChallenge.challengeSpecialBall != null)
        {
            // A challenge-specific ball takes precedence over the inventory ball.
            currentBallParameters = ChallengeManager.instance.CurrentChallenge.challengeSpecialBall;
        } else {
            currentBallParameters = InventoryManager.instance.CurrentBallParameters;
        }
    }

    /// <summary>
    /// Runs once per InitMode; later calls return at once through hasGameStarted.
    /// </summary>
    public override void GameStart() 
    {
        if(hasGameStarted)
            return;

        hasGameStarted = true;

        UIManager.instance.GameStart();

        // Spawn ball
        currentBall = GameObject.Instantiate(
            currentBallParameters.Prefab,
            references.ballStartPosition.position,
            references.ballStartPosition.rotation
        );

        SetDirection(DIRECTION_RIGHT);
        // The net collider follows the ball, reset to the ball's origin and unit scale.
        HoopsManager.instance.HoopNetCollider.transform.SetParent(currentBall.transform);
        HoopsManager.instance.HoopNetCollider.transform.localPosition = Vector3.zero;
        HoopsManager.instance.HoopNetCollider.transform.localScale = Vector3.one;

        // wait before starting
        DOTween.Sequence().AppendInterval(0.2f).AppendCallback(() => {
            // add ball first impulse
            currentBall.FirstImpulse(references.firstImpulseForce);

            // spawn a hoop
            CreateHoop();
        });
    }

    /// <summary>
    /// Leaves without the results flow: hoops are pooled back, the current hoop's tweens are killed
    /// before its exit slide starts, and the UI quits 0.5 s later.
    /// </summary>
    public override void GameExit()
    {
        if(isGameOver)
            return;

        hasGameStarted = false;
        isGameOver = true;

        UIManager.instance.InitBurn();
        // destroy all pending hoops
        HoopsManager.instance.ResetPool();
        
        if(currentHoop)
        {
            currentHoop.transform.DOKill();
            RemoveHoop(currentHoop);
        }

        if(currentBall != null)
        {
            currentBall.StopBurn();
            currentBall.StopSoftBurn();
        }

        DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() => {
            UIManager.instance.GameQuit();
        });
    }

    /// <summary>
    /// Ends the run with results: clears hoops and burn, shows the vignette and reports whether the
    /// challenge was met.
    /// </summary>
    public override void GameOver()
    {
        if(isGameOver)
            return;

        isGameOver = true;
        hasGameStarted = false;

        // destroy all pending hoops
        HoopsManager.instance.ResetPool();
        
        if(currentHoop)
            RemoveHoop(currentHoop);

        UIManager.instance.ShowTimeOut(false);

        if(currentBall)
        {
            currentBall.StopBurn();
            currentBall.StopSoftBurn();
        }

        UIManager.instance.Vignette(true);

        UIManager.instance.SetChainPerfect(0);

        UIManager.instance.ChallengeEnd(ChallengeManager.instance.CurrentChallenge.IsValid());
    }

    /// <summary>
    /// Restores the timer bar hidden in InitMode for negative-Time challenges, then destroys the
    /// ball and this mode object.
    /// </summary>
    public override void DestroyMode()
    {
        if(ChallengeManager.instance.CurrentChallenge.Time < 0)
        {
            UIManager.instance.references.timerBarContainer.gameObject.SetActive(true);
        }

        if(currentBall)
        {
            // so hoopnetcollider  is not destroyed
            HoopsManager.instance.HoopNetCollider.transform.SetParent(null);

            GameObject.Destroy(currentBall.gameObject);
        }

        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// The direction flips before the CreateHoop callback is queued, so the hoop created 0.3 s
    /// later appears on the other side.
    /// </summary>
    public override void OnScoring(Ball ball, Hoop hoop, bool swish)
    {
        if(isGameOver)
            return;

        // A ball still burning from earlier swishes sets the scored hoop on fire.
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

            // increment multiplier
            float tempSwishMult = Mathf.Clamp(multiplier + 1, 0, 3);
            // tempSwishMult previews the multiplier after this swish: from 1 it becomes 2, giving
            // a soft burn and the normal flash; from 2 or 3 it becomes 3, giving full burn, the
            // fire flash and a shake.
            if(tempSwishMult == 3)
            {
                currentBall.StartBurn();
            }
            if(tempSwishMult == 2)
            {
                // Soft burn
                currentBall.SoftBurn();
            }

            if(tempSwishMult == 3)
            {
                UIManager.instance.FlashScreen(currentBallParameters.OnFireSwishColor);
                UIManager.instance.ShakeScreen();
            } else {
                UIManager.instance.FlashScreen(currentBallParameters.NormalSwishColor);
            }


            perfectChain++;
        } else {
            // A non-swish resets the chain and multiplier, so this basket is worth 2^0 = 1 point.
            perfectChain = 0;
            multiplier = 0;

            currentBall.StopBurn();
            currentBall.StopSoftBurn();
        }

        UIManager.instance.SetChainPerfect(perfectChain);

        if(AchievementManager.instance.GetData(AchievementKeys.ChainedPerfect) < perfectChain)
        {
            AchievementManager.instance.SetPersistentData(AchievementKeys.ChainedPerfect, perfectChain);
        }

        // If the timer already ran out but the ball scored before landing, the timeout vignette is
        // removed, unless the multiplier before this basket was already 2 or 3.
        if(Mathf.Clamp(multiplier + 1, 0, 3) < 3 && timer < Mathf.Epsilon)
        {
            UIManager.instance.Vignette(false);
        }

        // Points use the updated multiplier: a non-swish scores 1, and swishes in a row score 2,
        // 4, then 8 from the third on.
        int tempMultiplier = 0;

        if(swish)
        {
            // increment multiplier
            tempMultiplier = multiplier;
            // The ShowPerfect flag is true only on the step from 2 to 3.
            multiplier = Mathf.Clamp(multiplier + 1, 0, 3);

            // Chain perfect feedback
            UIManager.instance.ShowPerfect(
                currentBall.transform.position, 
                multiplier, 
                (tempMultiplier == 2 && multiplier == 3)
            );

            // display score (with animation and all)
            DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() => {
                // multiplier is read when the callback runs, 0.3 s after scoring.
                UIManager.instance.ShowScorePlus(new Vector3(0, 4.6f, 0), (int) Mathf.Pow(2, multiplier));
            });
        } else {
            // display score (with animation and all)
            UIManager.instance.ShowScorePlus(new Vector3(0, 4.6f, 0), (int) Mathf.Pow(2, multiplier));
        }

        // increment score
        SetScore(score + (int) Mathf.Pow(2, multiplier));

        if(ChallengeManager.instance.CurrentChallenge.UseNormalGameTimer)
        {
            // update timer 
            SetTimer(timerStart);
            // Each basket refills the timer but drains it faster: after 55 baskets speed is 1 +
            // 5.5 = 6.5, so a 10 s bar lasts about 1.5 s.
            timerSpeedMultiplier = Mathf.Clamp(timerSpeedMultiplier + 0.1f, 0, 6.5f);

            UIManager.instance.ShowTimeOut(false);
        }

        // The challenge receives the same amount added to the score.
        ChallengeManager.instance.CurrentChallenge.AddPoints((int) Mathf.Pow(2, multiplier));
    }

    /// <summary>
    /// Ground touches while time remains are ignored.
    /// </summary>
    public override void OnTouchGround(Ball b) 
    {
        // the ball touched the ground (without a score, we should have touched a hoop before going back to ground level)
        if(timer <= 0)
        {
            GameOverOrContinue();
        }
    }

    /// <summary>
    /// After a continue (isOvertime) any second ending is final; otherwise a ready rewarded video
    /// is offered once, and repeat calls while the prompt is pending do nothing.
    /// </summary>
    public override void GameOverOrContinue()
    {
        if(isGameOver)
            return;
        
        if(isOvertime)
        {
            ChallengeManager.instance.ChallengeOver();
        } else if(!isAskingRewardedVideo) {
            isAskingRewardedVideo = true;
            if(AdManager.HasRewardedVideoReady())
            {
                // Detached so the ball can be destroyed if the video is accepted.
                HoopsManager.instance.HoopNetCollider.transform.SetParent(null);

                // remove right now the hope
                if(currentHoop)
                {
                    RemoveHoop(currentHoop);
                    currentHoop = null;
                }

                // ad is ready, ask for rewarded video
                UIManager.instance.ShowRewardedVideoPrompt();
            } else {
                ChallengeManager.instance.ChallengeOver();
            }
        }
        
    }

    /// <summary>
    /// Replaces the ball with a new one that takes the current direction, then relaunches and
    /// creates a hoop after 0.3 s.
    /// </summary>
    public override void OnAcceptRewardedVideo()
    {
        if(currentBall)
        {
            currentBall.StopBurn();
            currentBall.StopSoftBurn();

            GameObject.Destroy(currentBall.gameObject);
        }

        // Respawn ball
        currentBall = GameObject.Instantiate(
            currentBallParameters.Prefab, 
            references.ballStartPosition.position,
            references.ballStartPosition.rotation
        );
        currentBall.UpdateBallDirection(direction);
        HoopsManager.instance.HoopNetCollider.transform.SetParent(currentBall.transform);
        HoopsManager.instance.HoopNetCollider.transform.localPosition = Vector3.zero;
        HoopsManager.instance.HoopNetCollider.transform.localScale = Vector3.one;

        // remove right now the current hoop
        if(currentHoop)
        {
            RemoveHoop(currentHoop);
        }

        DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() => {
            // add an impulse once the ball is reset
            currentBall.FirstImpulse(references.firstImpulseForce);

            // spawn a hoop
            CreateHoop();
        });

        // Makes the next timeout final in GameOverOrContinue.
        isOvertime = true;

        // Slow the timer down
        if(ChallengeManager.instance.CurrentChallenge.UseNormalGameTimer)
        {
            // Halves the drain speed, never below 1: 4.0 becomes 2.0 and 1.5 becomes 1.
            timerSpeedMultiplier = Mathf.Clamp(timerSpeedMultiplier / 2, 1, 6.5f);
        }

        if(ChallengeManager.instance.CurrentChallenge.ResetOnContinue)
        {
            // Takes back from the challenge the points already given this run before zeroing the
            // score.
            ChallengeManager.instance.CurrentChallenge.AddPoints(-score);
            score = 0;
            SetScore(0);
        }

        // The timer starts draining at once from a full timerStart, without waiting for a press.
        hasBounce = true;
        scoreRequiredForTimer = score;
        SetTimer(timerStart);

        // Finally, hide the timeout text
        UIManager.instance.ShowTimeOut(false);
    }

    public override void OnDeclineRewardedVideo()
    {
        ChallengeManager.instance.ChallengeOver();
    }

    #region MONO_METHODS
    /// <summary>
    /// A press pushes the ball only while time remains, the pointer is not over UI, a ball exists
    /// and the game has started; each push counts toward the Bounce achievement.
    /// </summary>
    protected virtual void Update() 
    {
        UpdateTimer();

        if(timer > 0 && Input.GetMouseButtonDown(0) && 
            !GameManager.instance.IsPointerOverUIObject(Input.mousePosition) &&
            currentBall && hasGameStarted
        ) {
            hasBounce = true;
            currentBall.AddImpulse(references.impulseForce);

            AchievementManager.instance.IncrementPersistentData(AchievementKeys.Bounce, 1);
        }
    }

    protected virtual void UpdateTimer()
    {
        if(hasGameStarted && hasBounce)
        {
            SetTimer(timer - Time.deltaTime * timerSpeedMultiplier);
        }
    }
    #endregion

    #region UI_UPDATE
    public void SetScore(int s)
    {
        score = s;
        // update settings
        UIManager.instance.SetScore(s);
    }

    /// <summary>
    /// Timeout UI fires only on the step from positive to non-positive; e.g. timer 0.01 and t -0.02
    /// shows it and stores 0, and later calls with timer at 0 do not repeat it.
    /// </summary>
    protected void SetTimer(float t)
    {
        if(t <= 0.0f && timer > 0.0f)
        {
            UIManager.instance.ShowTimeOut(true);
            UIManager.instance.Vignette(true);
        }

        // Keeps timer within 0 to timerStart.
        timer = Mathf.Clamp(t, 0.0f, timerStart);
        UIManager.instance.SetTimer(timer, timerStart);
    }
    #endregion

    public void ChangeDirection()
    {
        if(direction == DIRECTION_LEFT)
        {
            SetDirection(DIRECTION_RIGHT);
        } else {
            SetDirection(DIRECTION_LEFT);
        }
    }

    /// <summary>
    /// Passes opposite flag pairs to Walls.EnableWalls by side and updates the ball's direction if
    /// a ball exists.
    /// </summary>
    public virtual void SetDirection(int d)
    {
        direction = d;

        if(direction == DIRECTION_LEFT)
        {
            references.walls.EnableWalls(true, false);
        } else {
            references.walls.EnableWalls(false, true);
        }

        if(currentBall)
            currentBall.UpdateBallDirection(direction);
    }

    #region HOOPS_METHOD
    /// <summary>
    /// Takes the pooled hoop for the current side, places it off-screen at x ±8.5 at a random
    /// height 0 to 5, and slides it to ±4.5 over 0.5 s; does nothing after game over, including
    /// queued calls that fire late.
    /// </summary>
    protected virtual void CreateHoop() 
    {
        if(isGameOver)
            return;

        // set the side of the new hoop
        bool left = (direction == DIRECTION_LEFT) ? true : false;

        // get the hoop
        var newHoop = (left) ? HoopsManager.instance.GetNextLeft() : HoopsManager.instance.GetNextRight();
        
        newHoop.gameObject.SetActive(true);

        // reset the hoop stat (physics, etc.)
        newHoop.ResetHoop();

        newHoop.transform.position = new Vector3(
                    (left) ? -8.5f : 8.5f,
                    Random.Range(0f, 5f),
                    0
                );

        newHoop.SetHoopCollider(HoopsManager.instance.HoopNetCollider);
        newHoop.transform.DOMoveX((left) ? -4.5f : 4.5f, 0.5f).SetEase(Ease.OutCirc);

        currentHoop = newHoop;

        newHoop.EnableColliders(true);
    }

    // Remove the given hoop
    protected virtual void RemoveHoop(Hoop hoop)
    {
        // The exit side comes from the hoop's current x sign; the hoop waits 0.5 s, slides to ±11
        // over 0.5 s, then returns to the pool 2 s later.
        bool left = (hoop.transform.position.x < 0) ? true : false;

        // set the hoop borders one way colliders
        hoop.DisableBorderCollider();

        // The net collider is removed at 0.7 s, in the middle of the exit slide, and again when
        // the slide ends.
        DOTween.Sequence().AppendInterval(0.7f).AppendCallback(() => 
        {
            hoop.RemoveHoopCollider();
        });

        // move it off Screen and disable it
        hoop.transform.DOMoveX(
            (left) ? -11 : 11,
            0.5f
        ).SetDelay(0.5f).OnComplete(() => 
        {
            // - Disable the hoop and colliders
            // - Move it back to the pool
            hoop.EnableColliders(false);
            hoop.RemoveHoopCollider();
            hoop.StopBurn();
            
            // Wait for hoop animation before freeing it from the pool
            DOTween.Sequence().AppendInterval(2).AppendCallback(() => {
                // Clearing IsHoopActive and deactivating the object hands the hoop back to the
                // pool.
                hoop.IsHoopActive = false;
                hoop.gameObject.SetActive(false);
            });
        });
    }
    #endregion
}
