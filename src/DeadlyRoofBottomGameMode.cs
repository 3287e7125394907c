/*
 * Changes only where hoops appear in this mode. Each hoop enters from off screen at x = ±8.5 with
 * a random height between -1 and 3.5, then slides to a fixed x = ±4.5 over 0.5 s.
 */
using UnityEngine;
using DG.Tweening;

public class DeadlyRoofBottomGameMode : NormalLikeWithoutMultGameMode
{
    protected override void CreateHoop()
    {
        if (isGameOver)
            return;

        bool isLeft = direction == NormalLikeGameMode.DIRECTION_LEFT;
        Hoop newHoop = isLeft ? HoopsManager.instance.GetNextLeft() : HoopsManager.instance.GetNextRight();

        newHoop.gameObject.SetActive(true);

        newHoop.ResetHoop();

        newHoop.transform.position = new Vector3(isLeft ? -8.5f : 8.5f, UnityEngine.Random.Range(-1f, 3.5f), 0f);

        newHoop.SetHoopCollider(HoopsManager.instance.HoopNetCollider);

        newHoop.transform.DOMoveX(isLeft ? -4.5f : 4.5f, 0.5f).SetEase(Ease.OutBack);

        currentHoop = newHoop;

        newHoop.EnableColliders(true);
    }
}
