/*
 * Keeps a 10% moving average of frame time, skipping frames while time is paused, and reports its
 * reciprocal as FPS.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour {

	float deltaTime = 0.0f;

	void LateUpdate () {
		if (Time.timeScale > 0)
		{
			deltaTime += (Time.deltaTime - deltaTime) * 0.1f ;
		}
	}
    
    public float GetCurrentFPS()
    {
		return 1.0f / deltaTime;
    }
}
