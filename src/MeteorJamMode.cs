/*
 * Runs a two-tap jump-and-shoot mode. Each ball spawns resting on the side away from the hoop. The
 * first tap gives it firstImpulseForce, and the second gives it impulseForce and sets it burning.
 * gameState tracks these steps as Wait, Jump and Shoot, and resets to Wait with every new ball.
 * Scoring flips the side, swaps hoops and replaces the ball after a short shrink, while a ground
 * contact counts only once the shot is taken. The shared hoop-net collider rides on the current
 * ball, and losing can offer one rewarded video before the challenge ends.
 */
using UnityEngine;
using DG.Tweening;

public class MeteorJamMode : GameMode
{
    //  ENUMS
    public static int DIRECTION_LEFT = -1;
    public static int DIRECTION_RIGHT = 1;

    /// <summary>
    /// Wait means the ball is placed with no tap yet, and Jump means the first impulse was given.
    /// Shoot means the second impulse was given and the ball is burning; further taps then do
    /// nothing.
    /// </summary>
    public enum GameState
    {
        Wait,
        Jump,
        Shoot
    }

    [System.Serializable]
    public class EditorReferences
    {
        [Header ("Game")]
        public Transform ballStartRightPosition;
        public Transform ballStartLeftPosition;
        public Vector2 firstImpulseForce;
        public Vector2 impulseForce;
        public Walls walls;
        public GameObject help;
    }

    /// <summary>
    /// Null from a score or ground contact until the next CreateBall.
    /// </summary>
    protected Ball currentBall;
    protected Hoop currentHoop;
    protected int score;
    protected bool hasGameStarted;
    protected bool isGameOver;
    protected BallParameters currentBallParameters;
    /// <summary>
    /// Holds DIRECTION_LEFT or DIRECTION_RIGHT and picks the hoop's side, the ball's start point
    /// and which walls are on.
    /// </summary>
    protected int direction = DIRECTION_LEFT;
    protected GameState gameState;

    [SerializeField]
    public EditorReferences references = new EditorReferences ();

    /// <summary>
    /// Set when a rewarded video is accepted; the next loss then ends the challenge.
    /// </summary>
    protected bool isOvertime;
    /// <summary>
    /// Set on the first offer, so the prompt appears at most once per InitMode.
    /// </summary>
    protected bool isAskingRewardedVideo;

    public override void InitMode()
    {
        // Detached first so that destroying a leftover ball below does not take the shared
        // collider with it.
        HoopsManager.instance.HoopNetCollider.transform.SetParent(null);

        if (currentBall != null)
        {
            Destroy(currentBall.gameObject);
            currentBall = null;
        }

        UIManager.instance.SetChainPerfect(0);
        UIManager.instance.references.timerBarContainer.gameObject.SetActive(false);

        SetScore(0);
        // Play begins with the hoop on the right.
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
        if (hasGameStarted)
            return;

        hasGameStarted = true;
        UIManager.instance.GameStart();

        CreateBall();
        CreateHoop();
    }

    protected virtual void CreateHoop()
    {
        if (isGameOver)
            return;

        // A left hoop starts at x = -8.5 and slides over 0.5 s to -4.5, and a right one mirrors
        // this. The height is random between -1 and 4.
        bool isLeft = direction == DIRECTION_LEFT;
        Hoop newHoop = isLeft ? HoopsManager.instance.GetNextLeft() : HoopsManager.instance.GetNextRight();

        newHoop.gameObject.SetActive(true);

        newHoop.ResetHoop();

        newHoop.transform.position = new Vector3(isLeft ? -8.5f : 8.5f, UnityEngine.Random.Range(-1f, 4f), 0f);

        newHoop.SetHoopCollider(HoopsManager.instance.HoopNetCollider);

        newHoop.transform.DOMoveX(isLeft ? -4.5f : 4.5f, 0.5f).SetEase(Ease.OutBack);

        currentHoop = newHoop;

        newHoop.EnableColliders(true);
    }

