using UnityEngine;

/// <summary>
/// The ball: impulses whose x follows the current direction, and its fire. Hitting the ground is
/// handed to the current mode.
/// </summary>
public class Ball : MonoBehaviour
{
    [System.Serializable]
    public class References
    {
        public Rigidbody2D rigid2d;
        public GameObject fire;
        public GameObject softFire;
    }

    public References references = new References();

    private int direction = 1;

    public bool IsBurning { get; private set; }

    public void UpdateBallDirection(int d)
    {
        direction = d;
    }

    public void FirstImpulse(Vector2 force)
    {
        AddImpulse(force);
    }

    /// <summary>
    /// Each impulse replaces the ball's velocity, so every tap gives the same bounce. A kinematic
    /// ball, held before its first tap, is set free by it.
    /// </summary>
    public void AddImpulse(Vector2 force)
    {
        references.rigid2d.bodyType = RigidbodyType2D.Dynamic;
        references.rigid2d.velocity = Vector2.zero;
        references.rigid2d.AddForce(new Vector2(force.x * direction, force.y), ForceMode2D.Impulse);
    }

    public void StartBurn()
    {
        IsBurning = true;
        references.fire.SetActive(true);
    }

    public void StopBurn()
    {
        IsBurning = false;
        references.fire.SetActive(false);
    }

    public void SoftBurn()
    {
        references.softFire.SetActive(true);
    }

    public void StopSoftBurn()
    {
        references.softFire.SetActive(false);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ground"))
            GameManager.instance.CurrentMode.OnTouchGround(this);
    }
}
