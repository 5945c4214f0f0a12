/*
 * Starts each seamark's animation once game time passes a random point between 0 and 2 seconds.
 */
using UnityEngine;

public class Seamark : MonoBehaviour 
{
	private float StartAnimationAfter;

	void Start()
	{
		StartAnimationAfter = Random.Range(0f, 2f);
	}

	void Update()
	{
		if(Time.time > StartAnimationAfter) {
			animation.Play();
		}
	}
}
