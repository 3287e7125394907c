/*
 * Runs one challenge round of a one-tap hoops game in which the player taps to push a ball into
 * hoops that appear alternately on the left and right. InitMode resets state and reads the
 * challenge's time limit and ball, and GameStart spawns the ball and the first hoop. Each score
 * through OnScoring flips the side, recycles the hoop, refills and speeds up the countdown, and
 * grants points that double with each chained swish. Update drives both the countdown and tap
 * input; once the timer hits zero, taps are ignored and the next ground touch ends the challenge.
 * GameOver and GameExit share the isGameOver guard, so only the first of them to be called does
 * its work.
 */
using UnityEngine;
using DG.Tweening;
using fbs;

public class ColoredHoopsMode : GameMode
{
    [System.Serializable]
    public class EditorReferences
    {
        [Header("Game")]
        public Transform ballStartPosition;
        public Vector2 firstImpulseForce;
        public Vector2 impulseForce;

        public Walls walls;
    }

    public static int DIRECTION_LEFT = -1, DIRECTION_RIGHT = 1;

    [SerializeField] public EditorReferences references = new EditorReferences();

    protected Ball currentBall;
    protected Hoop currentHoop;

    /// <summary>
    /// multiplier stays in 0..3 and sets the points per score as 2^multiplier; perfectChain counts
    /// consecutive swishes with no upper limit.
    /// </summary>
    protected int score, multiplier, perfectChain;
    protected float timerStart = 10f;
    protected float timerSpeedMultiplier = 1f;
    protected int direction = DIRECTION_LEFT;

    /// <summary>
    /// Counts down from timerStart; SetTimer keeps it within 0..timerStart.
    /// </summary>
    protected float timer = 10;

    protected bool hasGameStarted;
    protected bool isGameOver;

    private BallParameters currentBallParameters;

    /// <summary>
    /// Must run before GameStart, since GameStart reads currentBallParameters, which is only set
    /// here.
    /// </summary>
    public override void InitMode()
    {
        // Setup hoop net-collider
        HoopsManager.instance.HoopNetCollider.transform.SetParent(null);

        // Check if a ball exists & destroy it
        if (currentBall != null) { Destroy(currentBall.gameObject); currentBall = null; }

        // Init ui
        perfectChain = 0;
        multiplier = 0;
        UIManager.instance.SetChainPerfect(perfectChain);

        // A negative challenge time means no time limit: the bar is hidden, the countdown speed is
        // zero, and the start value is huge so the timer never runs out.
        if (ChallengeManager.instance.CurrentChallenge.Time < 0)
        {
            timerSpeedMultiplier = 0;
            UIManager.instance.references.timerBarContainer.gameObject.SetActive(false);
            timerStart = int.MaxValue;
        }
        else
        {
            timerSpeedMultiplier = 1;
            timerStart = ChallengeManager.instance.CurrentChallenge.Time;
        }

        // SetTimer clamps to timerStart, so timerStart has to be set before this call.
        SetTimer(timerStart);
        SetScore(0);

        SetDirection(DIRECTION_RIGHT);

        // Init game state
        isGameOver = false;
        hasGameStarted = false;


        if(ChallengeManager.instance.CurrentChallenge.challengeSpecialBall != null)
            currentBallParameters = ChallengeManager.instance.CurrentChallenge.challengeSpecialBall;
        else
            currentBallParameters = InventoryManager.instance.CurrentBallParameters;
    }

    public override void GameStart()
    {
        // Guards against a second ball and a second first hoop if start is triggered twice.
        if (hasGameStarted) return;
        hasGameStarted = true;

        UIManager.instance.GameStart();

        // Generate the ball
        currentBall = Instantiate(currentBallParameters.Prefab, references.ballStartPosition.position, references.ballStartPosition.rotation);
        // The first hoop always comes from the right, and this also passes the direction to the
        // new ball.
        SetDirection(DIRECTION_RIGHT);

        // Setup hoop net-collider
        HoopsManager.instance.HoopNetCollider.transform.SetParent(currentBall.transform);
        HoopsManager.instance.HoopNetCollider.transform.localPosition = Vector3.zero;

        DOTween.Sequence().AppendInterval(0.2f).AppendCallback(() =>
        {
            currentBall.FirstImpulse(references.firstImpulseForce);
            CreateHoop();
        });
    }

