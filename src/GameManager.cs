using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The start: creates the current challenge's mode, and gives a fresh mode for each new run. The
/// ready screen's button starts the run.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public GameMode CurrentMode { get; private set; }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        StartMode();
    }

    public void PlayAgain()
    {
        CurrentMode.DestroyMode();
        StartMode();
    }

    public bool IsPointerOverUIObject(Vector3 screenPosition)
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = new Vector2(screenPosition.x, screenPosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        return results.Count > 0;
    }

    private void StartMode()
    {
        ChallengeManager.instance.CurrentChallenge.ResetPoints();
        CurrentMode = Instantiate(ChallengeManager.instance.CurrentChallenge.mode);
        CurrentMode.InitMode();
    }
}
