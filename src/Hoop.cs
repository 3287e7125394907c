/*
 * Tracks one shot at one hoop. ResetHoop clears the flags and restores the border collider, the
 * dynamic net joints and the hidden effects. The mode then passes in, through SetHoopCollider, the
 * net collider that rides on the ball. A collision from anything under a Ball, while the rim
 * collider is enabled, marks the rim as touched. The first entry of that exact collider into the
 * enabled net trigger calls the current mode's OnScoring, with swish true only if the rim was
 * untouched.
 */
using UnityEngine;

/// <summary>
/// A hoop from the pool. The ball's net collider passing through its net trigger scores once per
/// ResetHoop, as a swish when the ball has not touched the rim.
/// </summary>
public class Hoop : MonoBehaviour
{
    [System.Serializable]
    public class References
    {
        public Collider2D rimCollider;
        public Collider2D borderCollider;
        public Collider2D netTrigger;
        public Rigidbody2D[] netJoints;
        public GameObject fire;
        public GameObject swish;
    }

    public References references = new References();

    /// <summary>Taken from the pool; cleared by the mode once the hoop is done with.</summary>
    public bool IsHoopActive;

    private Collider2D hoopCollider;
    private bool rimTouched;
    private bool scored;

    public void ResetHoop()
    {
        rimTouched = false;
        scored = false;
        references.borderCollider.enabled = true;
        foreach (Rigidbody2D joint in references.netJoints)
            joint.bodyType = RigidbodyType2D.Dynamic;
        references.fire.SetActive(false);
        references.swish.SetActive(false);
    }

    public void EnableColliders(bool enable)
    {
        references.rimCollider.enabled = enable;
        references.borderCollider.enabled = enable;
        references.netTrigger.enabled = enable;
    }

    public void DisableBorderCollider()
    {
        references.borderCollider.enabled = false;
    }

    /// <summary>
    /// Kinematic joints stop following the physics; ResetHoop turns them back to Dynamic.
    /// </summary>
    public void DisableJointPhysics()
    {
        foreach (Rigidbody2D joint in references.netJoints)
            joint.bodyType = RigidbodyType2D.Kinematic;
    }

    /// <summary>
    /// While hoopCollider is null, before the first call or after RemoveHoopCollider, no trigger
    /// entry can match, so nothing scores.
    /// </summary>
    public void SetHoopCollider(Collider2D netCollider)
    {
        hoopCollider = netCollider;
    }

    public void RemoveHoopCollider()
    {
        hoopCollider = null;
    }

    public void Burn()
    {
        references.fire.SetActive(true);
    }

    public void StopBurn()
    {
        references.fire.SetActive(false);
    }

    public void Swish()
    {
        references.swish.SetActive(true);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (references.rimCollider.enabled && collision.gameObject.GetComponentInParent<Ball>())
            rimTouched = true;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Each of these returns keeps a shot from scoring twice, scoring through some other
        // collider, or scoring while the net trigger is off.
        if (scored || other != hoopCollider || !references.netTrigger.enabled)
            return;

        scored = true;
        GameManager.instance.CurrentMode.OnScoring(other.GetComponentInParent<Ball>(), this, !rimTouched);
    }
}
