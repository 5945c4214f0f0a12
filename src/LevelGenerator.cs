/*
 * Builds and recycles the course. Start places the side borders from a screen-corner raycast,
 * builds ten water segments once and calls GenerateNewLevel, which lays ten pylons as children of
 * this object. While the plane is flying, Update checks every 0.2 s and moves the first pylon to
 * one offset beyond the last, then makes it the last sibling. It moves the first water segment
 * forward by the whole strip in the same way. Because of this, a fixed set of objects repeats
 * endlessly, with child order kept in z order.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelGenerator : MonoBehaviour {

	public Transform Pylon;
	public Transform Seamark;
	public Transform Airplane;

	public float PylonsOffset = 30f;
	public float PylonsStart = 50f;

	public Transform WaterParent;
	public Transform[] WaterParts;
	public Transform WaterTop;
	public Transform WaterFish;
	public Transform Cloud;

	public Transform LeftBorder;
	public Transform RightBorder;

	public float WaterSize = 67f;
	public float WaterStart = -10f;

	private float LastCheck;
	private PlaneScript AirplaneScript;

	void Awake()
	{
	}

	// Use this for initialization
	void Start () 
	{
		AirplaneScript = Airplane.GetComponent<PlaneScript>();

		// The ray goes through the bottom-left screen pixel. The x of the hit gives the left edge,
		// mirrored for the right. If nothing is hit, the borders keep their positions.
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(0, 0, 0));
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit)) {
			LeftBorder.position = new Vector3(hit.point.x, 0, 0);
			RightBorder.position = new Vector3(-hit.point.x, 0, 0);
		}

		CreateWaterParts();
		GenerateNewLevel();
	}

	void CreateWaterParts() {
		int noSmallFishCounter = 0;
		int cloudCounter = 0;

		Vector3 waterScale;
		// Width is scaled by aspect relative to 0.625; for example, an aspect of 0.5625 gives 0.9.
		waterScale = new Vector3(Camera.main.aspect / 0.625f, 1, 1);

		for(int i = 0; i < 10; i++) {
			GameObject obj = new GameObject("waterpart" + i);
			obj.transform.SetParent(WaterParent);
			// Segment i sits at WaterStart + WaterSize*i, so with the defaults at -10, 57, 124 and
			// so on.
			obj.transform.localPosition = new Vector3(0, 0, WaterStart + WaterSize * i);

			for(int j = 0; j < 2; j++) {
				Transform part = Instantiate(WaterParts[Random.Range(0, WaterParts.Length)]) as Transform;
				part.SetParent(obj.transform);
				part.localPosition = new Vector3(0, -3.5f, 0);
				part.localScale = waterScale;

				// rotate
				if(j == 1) {
					part.Rotate(new Vector3(0, 180, 0));
				}
			}

			// top
			Transform partTop = Instantiate(WaterTop) as Transform;
			partTop.SetParent(obj.transform);
			partTop.localPosition = new Vector3(0, 2.7f, 0);
			partTop.localScale = waterScale;

			// fish
			if(((Random.Range(0, 10) < 4 && noSmallFishCounter > 0) || noSmallFishCounter > 2)) {
				noSmallFishCounter = 0;

				// smallfish
				int count = Random.Range(1, 4);

				List<Transform> listPos = new List<Transform>();

				for(int n = 0; n < count; n++) {
					Transform smallfishObj = Instantiate(WaterFish) as Transform;
					smallfishObj.SetParent(obj.transform);

					// Positions are redrawn until the fish is at least 17 units from every earlier
					// fish in this segment; the first fish is accepted at once because the empty
					// list leaves min at 999.
					float min = 999;
					do {
						// random position
						smallfishObj.localPosition = new Vector3(Random.Range(-20f, 20f), Random.Range(1f, 2.1f), Random.Range(-15f, 15f));

						// check distance to existing smallfish
						min = 999;
						foreach(Transform t in listPos) {							
							float distance = Vector3.Distance(smallfishObj.localPosition, t.localPosition);
							if(distance < min) {
								min = distance;
							}
						}

					} while(min < 17);

					smallfishObj.Rotate(new Vector3(0, Random.Range(0f, 359f), 0));

					listPos.Add(smallfishObj);
				}
			} else {
				noSmallFishCounter++;
			}

			// clouds
			if(((Random.Range(0, 10) < 3 && cloudCounter > 0) || cloudCounter > 3)) {
				cloudCounter = 0;

				// cloud
				Transform cloudObj = Instantiate(Cloud) as Transform;
				cloudObj.SetParent(obj.transform);
				float scale = Random.Range(0.8f, 2f);
				cloudObj.localScale = new Vector3(scale, scale, scale);
				cloudObj.localPosition = new Vector3(Random.Range(-20f, 20f), Random.Range(21f, 23f), Random.Range(-15f, 15f));

			} else {
				cloudCounter++;
			}
		}

	}

	public void GenerateNewLevel() {

		float startPosX = 0f;

		// remove old level
		foreach(Transform child in transform) {
			Destroy(child.gameObject);
		}

		for(int i = 0; i < 10; i++) {
			Transform pylon = Instantiate(Pylon) as Transform;
			pylon.SetParent(transform);

			// Pylon x stays within ±11.9, and each pylon after the first goes on the opposite side
			// of the previous one (negative if the previous was exactly 0).
			float borderMaxX = 11.9f;
			float borderMinX = 0f; // pomoc w zniwelowaniu trudnoœci w przelocie, jeœli ostatni pylon by³ np grubo wychylony w prawo
			if(i % 2 == 0) {
				// On even indices the minimum offset narrows the range toward the edge. For
				// example, a previous x of -8 gives a minimum of 2.9 and a range of [2.9, 11.9]; a
				// previous x of 2 gives [-11.9, -8.9].
				borderMinX = borderMaxX - Mathf.Abs(startPosX) - 1f;
			}

			float x = 0f;
			if(i == 0) {
				x = Random.Range(-borderMaxX, borderMaxX);
			}

			if(i > 0) {
				if(startPosX < 0) {
					x = Random.Range(borderMinX, borderMaxX);
				} else {
					x = Random.Range(-borderMaxX, -borderMinX);
				}
			}

			startPosX = x;

			// With the defaults the pylons stand at z = 50, 80, ..., 320.
			pylon.position = new Vector3(x, 0f, PylonsStart + i * PylonsOffset);

			// seamarks
			for(float sx = -borderMaxX * 2f; sx < borderMaxX * 2f; sx += 9.0f) {
				if(sx < x - 18f || sx > x + 18f) {
					Transform seamark = Instantiate(Seamark) as Transform;
					seamark.SetParent(pylon);
					Vector3 pos = pylon.position;
					pos.x = sx;
					seamark.position = pos;

					seamark.Rotate(new Vector3(0f, Random.Range(0f, 359f), 0f));
				}
			}
		}

		// Lines up the water segments from WaterStart again in their current child order, undoing
		// earlier recycling shifts.
		float waterStart = WaterStart;
		if(WaterParent != null) {
			foreach(Transform child in WaterParent) {
				Vector3 pos = child.position;
				pos.z = waterStart;
				child.position = pos;
				waterStart += WaterSize;
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Time.time > LastCheck + 0.2f) {
			LastCheck = Time.time;

			if(AirplaneScript.State != PlaneScript.PlaneState.Flying) {
				return;
			}

			// add new pylons
			Transform firstPylon = transform.GetChild(0);
			Vector3 pos = firstPylon.position;
			Vector3 lastPylonPos = transform.GetChild(transform.childCount - 1).position;


			if(Airplane.position.z - pos.z > PylonsStart * 2f) {
				pos.z = lastPylonPos.z + PylonsOffset;
				firstPylon.position = pos;

				// turn to end of list
				firstPylon.SetAsLastSibling();

				Pylon ps = firstPylon.GetComponent<Pylon>();
				// Lights from the previous pass are reset before the pylon comes up again.
				ps.TurnOffLights();
			}

			// water
			if(WaterParent != null) {
				Transform firstWaterPart = WaterParent.GetChild(0);
				Vector3 waterPos = firstWaterPart.position;
				// A segment moves once the plane is 1.2 segments past its start. It jumps by the
				// whole strip length (670 with ten segments of 67), which lands it just after the
				// last segment.
				if(Airplane.position.z > waterPos.z + WaterSize * 1.2f) {
					waterPos.z += WaterSize * WaterParent.childCount;
					firstWaterPart.position = waterPos;

					// turn to end of list
					firstWaterPart.SetAsLastSibling();
				}
			}
		}
	}
}
