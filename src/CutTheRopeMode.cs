/*
 * Runs a swing-and-release shooting mode. The ball hangs below a pivot that a tween rocks back and
 * forth, and a tap cuts it loose to fly on with its own motion toward a hoop on one side. InitMode
 * resets state, and GameStart spawns the first ball and hoop. Each score flips the side, slides
 * the old hoop out, brings a new one in and replaces the ball. The shared hoop-net collider rides
 * on whichever ball is current and is detached before that ball is destroyed. A ground contact
 * leads to GameOverOrContinue, which can offer one rewarded video before the challenge ends.
 */
using UnityEngine;
using DG.Tweening;

public class CutTheRopeMode : GameMode
{
    //  ENUMS
    public static int DIRECTION_LEFT = -1;
    public static int DIRECTION_RIGHT = 1;

    [System.Serializable]
    public class EditorReferences
    {
        [Header ("Game")]
        public Transform ballStartPosition;
        public Vector2 firstImpulseForce;
        public Vector2 impulseForce;
        public Walls walls;
        public Transform ropeUp;
        public Transform ropeDown;
        public GameObject help;
    }

    /// <summary>
    /// Null from a score or ground contact until the next CreateBall; OnScoring, OnTouchGround and
    /// Update all treat null as no ball in play.
    /// </summary>
    protected Ball currentBall;
    protected Hoop currentHoop;
    protected int score;
    protected bool hasGameStarted;
    protected bool isGameOver;
    private BallParameters currentBallParameters;
    /// <summary>
    /// Holds DIRECTION_LEFT or DIRECTION_RIGHT and picks the side for the next hoop and which walls
    /// are on; InitMode sets it to right before play.
    /// </summary>
    protected int direction = DIRECTION_LEFT;
    private Tween pendulumTween;
    /// <summary>
    /// Ball position stored at the end of each Update; ReleaseBall compares it with the current
    /// position to find the swing's direction of travel.
    /// </summary>
    private Vector3 previousBallPosition;

    [SerializeField]
    public EditorReferences references = new EditorReferences ();

    /// <summary>
    /// Set once a rewarded video is accepted; after that a ground contact ends the challenge with
    /// no second offer.
    /// </summary>
    protected bool isOvertime;
    /// <summary>
    /// Set on the first GameOverOrContinue outside overtime, so the offer is made at most once per
    /// InitMode.
    /// </summary>
    protected bool isAskingRewardedVideo;

    public override void InitMode()
    {
        // Detached first so that destroying a leftover ball below does not take the shared net
        // collider with it, since Unity destroys children along with their parent.
        HoopsManager.instance.HoopNetCollider.transform.SetParent(null);

        if (currentBall != null)
        {
            Destroy(currentBall.gameObject);
            currentBall = null;
        }

        UIManager.instance.SetChainPerfect(0);
        UIManager.instance.references.timerBarContainer.gameObject.SetActive(false);

        SetScore(0);
        // Play begins with the first hoop coming in from the right.
        SetDirection(DIRECTION_RIGHT);
        hasGameStarted = false;
        isGameOver = false;
        isOvertime = false;
        isAskingRewardedVideo = false;

        currentBallParameters = InventoryManager.instance.CurrentBallParameters;
        references.help.SetActive(true);
    }

    public override void GameStart()
    {
        // Repeated calls are ignored until the flag is cleared again.
        if (hasGameStarted)
            return;

        hasGameStarted = true;
        UIManager.instance.GameStart();

        CreateBall();
        CreateHoop();
    }

