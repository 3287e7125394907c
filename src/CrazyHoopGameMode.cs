/*
 * A game mode variant whose hoops never settle in place: each new hoop starts at the spawn edge
 * and then keeps jumping between random points on its side until it is removed. CreateHoop starts
 * a loop in MoveHoopToRandomPos, where each finished move queues the next one, and RemoveHoop
 * kills the current hoop's tweens to end that loop before sliding the hoop out.
 */
using UnityEngine;
using DG.Tweening;
using fbs;

public class CrazyHoopGameMode : NormalLikeWithoutMultGameMode
{
	public float minMoveTime = 0.3f; 
	public float maxMoveTime = 1f; 
	protected override void CreateHoop()
	{
		if (isGameOver) return;

		bool left = direction == DIRECTION_LEFT;

		Hoop hoop = left ? HoopsManager.instance.GetNextLeft() : HoopsManager.instance.GetNextRight();
		hoop.gameObject.SetActive(true);
		hoop.ResetHoop();
		// The hoop moves constantly, so its joint physics is turned off here.
		hoop.DisableJointPhysics();
		hoop.transform.position = new Vector3(left ? -8.5f : 8.5f, Random.Range(0f, 5f), 0);
		hoop.SetHoopCollider(HoopsManager.instance.HoopNetCollider);
		currentHoop = hoop ;

		MoveHoopToRandomPos();

		hoop.EnableColliders(true);
	}

	protected override void RemoveHoop(Hoop hoop)
	{
		// Stops the endless random-move chain, whose OnComplete would otherwise start a new move
		// and fight the exit slide.
		currentHoop.transform.DOKill();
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
				hoop.IsHoopActive = false; hoop.gameObject.SetActive(false);
			});
		});
	}

	void MoveHoopToRandomPos()
    {
		if(currentHoop)
        {
			// Kills any running move first so that only one move tween drives the hoop at a time.
			currentHoop.transform.DOKill();
			currentHoop.transform.DOMove(GetRandomPosition(), Random.Range(minMoveTime, maxMoveTime)).SetEase(Ease.OutBack).OnComplete(MoveHoopToRandomPos);
        }
    }

	Vector3 GetRandomPosition()
    {
		// Targets stay on the current side: |x| from 1.5 to 3.5 and y from -1 to 5.
		var left = direction == DIRECTION_LEFT;
		if (left)
		{ return new Vector3(Random.Range(-3.5f, -1.5f), Random.Range(-1f, 5f), 0f); }
		else
		{ return new Vector3(Random.Range(1.5f, 3.5f), Random.Range(-1f, 5f), 0); }
	}
}
