using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The start: creates the current challenge's mode, starts the run on a tap on the playfield, and
/// gives a fresh mode for each new run.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public GameMode CurrentMode { get; private set; }

    private bool runStarted;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        StartMode();
    }

    /// <summary>
    /// Read after the modes' Update, so the tap that starts a run is not also taken as a bounce.
    /// </summary>
    void LateUpdate()
    {
        if (!runStarted && CurrentMode && Input.GetMouseButtonDown(0) && !IsPointerOverUIObject(Input.mousePosition))
        {
            runStarted = true;
            CurrentMode.GameStart();
        }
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
        runStarted = false;
    }
}
