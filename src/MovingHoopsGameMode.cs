using UnityEngine;

using DG.Tweening;

/// <summary>
/// Describes game hypertype : real time game
/// </summary>
public class MovingHoopsGameMode : NormalLikeWithoutMultGameMode {
    /// <summary>
    /// Holds only the most recent patrol tween; an older hoop's loop is no longer reachable from
    /// here.
    /// </summary>
    private Tween pathTween;

    /// <summary>
    /// Same as the base spawn, but once the slide-in ends the hoop patrols between -0.5 and 5 with
    /// no end.
    /// </summary>
    protected override void CreateHoop() 
    {    
        if(isGameOver)
            return;

        // set the side of the new hoop
        bool left = (direction == NormalLikeGameMode.DIRECTION_LEFT) ? true : false;

        // get the hoop
        var newHoop = (left) ? HoopsManager.instance.GetNextLeft() : HoopsManager.instance.GetNextRight();
        
        newHoop.gameObject.SetActive(true);

        // reset the hoop stat (physics, etc.)
        newHoop.ResetHoop();

        // disable the hoop joints physics
        newHoop.DisableJointPhysics();

        // Starts at x = ±8.5, off screen; the height is drawn from 0 to 5, inside the patrol
        // range.
        newHoop.transform.position = new Vector3(
                    (left) ? -8.5f : 8.5f,
                    Random.Range(0f, 5f),
                    0
                );

        newHoop.SetHoopCollider(HoopsManager.instance.HoopNetCollider);
        // The patrol is set up in OnComplete so that it starts from the final x of ±4.5.
        newHoop.transform.DOMoveX((left) ? -4.5f : 4.5f, 0.5f).SetEase(Ease.OutCirc).OnComplete(() =>
        {
            float rand = Random.value;
            // A coin flip picks whether the hoop moves down first or up first.
            if(rand < 0.5f)
            {
                // The first and last points are the same, so looping (-1 = infinite) is seamless;
                // each lap takes 1 to 2 s.
                pathTween = newHoop.transform.DOPath(
                    new Vector3[]{
                        newHoop.transform.position,

                        new Vector3(newHoop.transform.position.x, -0.5f, 0),
                        new Vector3(newHoop.transform.position.x, 5, 0),

                        newHoop.transform.position
                    },
                    Random.Range(1f, 2),
                    PathType.Linear,
                    PathMode.Sidescroller2D
                ).SetEase(Ease.Linear).SetLoops(-1);
            } else {
                pathTween = newHoop.transform.DOPath(
                    new Vector3[]{
                        newHoop.transform.position,

                        new Vector3(newHoop.transform.position.x, 5, 0),
                        new Vector3(newHoop.transform.position.x, -0.5f, 0),

                        newHoop.transform.position
                    },
                    Random.Range(1f, 2),
                    PathType.Linear,
                    PathMode.Sidescroller2D
                ).SetEase(Ease.Linear).SetLoops(-1);
            }
        });

        currentHoop = newHoop;

        newHoop.EnableColliders(true);
    }

    // Remove the given hoop
    protected override void RemoveHoop(Hoop hoop)
    {
        // Kill the patrol before the exit move; both tweens drive the same transform.
        if(pathTween != null)
        {
            pathTween.Kill();
        }
        // A slide-in still running is killed too, so its completion starts no patrol on this hoop.
        hoop.transform.DOKill();

        // The exit side comes from the hoop's x, not from `direction`, which has already flipped
        // on scoring.
        bool left = (hoop.transform.position.x < 0) ? true : false;

        // set the hoop borders one way colliders
        hoop.DisableBorderCollider();

        // The net collider goes at 0.7 s, while the hoop is already leaving after its 0.5 s delay.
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
            // Removed again here so it is gone even if this completes before the 0.7 s callback.
            hoop.RemoveHoopCollider();
            hoop.StopBurn();
            
            // Wait for hoop animation before freeing it from the pool
            DOTween.Sequence().AppendInterval(2).AppendCallback(() => {

                // Returned to the pool 2 s after leaving the screen, so its animations play out
                // first.
                hoop.IsHoopActive = false;
                hoop.gameObject.SetActive(false);
            });
        });
    }
}