    public override void GameExit()
    {
        // GameExit and GameOver share this flag, so only the first of them to run does any work.
        if (isGameOver)
            return;

        hasGameStarted = false;
        isGameOver = true;

        UIManager.instance.InitBurn();

        HoopsManager.instance.ResetPool();
        if (currentHoop)
        {
            // Stops the hoop's entry slide so it cannot fight the exit slide that RemoveHoop
            // starts.
            currentHoop.transform.DOKill(false);
            RemoveHoop(currentHoop);
        }

        if (currentBall != null)
        {
            currentBall.StopBurn();
            currentBall.StopSoftBurn();
        }

        // The UI quits half a second later, while the hoop slides out.
        DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
        {
            UIManager.instance.GameQuit();
        });
    }

    public override void GameOver()
    {
        if (isGameOver)
            return;

        isGameOver = true;
        hasGameStarted = false;

        HoopsManager.instance.ResetPool();

        if(currentHoop)
            RemoveHoop(currentHoop);

        UIManager.instance.ShowTimeOut(false);
        UIManager.instance.Vignette(true);
        UIManager.instance.SetChainPerfect(0);

        // The challenge's IsValid result is passed on to the end screen.
        UIManager.instance.ChallengeEnd(ChallengeManager.instance.CurrentChallenge.IsValid());
    }

    public override void DestroyMode()
    {
        // InitMode hides the timer bar; here it is shown again only when the challenge time is
        // negative.
        if(ChallengeManager.instance.CurrentChallenge.Time < 0)
            UIManager.instance.references.timerBarContainer.gameObject.SetActive(true);

        if (currentBall)
        {
            // Detached before the destroy so the shared collider outlives the ball.
            HoopsManager.instance.HoopNetCollider.transform.SetParent(null);
            currentBall.StopBurn();
            currentBall.StopSoftBurn();
            Destroy(currentBall.gameObject);
        }

        Destroy(this.gameObject);
    }

    //  OTHER METHODS

    public void CreateBall()
    {
        if (isGameOver)
            return;

        // The pivot is reset to upright so every ball starts hanging straight below it.
        references.ballStartPosition.rotation = Quaternion.identity;
        // The ball is made a child of the pivot, 3 units below it, so rotating the pivot swings it
        // like a pendulum.
        currentBall = Instantiate(currentBallParameters.Prefab, references.ballStartPosition.position + Vector3.down * 3f, references.ballStartPosition.rotation, references.ballStartPosition);
        // Kinematic so physics does not pull it off the swing; ReleaseBall switches it to dynamic.
        currentBall.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;

        currentBall.UpdateBallDirection(direction);

        // Any shrink left from the last release is killed, and both ropes are restored to full
        // length.
        references.ropeUp.DOKill(false);
        references.ropeUp.localScale = new Vector3(0.1f, 1.5f, 0);
        references.ropeDown.DOKill(false);
        references.ropeDown.localScale = new Vector3(0.1f, 1.5f, 0);

        // The net collider follows the new ball.
        HoopsManager.instance.HoopNetCollider.transform.SetParent(currentBall.transform);
        HoopsManager.instance.HoopNetCollider.transform.localPosition = Vector3.zero;
        HoopsManager.instance.HoopNetCollider.transform.localScale = Vector3.one;

        // First swing goes from rest to -50 degrees in 0.5 s. Then it loops -50 to +50 to -50, 1 s
        // per half, with no end until ReleaseBall kills it, or kills the first swing before then.
        pendulumTween = references.ballStartPosition.DORotate(new Vector3(0, 0, -50f), 0.5f).SetEase(Ease.OutSine).OnComplete(() =>
        {
            pendulumTween = DOTween.Sequence()
                .Append(references.ballStartPosition.DORotate(new Vector3(0, 0, 50f), 1f).SetEase(Ease.InOutSine))
                .Append(references.ballStartPosition.DORotate(new Vector3(0, 0, -50f), 1f).SetEase(Ease.InOutSine))
                .SetLoops(-1, LoopType.Restart);
        });
    }

    public override void OnScoring(Ball b, Hoop h, bool swish)
    {
        if (isGameOver)
            return;

        // A null ball means this ball has already scored or fallen, so late calls are ignored.
        if (!currentBall)
            return;

        if (currentBall.IsBurning)
        {
            h.Burn();
        }

        // Flipping first makes the delayed CreateHoop spawn on the other side, e.g. a score on the
        // right brings the next hoop in from the left.
        ChangeDirection();

        DOTween.Sequence().AppendInterval(0.3f).AppendCallback(CreateHoop);
        RemoveHoop(h);

        if(swish) h.Swish();

        // A swish shows its +1 after 0.3 s; a plain score shows it at once.
        if(swish)
            DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() => UIManager.instance.ShowScorePlus(new Vector3(0, 4.6f, 0), 1));
        else
            UIManager.instance.ShowScorePlus(new Vector3(0, 4.6f, 0), 1);

        SetScore(score + 1);
        ChallengeManager.instance.CurrentChallenge.AddPoints(1);

        Ball ballToRemove = currentBall;
        ballToRemove.StopBurn();
        // Cleared now so no second score or ground contact from this ball counts while it shrinks.
        currentBall = null;

        // After 0.5 s the ball shrinks over 0.2 s, and only then does the next ball appear. The
        // collider is detached before the destroy, so if CreateBall returns early because the game
        // ended, the collider is not destroyed with the old ball.
        DOTween.Sequence().AppendInterval(0.5f).Append(ballToRemove.transform.DOScale(0, 0.2f)).AppendCallback(() =>
        {
            HoopsManager.instance.HoopNetCollider.transform.SetParent(null);
            CreateBall();
            Destroy(ballToRemove.gameObject);
        });
    }

    public override void OnTouchGround(Ball b)
    {
        // Ground contacts from a ball that is no longer current, such as one that has already
        // scored, are ignored.
        if (b != currentBall)
            return;

        Ball ballToRemove = currentBall;
        currentBall.StopBurn();
        currentBall.StopSoftBurn();
        currentBall = null;

        // Detached right away, since no new ball takes the collider on this path.
        HoopsManager.instance.HoopNetCollider.transform.SetParent(null);

        // The challenge is ended or continued only after the 0.7 s shrink finishes.
        DOTween.Sequence().AppendInterval(0.5f).Append(ballToRemove.transform.DOScale(0, 0.2f)).AppendCallback(() =>
        {
            Destroy(ballToRemove.gameObject);
            GameOverOrContinue();
        });
    }

    private void Update()
    {
        // A click over UI is ignored, and a click before GameStart or with no ball does nothing.
        if (Input.GetMouseButtonDown(0) && !GameManager.instance.IsPointerOverUIObject(Input.mousePosition))
        {
            if (currentBall && hasGameStarted)
            {
                ReleaseBall();
            }
        }

        if (currentBall)
        {
            // Stored after the click check, so on a click frame ReleaseBall still sees the
            // position from the previous Update.
            previousBallPosition = currentBall.transform.position;
        }
    }

    public void ReleaseBall()
    {
        // Only a hanging ball can be released; further taps on a flying ball do nothing.
        if (currentBall.references.rigid2d.bodyType == RigidbodyType2D.Dynamic)
            return;

        pendulumTween.Kill(false);
        currentBall.references.rigid2d.bodyType = RigidbodyType2D.Dynamic;
        // Unparented so the pivot's rotation no longer moves it.
        currentBall.transform.SetParent(null);

        // The last frame's movement roughly follows the swing's tangent. E.g. moving from (0,-3)
        // to (0.3,-2.9) gives about (0.95,0.32), so the impulse below is about (9.5,3.2). If the
        // ball did not move, the vector is zero and no impulse is added.
        Vector3 impulseDir = (currentBall.transform.position - previousBallPosition).normalized;

        currentBall.references.rigid2d.AddForce(impulseDir * 10, ForceMode2D.Impulse);

        // Both ropes shrink to zero height over 0.1 s to show the cut.
        references.ropeUp.DOScaleY(0, 0.1f);
        references.ropeDown.DOScaleY(0, 0.1f);

        if (references.help.activeSelf)
        {
            references.help.SetActive(false);
        }
    }

    public void SetScore(int s)
    {
        score = s;
        UIManager.instance.SetScore(s);
    }

    protected virtual void CreateHoop()
    {
        if (isGameOver)
            return;

        // A left hoop comes from the left pool and starts off screen at x = -8.5. It then slides
        // in over 0.5 s to an x between -4.5 and -1.5. A right hoop mirrors this, and the height
        // is random between -3 and 1.5.
        bool isLeft = direction == DIRECTION_LEFT;
        Hoop newHoop = isLeft ? HoopsManager.instance.GetNextLeft() : HoopsManager.instance.GetNextRight();

        newHoop.gameObject.SetActive(true);

        newHoop.ResetHoop();

        newHoop.transform.position = new Vector3(isLeft ? -8.5f : 8.5f, UnityEngine.Random.Range(-3f, 1.5f), 0f);

        newHoop.SetHoopCollider(HoopsManager.instance.HoopNetCollider);

        newHoop.transform.DOMoveX(isLeft ? UnityEngine.Random.Range(-4.5f, -1.5f) : UnityEngine.Random.Range(1.5f, 4.5f), 0.5f).SetEase(Ease.OutBack);

        currentHoop = newHoop;

        newHoop.EnableColliders(true);
    }

    protected void RemoveHoop(Hoop hoop)
    {
        // The side is read from where the hoop is now: x below zero slides it out to -11, and
        // anything else slides it to 11.
        bool isLeft = hoop.transform.position.x < 0;

        // Timeline: the border collider is off at once, the net collider is removed at 0.7 s, and
        // the hoop slides out from 0.5 s to 1 s. It is deactivated 2 s after that, about 3 s after
        // the call.
        hoop.DisableBorderCollider();

        DOTween.Sequence().AppendInterval(0.7f).AppendCallback(() =>
        {
            hoop.RemoveHoopCollider();
        });

        hoop.transform.DOMoveX(isLeft ? -11f : 11f, 0.5f).SetDelay(0.5f).OnComplete(() =>
        {
            hoop.EnableColliders(false);
            hoop.RemoveHoopCollider();
            hoop.StopBurn();
            DOTween.Sequence().AppendInterval(2f).AppendCallback(() =>
            {
                // Only now is the hoop marked inactive and hidden.
                hoop.IsHoopActive = false;
                hoop.gameObject.SetActive(false);
            });
        });
    }

    public void ChangeDirection()
    {
        if (direction == DIRECTION_LEFT)
            SetDirection(DIRECTION_RIGHT);
        else
            SetDirection(DIRECTION_LEFT);
    }

    public virtual void SetDirection(int d)
    {
        direction = d;
        // Left turns on the first wall of the pair and right turns on the second.
        if (direction == DIRECTION_LEFT)
        {
            references.walls.EnableWalls(true, false);
        }
        else
        {
            references.walls.EnableWalls(false, true);
        }

        // A ball already in play is told of the new direction too.
        if(currentBall)
            currentBall.UpdateBallDirection(direction);
    }

    public override void GameOverOrContinue()
    {
        if (isGameOver)
            return;

        // In overtime a loss ends the challenge with no second offer.
        if (isOvertime)
        {
            ChallengeManager.instance.ChallengeOver();
        }
        else if(!isAskingRewardedVideo)
        {
            // While the offer is pending, further calls do nothing.
            isAskingRewardedVideo = true;

            // If an ad is ready, the hoop is cleared and the prompt shown; otherwise the challenge
            // ends at once.
            if (AdManager.HasRewardedVideoReady())
            {
                HoopsManager.instance.HoopNetCollider.transform.SetParent(null);

                if (currentHoop)
                {
                    RemoveHoop(currentHoop);
                    currentHoop = null;
                }

                UIManager.instance.ShowRewardedVideoPrompt();
            } 
            else
            {
                ChallengeManager.instance.ChallengeOver();
            }
                
        }
    }

    public override void OnAcceptRewardedVideo()
    {
        // Any ball still present is stopped and destroyed. currentHoop is null if
        // GameOverOrContinue already removed it.
        if (currentBall)
        {
            currentBall.StopBurn();
            currentBall.StopSoftBurn();
            Destroy(currentBall.gameObject);
        }

        if (currentHoop)
        {
            RemoveHoop(currentHoop);
        }

        // The new ball and hoop arrive 0.2 s later, on the side that direction already points to.
        DOTween.Sequence().AppendInterval(0.2f).AppendCallback(() =>
        {
            CreateBall();
            CreateHoop();
        });

        // Marks overtime so the next loss ends the challenge.
        isOvertime = true;

        UIManager.instance.ShowTimeOut(false);
    }

    public override void OnDeclineRewardedVideo()
    {
        ChallengeManager.instance.ChallengeOver();
    }
}
