/*
 * Scrolls the material's main texture offset each physics step at speedX and speedY per second,
 * starting from the offset the material has when this object wakes.
 */
using UnityEngine;

public class WaterOffset : MonoBehaviour 
{
	public float speedX = 0.1f, speedY = 0.1f;
	
	float curX, curY;
	
	void Awake () {
		curX = renderer.material.mainTextureOffset.x;
		curY = renderer.material.mainTextureOffset.y;
	}
	
	void FixedUpdate () 
	{
		curX += Time.fixedDeltaTime * speedX;
		curY += Time.fixedDeltaTime * speedY;
		renderer.material.SetTextureOffset ("_MainTex", new Vector2(curX, curY) );
	}
}
