/*
 * Exposes one scene-set BallParameters field through a static instance assigned in Awake.
 */
using UnityEngine;

public class InventoryManager : MonoBehaviour
{
    public static InventoryManager instance;

    public BallParameters CurrentBallParameters;

    void Awake()
    {
        instance = this;
    }
}
