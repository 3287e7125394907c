/*
 * Builds the game's scene in code for the console host. Build checks the mode name, resets the
 * engine, and creates every object under an inactive "Scene" root. The ball, both hoops and the
 * mode go under a "Prefabs" object that is itself inactive. All references between objects are
 * wired while nothing is awake, then the root is activated so every component wakes into a
 * complete scene, and one frame is run. The small helpers all create RectTransform objects, and
 * Fill sets a field on the mode's references only if that mode declares it.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds what the game's scene holds, as the engine would load it from the scene file: the
/// managers, the UI, the ball and hoop prefabs, the walls, the ground, one challenge of the given
/// mode, and the SDK. The objects are built under an inactive root, then woken together.
/// </summary>
public static class Scene
{
    /// <summary>Where a touch on the playfield lands, away from every button.</summary>
    public static readonly Vector2 Playfield = new Vector2(540, 900);

    /// <param name="time">null: the normal refilling timer; negative: no timer; else a fixed time.</param>
    public static void Build(string modeName, int goal = 10, float? time = null)
    {
        // The mode is looked up by its type name in the game's assembly, e.g. "CutTheRopeMode",
        // and must be a concrete GameMode subclass. Otherwise an ArgumentException is thrown,
        // which Main prints before exiting with code 2.
        Type modeType = typeof(GameMode).Assembly.GetType(modeName);
        if (modeType == null || !modeType.IsSubclassOf(typeof(GameMode)) || modeType.IsAbstract)
            throw new ArgumentException("unknown mode: " + modeName);

        Engine.Reset();
        GameObject root = new GameObject("Scene");
        // Components added to objects under an inactive root do not wake yet. They all wake
        // together when the root is activated at the end of Build.
        root.SetActive(false);
        Transform scene = root.transform;
        GameObject prefabs = Make("Prefabs", scene);
        // Prefabs is switched off on its own, so it stays inactive after the root is activated and
        // the ball, hoops and mode kept under it remain asleep as prefabs.
        prefabs.SetActive(false);

        Make("EventSystem", scene, typeof(EventSystem));
        GameObject camera = Make("Main Camera", scene);

        // The ball, and the hoop of each side.
        GameObject ballObject = Make("Ball", prefabs.transform, typeof(Ball), typeof(Rigidbody2D), typeof(Collider2D));
        Ball ball = ballObject.GetComponent<Ball>();
        ball.references.rigid2d = ballObject.GetComponent<Rigidbody2D>();
        // The fire and soft fire children start hidden; Ball shows them when it burns.
        ball.references.fire = Hidden("Fire", ballObject.transform);
        ball.references.softFire = Hidden("Soft Fire", ballObject.transform);

        HoopsManager hoops = Make("Hoops", scene, typeof(HoopsManager)).GetComponent<HoopsManager>();
        hoops.leftHoopPrefab = MakeHoop("Hoop Left", prefabs.transform);
        hoops.rightHoopPrefab = MakeHoop("Hoop Right", prefabs.transform);
        // There is one net collider for the whole scene. The host finds the ball in play as the
        // Ball above it.
        hoops.HoopNetCollider = Make("Hoop Net Collider", scene, typeof(Collider2D)).GetComponent<Collider2D>();

        Walls walls = Make("Walls", scene, typeof(Walls)).GetComponent<Walls>();
        walls.leftWall = Make("Left Wall", walls.transform, typeof(Collider2D));
        walls.rightWall = Make("Right Wall", walls.transform, typeof(Collider2D));
        // The "Ground" tag is what Ball's collision handler and the host's ground command both
        // look for.
        Make("Ground", scene, typeof(Collider2D)).tag = "Ground";

        // The ball prefab reaches the game through these parameters, which become the inventory's
        // current ball parameters.
        BallParameters ballParameters = ScriptableObject.CreateInstance<BallParameters>();
        ballParameters.Prefab = ball;
        Make("Inventory", scene, typeof(InventoryManager)).GetComponent<InventoryManager>().CurrentBallParameters = ballParameters;
        Make("Achievements", scene, typeof(AchievementManager));

        // The mode, with its inspector values.
        GameObject modeObject = Make(modeName, prefabs.transform, modeType);
        // Each mode has its own references type, so it is read and filled by reflection and not
        // through a shared type.
        object references = modeType.GetField("references").GetValue(modeObject.GetComponent<GameMode>());
        // In CutTheRopeMode the ball starts at y 3, above the rope points at y 2 and y 1. In every
        // other mode it starts at y -3. Positions are local to the mode object.
        Fill(references, "ballStartPosition", () => Place("Ball Start", modeObject.transform, new Vector3(0, modeName == "CutTheRopeMode" ? 3 : -3, 0)));
        Fill(references, "ballStartLeftPosition", () => Place("Ball Start Left", modeObject.transform, new Vector3(-2, -3, 0)));
        Fill(references, "ballStartRightPosition", () => Place("Ball Start Right", modeObject.transform, new Vector3(2, -3, 0)));
        // The x of each impulse is multiplied by the ball's current direction when it is applied.
        Fill(references, "firstImpulseForce", () => new Vector2(2, 8));
        Fill(references, "impulseForce", () => new Vector2(2, 6));
        Fill(references, "walls", () => walls);
        Fill(references, "help", () => Label("Help", modeObject.transform, modeName == "CutTheRopeMode" ? "TAP TO CUT THE ROPE" : "TAP TO JUMP, TAP AGAIN TO SHOOT", 400));
        Fill(references, "ropeUp", () => Place("Rope Up", modeObject.transform, new Vector3(0, 2, 0)));
        Fill(references, "ropeDown", () => Place("Rope Down", modeObject.transform, new Vector3(0, 1, 0)));

        Challenge challenge = new Challenge();
        challenge.mode = modeObject.GetComponent<GameMode>();
        challenge.goal = goal;
        // With no time, the normal timer is used and Time stays at 10. For example, a time of 20
        // gives a fixed 20 s timer, and -1 gives no timer.
        challenge.UseNormalGameTimer = time == null;
        challenge.Time = time ?? 10;
        // With a single challenge, the default currentChallengeIndex of 0 selects it.
        Make("Challenges", scene, typeof(ChallengeManager)).GetComponent<ChallengeManager>().challenges = new[] { challenge };

        BuildUI(scene, camera.transform);
        SdkScene.Build(scene);
        // The Game Manager is made last, after the UI and SDK objects it may look up, and still
        // before anything wakes.
        Make("Game Manager", scene, typeof(GameManager));

        root.SetActive(true);
        // One 1/60 s frame runs, so the scene has been through a frame before Main prints the
        // first screen.
        Engine.Frame(1f / 60);
    }

    /// <summary>
    /// Positions are screen pixels on a 1080x1920 canvas, with labels centred at x 540. Of the
    /// panels built here, only the ready panel starts active.
    /// </summary>
    private static void BuildUI(Transform scene, Transform camera)
    {
        Transform canvas = Make("Canvas", scene).transform;
        UIManager ui = canvas.gameObject.AddComponent<UIManager>();
        UIManager.References r = ui.references;
        r.cameraTransform = camera;

        r.readyPanel = Panel("Ready Panel", canvas, true);
        // The tap-to-play button is centred at (540, 960) and resized to 1080x1920, so it spans
        // the whole screen area.
        r.tapToPlayButton = MakeButton("tap-to-play", r.readyPanel.transform, new Vector2(540, 960));
        ((RectTransform)r.tapToPlayButton.transform).sizeDelta = new Vector2(1080, 1920);
        Label("Tap To Play", r.tapToPlayButton.transform, "TAP TO PLAY", 600);

        r.gamePanel = Panel("Game Panel", canvas, false);
        r.scoreText = Label("Score", r.gamePanel.transform, "0", 1600).GetComponent<Text>();
        r.chainPerfectText = Label("Perfect Chain", r.gamePanel.transform, "", 1500).GetComponent<Text>();
        r.timerBarContainer = (RectTransform)Make("Timer Bar Container", r.gamePanel.transform).transform;
        r.timerBar = Make("Timer Bar", r.timerBarContainer, typeof(Image)).GetComponent<Image>();
        r.exitButton = MakeButton("exit", r.gamePanel.transform, new Vector2(100, 1820));

        // The time-out label and the perfect and score-plus texts start hidden, and so do the
        // vignette, flash and burn panels.
        r.timeOut = Label("Time Out", canvas, "TIME'S UP!", 1000);
        r.timeOut.SetActive(false);
        r.vignette = Panel("Vignette", canvas, false);
        r.flash = Panel("Flash", canvas, false).GetComponent<Image>();
        r.burn = Panel("Burn", canvas, false);
        r.perfectText = Label("Perfect", canvas, "", 0).GetComponent<Text>();
        r.perfectText.gameObject.SetActive(false);
        r.scorePlusText = Label("Score Plus", canvas, "", 0).GetComponent<Text>();
        r.scorePlusText.gameObject.SetActive(false);

        r.menuPanel = Panel("Menu Panel", canvas, false);
        Label("Title", r.menuPanel.transform, "MENU", 1200);
        r.playButton = MakeButton("play", r.menuPanel.transform, new Vector2(540, 400));

        r.endPanel = Panel("End Panel", canvas, false);
        r.endText = Label("Result", r.endPanel.transform, "", 1200).GetComponent<Text>();
        r.playAgainButton = MakeButton("play-again", r.endPanel.transform, new Vector2(540, 400));

        r.rewardedVideoPanel = Panel("Rewarded Video Panel", canvas, false);
        Label("Continue", r.rewardedVideoPanel.transform, "CONTINUE? WATCH A VIDEO", 1200);
        r.watchButton = MakeButton("watch", r.rewardedVideoPanel.transform, new Vector2(540, 500));
        r.noThanksButton = MakeButton("no-thanks", r.rewardedVideoPanel.transform, new Vector2(540, 300));
    }

    /// <summary>
    /// Each hoop gets a rim, a border and a net collider, one net joint, and hidden fire and swish
    /// children.
    /// </summary>
    private static Hoop MakeHoop(string name, Transform parent)
    {
        GameObject hoopObject = Make(name, parent, typeof(Hoop), typeof(Rigidbody2D));
        Hoop hoop = hoopObject.GetComponent<Hoop>();
        hoop.references.rimCollider = Make("Rim", hoopObject.transform, typeof(Collider2D)).GetComponent<Collider2D>();
        hoop.references.borderCollider = Make("Border", hoopObject.transform, typeof(Collider2D)).GetComponent<Collider2D>();
        hoop.references.netTrigger = Make("Net", hoopObject.transform, typeof(Collider2D)).GetComponent<Collider2D>();
        hoop.references.netJoints = new[] { Make("Net Joint", hoopObject.transform, typeof(Rigidbody2D)).GetComponent<Rigidbody2D>() };
        hoop.references.fire = Hidden("Fire", hoopObject.transform);
        hoop.references.swish = Hidden("Swish", hoopObject.transform);
        return hoop;
    }

    /// <summary>
    /// Every object gets a RectTransform first, so the casts to RectTransform elsewhere hold.
    /// Because SetParent is told not to keep world position, values set afterwards stay relative to
    /// the parent.
    /// </summary>
    public static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject g = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        g.transform.SetParent(parent, false);
        return g;
    }

    private static GameObject Hidden(string name, Transform parent)
    {
        GameObject g = Make(name, parent);
        g.SetActive(false);
        return g;
    }

    private static Transform Place(string name, Transform parent, Vector3 position)
    {
        Transform t = Make(name, parent).transform;
        // The position is local to the parent, so it moves with the mode object.
        t.localPosition = position;
        return t;
    }

    private static GameObject Panel(string name, Transform parent, bool active)
    {
        GameObject g = Make(name, parent, typeof(Image));
        g.SetActive(active);
        return g;
    }

    private static GameObject Label(string name, Transform parent, string text, float y)
    {
        GameObject g = Make(name, parent, typeof(Text));
        g.GetComponent<Text>().text = text;
        // A label made with empty text is left out of the host's screen printout until its text is
        // set.
        g.transform.position = new Vector3(540, y, 0);
        return g;
    }

    private static Button MakeButton(string name, Transform parent, Vector2 position)
    {
        GameObject g = Make(name, parent, typeof(Image), typeof(Button));
        // Buttons are 200x120 and centred at the given screen position, with their own Image as
        // the target graphic.
        g.transform.position = position;
        ((RectTransform)g.transform).sizeDelta = new Vector2(200, 120);
        Button button = g.GetComponent<Button>();
        button.targetGraphic = g.GetComponent<Image>();
        return button;
    }

    /// <summary>
    /// The value is a factory, so an object such as a placed transform or a label is created only
    /// when the mode has that field.
    /// </summary>
    private static void Fill(object references, string field, Func<object> value)
    {
        FieldInfo f = references.GetType().GetField(field);
        if (f != null)
            f.SetValue(references, value());
    }
}
