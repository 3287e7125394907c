/*
 * Runs the game from a console. Main parses a mode name, an optional goal and an optional time,
 * has Scene.Build create the scene, and then reads commands until input ends or "quit" arrives.
 * Command turns each line into a simulated touch or contact and advances the engine. After a
 * successful command, Screen prints the visible UI as text; a failed command prints only its error
 * line. Screen finds objects through FindObjectsOfType and UIManager.instance, so the scene must
 * be built before it is first called.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part: builds the scene, turns typed commands into touches and contacts, runs the
/// frames, and shows the screen as text.
/// </summary>
public static class Play
{
    /// <summary>Game time that a command other than wait lets pass; a touch's frames come first.</summary>
    public const float CommandTime = 0.5f;

    public static int Main(string[] args)
    {
        int goal = 10;
        float time = 0;
        // Exit code 2 means the mode is missing or the goal or time did not parse. The time is
        // parsed with the invariant culture, so "1.5" is read the same way in any locale.
        if (args.Length == 0 || (args.Length > 1 && !int.TryParse(args[1], out goal))
            || (args.Length > 2 && !float.TryParse(args[2], NumberStyles.Float, CultureInfo.InvariantCulture, out time)))
        {
            Console.WriteLine("usage: MODE [GOAL] [TIME]");
            return 2;
        }
        try
        {
            // A time is passed only when one was given: null selects the normal refilling timer, a
            // negative time means no timer, and any other value is a fixed time.
            Scene.Build(args[0], goal, args.Length > 2 ? time : (float?)null);
        }
        catch (ArgumentException e)
        {
            Console.WriteLine(e.Message);
            return 2;
        }
        Console.WriteLine("commands: tap, click NAME, swish, rim, ground, wait SECONDS, quit");
        Console.Write(Screen());
        string line;
        // Blank lines are skipped without reprinting the screen. Command relies on this, because
        // it reads the first word without checking that one exists.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length == 0)
                continue;
            string error = Command(line);
            Console.Write(error != null ? error + "\n" : Screen());
        }
        return 0;
    }

    /// <summary>Carries out one command; returns a line saying what is wrong, or null.</summary>
    public static string Command(string line)
    {
        // The line is split into at most two parts, the command word and the rest, so the argument
        // keeps any inner spaces.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            // The touch gets 2/60 s of frames of its own, and then the shared CommandTime is added
            // after the switch.
            case "tap":
                Input.Touch(Scene.Playfield);
                Engine.Run(2f / 60);
                break;
            case "click":
                // Buttons are matched by exact object name, such as "play-again".
                // FindObjectsOfType returns only active objects, so a button on a hidden panel
                // counts as absent.
                Selectable button = UnityEngine.Object.FindObjectsOfType<Selectable>().FirstOrDefault(b => b.name == argument);
                if (!button)
                    return "no button named '" + argument + "' on the screen";
                Input.Touch(button.transform.position);
                Engine.Run(2f / 60);
                break;
            case "swish":
            case "rim":
                // The ball in play is taken to be the Ball above the shared net collider. If the
                // collider is not under a ball, the command fails.
                Collider2D net = HoopsManager.instance.HoopNetCollider;
                Ball ball = net.GetComponentInParent<Ball>();
                if (!ball)
                    return "no ball in play";
                // The current hoop: the one not leaving, whose border collider is still enabled.
                Hoop hoop = UnityEngine.Object.FindObjectsOfType<Hoop>().FirstOrDefault(h => h.references.borderCollider.enabled);
                if (!hoop)
                    return "no hoop in play";
                // A rim shot sends a collision with the ball first and then the same net trigger
                // as a swish, so both shots pass through the net.
                if (words[0] == "rim")
                    hoop.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(ball.GetComponent<Collider2D>()));
                hoop.gameObject.SendMessage("OnTriggerEnter2D", net);
                break;
            case "ground":
                Collider2D ground = UnityEngine.Object.FindObjectsOfType<Collider2D>().First(c => c.CompareTag("Ground"));
                // Every active ball gets the ground contact, and each ball hands it to the current
                // mode.
                foreach (Ball b in UnityEngine.Object.FindObjectsOfType<Ball>())
                    b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(ground));
                break;
            case "wait":
                // Only finite, non-negative seconds are accepted, e.g. "wait 1.5". Wait returns
                // early, so only the requested time passes and no CommandTime is added.
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || !float.IsFinite(seconds) || seconds < 0)
                    return "wait takes a number of seconds";
                Engine.Run(seconds);
                return null;
            default:
                return "unknown command '" + words[0] + "'";
        }
        // Every other successful command lets 0.5 s of game time pass after its own frames.
        Engine.Run(CommandTime);
        return null;
    }

    /// <summary>Every active text, panel and button, and the timer bar.</summary>
    public static string Screen()
    {
        var screen = new StringBuilder();
        screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "--- {0:F2} s ---", UnityEngine.Time.time));
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text.Length > 0))
            screen.AppendLine(text.name + ": " + text.text.Replace("\n", " "));
        // Panels are the active Images that belong to no button and are not the timer bar; the
        // timer bar is drawn separately below.
        string[] panels = UnityEngine.Object.FindObjectsOfType<Image>()
            .Where(i => !i.GetComponent<Selectable>() && i != UIManager.instance.references.timerBar).Select(i => i.name).ToArray();
        screen.AppendLine("panels: " + string.Join(", ", panels));
        screen.AppendLine("buttons: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Selectable>().Select(b => b.name)));
        Image bar = UIManager.instance.references.timerBar;
        if (bar.gameObject.activeInHierarchy)
        {
            // The bar is 20 characters wide. For example, a fillAmount of 0.42 gives 8.4, which
            // rounds to 8 '#' followed by 12 '.'.
            int filled = (int)Math.Round(bar.fillAmount * 20);
            screen.AppendLine("timer: [" + new string('#', filled) + new string('.', 20 - filled) + "]");
        }
        return screen.ToString();
    }
}
