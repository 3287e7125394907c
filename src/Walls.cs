/*
 * Turns the left and right wall objects on or off, with one flag for each.
 */
using UnityEngine;

public class Walls : MonoBehaviour
{
    public GameObject leftWall;
    public GameObject rightWall;

    public void EnableWalls(bool left, bool right)
    {
        leftWall.SetActive(left);
        rightWall.SetActive(right);
    }
}
