/*
 * Drives the game's screen through setters for the score, the timer bar and the perfect chain,
 * through short DOTween effects (a flash, a camera shake, popup texts), and by switching between
 * the ready, game, menu, end and rewarded-video panels. Awake wires every button. The game buttons
 * reach whichever mode GameManager holds at the moment of the click. Each popup text keeps its own
 * tween handle, so a new popup cancels the pending hide of the one before it.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

/// <summary>
/// The game's screen: score, perfect chain, timer bar, the feedback of each shot, and the panels
/// before, after and between runs. Its buttons are joined here.
/// </summary>
public class UIManager : MonoBehaviour
{
    [System.Serializable]
    public class References
    {
        [Header("Game")]
        public Text scoreText;
        public Text chainPerfectText;
        public RectTransform timerBarContainer;
        public Image timerBar;
        public GameObject timeOut;
        public GameObject vignette;
        public Image flash;
        public GameObject burn;
        public Text perfectText;
        public Text scorePlusText;
        public Transform cameraTransform;

        [Header("Panels")]
        public GameObject readyPanel;
        public GameObject gamePanel;
        public GameObject menuPanel;
        public GameObject endPanel;
        public Text endText;
        public GameObject rewardedVideoPanel;

        [Header("Buttons")]
        public Button tapToPlayButton;
        public Button exitButton;
        public Button playButton;
        public Button playAgainButton;
        public Button watchButton;
        public Button noThanksButton;
    }

    public static UIManager instance;

    public References references = new References();

    private Tween perfectTween;
    private Tween scorePlusTween;

    void Awake()
    {
        instance = this;

        // These lambdas read CurrentMode only when clicked, so after PlayAgain they reach the new
        // mode, and the order in which the managers run Awake does not matter.
        references.tapToPlayButton.onClick.AddListener(() => GameManager.instance.CurrentMode.GameStart());
        references.exitButton.onClick.AddListener(() => GameManager.instance.CurrentMode.GameExit());
        references.playButton.onClick.AddListener(PlayAgain);
        references.playAgainButton.onClick.AddListener(PlayAgain);
        references.watchButton.onClick.AddListener(WatchRewardedVideo);
        // The prompt closes before the mode reacts, and GameMode's default reaction ends the
        // challenge.
        references.noThanksButton.onClick.AddListener(() =>
        {
            references.rewardedVideoPanel.SetActive(false);
            GameManager.instance.CurrentMode.OnDeclineRewardedVideo();
        });
    }

    public void SetScore(int score)
    {
        references.scoreText.text = score.ToString();
    }

    public void SetTimer(float time, float max)
    {
        // The bar shows time as a share of max; for example, 3 of 10 seconds fills 0.3 of it.
        references.timerBar.fillAmount = time / max;
    }

    public void SetChainPerfect(int chain)
    {
        references.chainPerfectText.text = "PERFECT CHAIN " + chain;
        // A chain of 0 hides the text and also puts out the burn effect that ShowPerfect lit; a
        // positive chain shows the text.
        references.chainPerfectText.gameObject.SetActive(chain > 0);
        if (chain == 0)
            references.burn.SetActive(false);
    }

    public void ShowTimeOut(bool show)
    {
        references.timeOut.SetActive(show);
    }

    public void Vignette(bool show)
    {
        references.vignette.SetActive(show);
    }

    public void FlashScreen(Color color)
    {
        references.flash.color = color;
        references.flash.gameObject.SetActive(true);
        // Fades alpha from the given color's alpha to 0 over 0.3 s while keeping its hue, then
        // hides the flash object.
        DOTween.To(() => references.flash.color.a, a => references.flash.color = new Color(color.r, color.g, color.b, a), 0, 0.3f)
            .OnComplete(() => references.flash.gameObject.SetActive(false));
    }

    public void ShakeScreen()
    {
        Transform cameraTransform = references.cameraTransform;
        // The rest position is taken at the call. Strength runs from 1 to 0 over 0.3 s, so the
        // random x and y offsets start within 0.2 units and die out, and the end puts the camera
        // back at rest.
        Vector3 rest = cameraTransform.position;
        DOTween.To(() => 1, strength => cameraTransform.position = rest + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f), 0) * strength, 0, 0.3f)
            .OnComplete(() => cameraTransform.position = rest);
    }

    /// <summary>
    /// Shows the points multiplier that the swish reached; the third swish in a row sets the screen
    /// on fire.
    /// </summary>
    public void ShowPerfect(Vector3 position, int multiplier, bool onFire)
    {
        // The label shows 2 raised to the multiplier, so 3 gives PERFECT x8. When on fire it shows
        // ON FIRE! instead and lights the burn effect.
        references.perfectText.text = onFire ? "ON FIRE!" : "PERFECT x" + (int)Mathf.Pow(2, multiplier);
        if (onFire)
            references.burn.SetActive(true);
        perfectTween = Popup(references.perfectText, position, perfectTween);
    }

    public void ShowScorePlus(Vector3 position, int points)
    {
        references.scorePlusText.text = "+" + points;
        scorePlusTween = Popup(references.scorePlusText, position, scorePlusTween);
    }

    public void GameStart()
    {
        references.readyPanel.SetActive(false);
        references.menuPanel.SetActive(false);
        references.endPanel.SetActive(false);
        references.gamePanel.SetActive(true);
        references.exitButton.gameObject.SetActive(true);
    }

    public void InitBurn()
    {
        references.burn.SetActive(false);
    }

    public void GameQuit()
    {
        references.gamePanel.SetActive(false);
        references.timeOut.SetActive(false);
        references.vignette.SetActive(false);
        references.menuPanel.SetActive(true);
    }

    public void ChallengeEnd(bool valid)
    {
        references.rewardedVideoPanel.SetActive(false);
        references.exitButton.gameObject.SetActive(false);
        references.endText.text = valid ? "CHALLENGE COMPLETE" : "CHALLENGE FAILED";
        references.endPanel.SetActive(true);
    }

    public void ShowRewardedVideoPrompt()
    {
        // The exit button stays hidden until the prompt is answered, and only a rewarded watch
        // shows it again.
        references.rewardedVideoPanel.SetActive(true);
        references.exitButton.gameObject.SetActive(false);
    }

    private void WatchRewardedVideo()
    {
        references.rewardedVideoPanel.SetActive(false);
        // The callback's flag picks the outcome. A reward brings back the exit button and calls
        // OnAcceptRewardedVideo; anything else leaves the button hidden and calls
        // OnDeclineRewardedVideo.
        AdManager.ShowRewardedVideo(rewarded =>
        {
            references.exitButton.gameObject.SetActive(rewarded);
            if (rewarded)
                GameManager.instance.CurrentMode.OnAcceptRewardedVideo();
            else
                GameManager.instance.CurrentMode.OnDeclineRewardedVideo();
        });
    }

    private void PlayAgain()
    {
        references.menuPanel.SetActive(false);
        references.endPanel.SetActive(false);
        references.gamePanel.SetActive(false);
        references.timeOut.SetActive(false);
        references.vignette.SetActive(false);
        references.burn.SetActive(false);
        // The panels return to the ready state first. Then GameManager destroys the old mode and
        // starts a new one, and the run itself waits for the tap-to-play button.
        references.readyPanel.SetActive(true);
        GameManager.instance.PlayAgain();
    }

    private Tween Popup(Text text, Vector3 position, Tween previous)
    {
        // Killing the previous tween cancels its pending hide, so a popup shown within 0.8 s of
        // the last one is not cut short.
        if (previous != null)
            previous.Kill();
        text.transform.position = position;
        text.gameObject.SetActive(true);
        // The sequence waits 0.8 s and then hides the text. Callers store it so that the next
        // popup can kill it.
        return DOTween.Sequence().AppendInterval(0.8f).AppendCallback(() => text.gameObject.SetActive(false));
    }
}
