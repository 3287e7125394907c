using UnityEngine;
using DG.Tweening;

/// <summary>
/// Hoop variant: after sliding in, each hoop patrols vertically between -0.5 and 4 on an endless
/// linear loop.
/// </summary>
public class MeteorJamWithMovingHoopsGameMode : MeteorJamMode {
    /// <summary>
    /// Only the latest hoop's loop is held here, so RemoveHoop kills the newest path whichever hoop
    /// it is given.
    /// </summary>
    private Tween pathTween;

    protected override void CreateHoop() 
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

        // disable the hoop joints physics
        newHoop.DisableJointPhysics();

        // Spawns off screen at x = ±8.5 so the slide to ±4.5 brings it into view; starting height
        // is drawn from -0.5 to 4, the same band the patrol covers.
        newHoop.transform.position = new Vector3(
                    (left) ? -8.5f : 8.5f,
                    Random.Range(-0.5f, 4),
                    0
                );

        newHoop.SetHoopCollider(HoopsManager.instance.HoopNetCollider);
        // The patrol starts only after the slide ends, so the path begins from the settled x of
        // ±4.5 rather than mid-slide.
        newHoop.transform.DOMoveX((left) ? -4.5f : 4.5f, 0.5f).SetEase(Ease.OutCirc).OnComplete(() =>
        {
            float rand = Random.value;
            // Even odds of moving down first or up first, so the first direction cannot be
            // predicted.
            if(rand < 0.5f)
            {
                // The path ends where it starts, so with infinite loops it does not jump; each lap
                // lasts a random 1 to 2 seconds.
                pathTween = newHoop.transform.DOPath(
                    new Vector3[]{
                        newHoop.transform.position,

                        new Vector3(newHoop.transform.position.x, -0.5f, 0),
                        new Vector3(newHoop.transform.position.x, 4, 0),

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

                        new Vector3(newHoop.transform.position.x, 4, 0),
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
        // Must stop before the slide-out; otherwise the infinite path keeps moving the hoop while
        // it leaves.
        if(pathTween != null)
        {
            pathTween.Kill();
        }
        // A slide-in still running is killed too, so its completion starts no patrol on this hoop.
        hoop.transform.DOKill();

        // The side is read from the current x, so a hoop keeps exiting to its own edge even after
        // the direction changes.
        bool left = (hoop.transform.position.x < 0) ? true : false;

        // set the hoop borders one way colliders
        hoop.DisableBorderCollider();

        // Drops the net collider after 0.7 s, a little after the slide-out starts at 0.5 s.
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
            // Also removed here in case the slide finishes before the 0.7 s callback runs.
            hoop.RemoveHoopCollider();
            hoop.StopBurn();
            
            // Wait for hoop animation before freeing it from the pool
            DOTween.Sequence().AppendInterval(2).AppendCallback(() => {

                // The hoop stays active for 2 more seconds so its animations can finish before the
                // pool hands it out again.
                hoop.IsHoopActive = false;
                hoop.gameObject.SetActive(false);
            });
        });
    }
}