    public override void GameExit()
    {
        // Once GameOver or GameExit has run, any later call returns at once.
        if (isGameOver) return;

        hasGameStarted = false;
        isGameOver = true;

        UIManager.instance.InitBurn();
        HoopsManager.instance.ResetPool();
        if (currentHoop)
        {
            currentHoop.transform.DOKill();
            RemoveHoop(currentHoop);
        }
        if (currentBall != null)
        {

            currentBall.StopBurn();
            currentBall.StopSoftBurn();
        }

        DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
        {
            UIManager.instance.GameQuit();
        });
    }

    public override void GameOver()
    {
        if (isGameOver) return;

        isGameOver = true;
        hasGameStarted = false;
        HoopsManager.instance.ResetPool();

        RemoveHoop(currentHoop);

        UIManager.instance.ShowTimeOut(false);

        currentBall.StopBurn();
        currentBall.StopSoftBurn();

        UIManager.instance.Vignette(true);

        UIManager.instance.SetChainPerfect(0);

        // Passes along whether the challenge goal was met, as judged by the challenge itself.
        UIManager.instance.ChallengeEnd(ChallengeManager.instance.CurrentChallenge.IsValid());
    }

    public override void DestroyMode()
    {
        // Shows the timer bar again if InitMode hid it for an untimed challenge.
        if (ChallengeManager.instance.CurrentChallenge.Time < 0)
            UIManager.instance.references.timerBarContainer.gameObject.SetActive(true);

        if (currentBall)
        {
            HoopsManager.instance.HoopNetCollider.transform.SetParent(null);
            Destroy(currentBall.gameObject);
        }

        Destroy(gameObject);
    }

    public override void OnScoring(Ball ball, Hoop hoop, bool swish)
    {
        if (isGameOver) return;

        if (currentBall.IsBurning)
        {
            hoop.Burn();
        }


        // The side flips before the delayed CreateHoop runs, so the next hoop appears on the other
        // side; RemoveHoop reads the scored hoop's own x position, so the flip does not affect it.
        ChangeDirection();
        DOTween.Sequence().AppendInterval(0.3f).AppendCallback(CreateHoop);
        RemoveHoop(hoop);

        if (swish)
        {
            hoop.Swish();

            // Looks ahead to the value multiplier will take below. A chain of swishes gives 1, 2,
            // 3, 3 and so on, so the second swish in a row starts a soft burn and the third starts
            // a full burn.
            float nextMult = Mathf.Clamp(multiplier + 1, 0, 3);

            if (nextMult == 3)
                currentBall.StartBurn();

            if (nextMult == 2)
                currentBall.SoftBurn();

            if (nextMult == 3)
            {
                UIManager.instance.FlashScreen(currentBallParameters.OnFireSwishColor);
                UIManager.instance.ShakeScreen();
            }
            else
            {
                UIManager.instance.FlashScreen(currentBallParameters.NormalSwishColor);
            }

            perfectChain++;
        }
        else
        {
            perfectChain = 0;
            multiplier = 0;

            currentBall.StopBurn();
            currentBall.StopSoftBurn();
        }

        UIManager.instance.SetChainPerfect(perfectChain);

        if (AchievementManager.instance.GetData(AchievementKeys.ChainedPerfect) < perfectChain)
        {
            AchievementManager.instance.SetPersistentData(AchievementKeys.ChainedPerfect, perfectChain);
        }

        // Uses multiplier before the update below, together with a timer that has already reached
        // zero.
        if (Mathf.Clamp(multiplier + 1, 0, 3) < 3 && timer < Mathf.Epsilon)
        {
            UIManager.instance.Vignette(false);
        }
        if (swish)
        {
            int prevMult = multiplier;
            multiplier = Mathf.Clamp(multiplier + 1, 0, 3);
            UIManager.instance.ShowPerfect(currentBall.transform.position, multiplier, prevMult == 2 && multiplier == 3);
            // The lambda reads the multiplier field when it runs 0.3s later, not the value at
            // scheduling time.
            DOTween.Sequence().AppendInterval(0.3f).AppendCallback( () => { UIManager.instance.ShowScorePlus(new Vector3(0, 4.6f, 0), (int)Mathf.Pow(2,multiplier)); });

        }
        else
        {
            UIManager.instance.ShowScorePlus(new Vector3(0, 4.6f, 0), (int)Mathf.Pow(2, multiplier));

        }

        // For example, a third swish in a row gives multiplier 3 and 8 points, while a plain
        // basket gives multiplier 0 and 1 point.
        SetScore(score + (int)Mathf.Pow(2,multiplier));
        // Each score refills the timer and speeds up the countdown by 0.1, from 1.0 up to a cap of
        // 6.5, which is reached after 55 scores.
        SetTimer(timerStart);
        timerSpeedMultiplier = Mathf.Clamp(timerSpeedMultiplier + 0.1f, 0f, 6.5f);

        UIManager.instance.ShowTimeOut(false);


        ChallengeManager.instance.CurrentChallenge.AddPoints((int)Mathf.Pow(2,multiplier));
    }

    public override void OnTouchGround(Ball b)
    {
        // While time remains, the ball can touch the ground without ending the round.
        if(timer <= 0)
        {
            ChallengeManager.instance.ChallengeOver();
        }
    }

    private void Update()
    {
        UpdateTimer();

        // Taps are ignored when time is up, when they land on UI, before the game starts, and when
        // there is no ball.
        if (timer > 0 && Input.GetMouseButtonDown(0) && !GameManager.instance.IsPointerOverUIObject(Input.mousePosition) && currentBall && hasGameStarted)
        {
            currentBall.AddImpulse(references.impulseForce);

            AchievementManager.instance.IncrementPersistentData(AchievementKeys.Bounce, 1);
        }
    }

    protected void UpdateTimer()
    {
        // The countdown only starts after the first point is scored.
        if (hasGameStarted && score > 0)
        {
            SetTimer(timer - Time.deltaTime * timerSpeedMultiplier);
        }
    }

    public void SetScore(int s)
    {
        score = s;
        UIManager.instance.SetScore(s);
    }

    protected void SetTimer(float t)
    {
        // Shows the timeout UI only when the timer goes from positive to zero, not on every later
        // call.
        if(t <=0 && timer > 0)
        {
            UIManager.instance.ShowTimeOut(true);
            UIManager.instance.Vignette(true);
        }
        timer = Mathf.Clamp(t, 0, timerStart);
        UIManager.instance.SetTimer(timer, timerStart);
    }

    /// <summary>
    /// Takes the next pooled hoop for the current side, places it off-screen at x ±8.5 at a random
    /// height of 0–5, and slides it in to x ±4.5 over 0.5s.
    /// </summary>
    protected virtual void CreateHoop()
    {
        if (isGameOver) return;

        bool left = direction == DIRECTION_LEFT;

        Hoop hoop = left ? HoopsManager.instance.GetNextLeft() : HoopsManager.instance.GetNextRight();
        hoop.gameObject.SetActive(true);
        hoop.ResetHoop();
        hoop.transform.position = new Vector3(left ? -8.5f : 8.5f, Random.Range(0f, 5f), 0);
        hoop.SetHoopCollider(HoopsManager.instance.HoopNetCollider);
        hoop.transform.DOMoveX(left ? -4.5f : 4.5f, 0.5f).SetEase(Ease.OutBack);

        currentHoop = hoop;

        hoop.EnableColliders(true);
    }

    /// <summary>
    /// The side comes from the hoop's x sign. The border collider turns off at once, the net
    /// collider is unlinked at 0.7s, the hoop slides out to ±11 from 0.5s to 1.0s, and it is
    /// deactivated 2s after that.
    /// </summary>
    protected void RemoveHoop(Hoop hoop)
    {
        bool left = hoop.transform.position.x < 0;
        hoop.DisableBorderCollider();
        DOTween.Sequence().AppendInterval(0.7f).AppendCallback(() =>
        {
            hoop.RemoveHoopCollider();
            
        });
        hoop.transform.DOMoveX(left ? -11f : 11f, 0.5f).SetDelay(0.5f).OnComplete(() => {
            hoop.EnableColliders(false);
            hoop.RemoveHoopCollider();
            hoop.StopBurn();
            DOTween.Sequence().AppendInterval(2).AppendCallback(() =>
            {
                // Clearing IsHoopActive together with deactivation marks the hoop as free to be
                // handed out again.
                hoop.IsHoopActive = false; hoop.gameObject.SetActive(false);
            });
        });
    }

    public void ChangeDirection()
    {
        if (direction == DIRECTION_LEFT)
        {
            SetDirection(DIRECTION_RIGHT);
        }
        else
        {
            SetDirection(DIRECTION_LEFT);
        }
    }

    public virtual void SetDirection(int d)
    {
        // Left enables one wall and right enables the other, so only one wall is active at a time.
        direction = d;

        if (direction == DIRECTION_LEFT)
        {
            references.walls.EnableWalls(true, false);
        }
        else
        {
            references.walls.EnableWalls(false, true);
        }

        if (currentBall)
        {
            currentBall.UpdateBallDirection(direction);
        }
    }
}
