using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools the hoops of each side, and holds the net collider that rides on the ball in play.
/// </summary>
public class HoopsManager : MonoBehaviour
{
    public static HoopsManager instance;

    public Collider2D HoopNetCollider;
    public Hoop leftHoopPrefab;
    public Hoop rightHoopPrefab;

    private readonly List<Hoop> leftPool = new List<Hoop>();
    private readonly List<Hoop> rightPool = new List<Hoop>();

    void Awake()
    {
        instance = this;
    }

    public Hoop GetNextLeft()
    {
        return GetNext(leftPool, leftHoopPrefab);
    }

    public Hoop GetNextRight()
    {
        return GetNext(rightPool, rightHoopPrefab);
    }

    /// <summary>
    /// Destroys the hoops waiting in the pools; hoops in use finish their moves and go back to
    /// the pool as usual.
    /// </summary>
    public void ResetPool()
    {
        foreach (List<Hoop> pool in new[] { leftPool, rightPool })
        {
            foreach (Hoop hoop in pool.FindAll(h => !h.IsHoopActive))
                Destroy(hoop.gameObject);
            pool.RemoveAll(h => !h.IsHoopActive);
        }
    }

    private Hoop GetNext(List<Hoop> pool, Hoop prefab)
    {
        Hoop hoop = pool.Find(h => !h.IsHoopActive);
        if (hoop == null)
        {
            hoop = Instantiate(prefab, transform);
            pool.Add(hoop);
        }
        hoop.IsHoopActive = true;
        return hoop;
    }
}