    protected virtual void RemoveHoop(Hoop hoop)
    {
        // x below zero slides out to -11, otherwise to 11. The border collider is off at once, and
        // the net collider is removed at 0.7 s. The slide runs from 0.5 s to 1 s, and the hoop is
        // hidden and marked inactive 2 s after that.
        bool isLeft = hoop.transform.position.x < 0;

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
                hoop.IsHoopActive = false;
                hoop.gameObject.SetActive(false);
            });
        });
    }

    public void CreateBall()
    {
        bool isLeft = direction == DIRECTION_LEFT;

        // The ball starts on the side opposite the hoop: a left hoop uses the right start point,
        // and the reverse.
        if (isLeft)
        {
            currentBall = Instantiate (currentBallParameters.Prefab, references.ballStartRightPosition.position, references.ballStartRightPosition.rotation);
        }
        else
        {
            currentBall = Instantiate (currentBallParameters.Prefab, references.ballStartLeftPosition.position, references.ballStartLeftPosition.rotation);
        }

        // Kinematic while it waits for the first tap.
        currentBall.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        currentBall.UpdateBallDirection(direction);

        // The net collider follows the new ball.
        HoopsManager.instance.HoopNetCollider.transform.SetParent(currentBall.transform);
        HoopsManager.instance.HoopNetCollider.transform.localPosition = Vector3.zero;
        HoopsManager.instance.HoopNetCollider.transform.localScale = Vector3.one;

        // Each new ball needs two fresh taps.
        gameState = GameState.Wait;
    }

    private void Update()
    {
        // Taps over UI are ignored. The first tap launches the ball, and the second adds
        // impulseForce and starts the burn.
        if (Input.GetMouseButtonDown(0) && !GameManager.instance.IsPointerOverUIObject(Input.mousePosition))
        {
            if (gameState == GameState.Wait)
            {
                currentBall.AddImpulse(references.firstImpulseForce);
                gameState = GameState.Jump;
            }
            else if (gameState == GameState.Jump)
            {
                currentBall.AddImpulse(references.impulseForce);
                currentBall.StartBurn();
                gameState = GameState.Shoot;

                if (references.help.activeSelf)
                {
                    references.help.SetActive(false);
                }
            }
        }
    }

    public override void OnScoring(Ball b, Hoop h, bool swish)
    {
        if (isGameOver)
            return;

        // Every score in this mode burns the hoop.
        h.Burn();

        // Flipping first sends the delayed hoop and the next ball to the other side. E.g. scoring
        // on the right brings the next hoop in from the left and spawns the ball at the right
        // start point.
        ChangeDirection();

        DOTween.Sequence().AppendInterval(0.3f).AppendCallback(CreateHoop);
        RemoveHoop(h);

        UIManager.instance.ShowScorePlus(new Vector3(0, 4.6f, 0), 1);

        SetScore(score + 1);
        ChallengeManager.instance.CurrentChallenge.AddPoints(1);

        Ball ballToRemove = currentBall;
        ballToRemove.StopBurn();
        // Cleared now so this ball cannot score or lose again while it shrinks.
        currentBall = null;

        // After 0.5 s the ball shrinks for 0.2 s. The collider is then detached and its scale
        // reset before the new ball takes it and the old ball is destroyed.
        DOTween.Sequence().AppendInterval(0.5f).Append(ballToRemove.transform.DOScale(0, 0.2f)).AppendCallback(() =>
        {
            HoopsManager.instance.HoopNetCollider.transform.SetParent(null);
            HoopsManager.instance.HoopNetCollider.transform.localScale = Vector3.one;
            CreateBall();
            Destroy(ballToRemove.gameObject);
        });
    }

    public void SetScore(int s)
    {
        score = s;
        UIManager.instance.SetScore(s);
    }

    public override void OnTouchGround(Ball b)
    {
        if (b != currentBall)
            return;

        // Touching the ground before the second tap is not a loss.
        if (gameState != GameState.Shoot)
            return;

        Ball ballToRemove = currentBall;
        currentBall.StopBurn();
        currentBall = null;

        HoopsManager.instance.HoopNetCollider.transform.SetParent(null);

        // The result is decided after the 0.7 s shrink.
        DOTween.Sequence().AppendInterval(0.5f).Append(ballToRemove.transform.DOScale(0, 0.2f)).AppendCallback(() =>
        {
            Destroy(ballToRemove.gameObject);
            GameOverOrContinue();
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
        if (direction == DIRECTION_LEFT)
        {
            references.walls.EnableWalls(true, false);
        }
        else
        {
            references.walls.EnableWalls(false, true);
        }

        if(currentBall)
            currentBall.UpdateBallDirection(direction);
    }

    public override void GameExit()
    {
        // Shares the flag with GameOver, so only the first of the two does any work.
        if (isGameOver)
            return;
        
        hasGameStarted = false;
        isGameOver = true;

        UIManager.instance.InitBurn();

        HoopsManager.instance.ResetPool();
        if (currentHoop)
        {
            // Stops the entry slide so it cannot fight the exit slide.
            currentHoop.transform.DOKill(false);
            RemoveHoop(currentHoop);
        }

        if (currentBall != null)
        {
            currentBall.StopBurn();
            currentBall.StopSoftBurn();
        }

        // The UI quits after 0.5 s.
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

        // The challenge's IsValid result goes to the end screen.
        UIManager.instance.ChallengeEnd(ChallengeManager.instance.CurrentChallenge.IsValid());
    }

    public override void DestroyMode()
    {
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

    public override void GameOverOrContinue()
    {
        if (isGameOver)
            return;

        // In overtime a loss ends the challenge with no new offer.
        if (isOvertime)
        {
            ChallengeManager.instance.ChallengeOver();
        }
        else if(!isAskingRewardedVideo)
        {
            // While the offer is pending, further calls do nothing.
            isAskingRewardedVideo = true;

            // If an ad is ready, the hoop is cleared and the prompt shown; otherwise the challenge
            // ends.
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
        // Any ball still present is stopped and destroyed before a new one is made.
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

        // A fresh ball and hoop appear 0.2 s later on the current side, with gameState back to
        // Wait.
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
