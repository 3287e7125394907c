/*
 * A ball asset: its prefab and its swish colours, normal and on fire.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Ball Parameters")]
public class BallParameters : ScriptableObject
{
    public Ball Prefab;
    public Color NormalSwishColor = Color.white;
    public Color OnFireSwishColor = new Color(1, 0.5f, 0);
}
