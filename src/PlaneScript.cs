/*
 * Moves and steers the player's plane and reports scoring and crashes to GameManager. The state
 * goes from Idle to Flying in StartFlying, to Crashed in Crash, and back to Idle in NewGame. While
 * flying, the plane moves forward at Speed and drifts sideways in proportion to its yaw. Each tap
 * flips Direction, which UpdateRotating turns into roll and yaw. Triggers named AddPoint score a
 * point; other triggers and collisions crash the plane, and GameManager.Crash follows two seconds
 * later.
 */
using UnityEngine;

public class PlaneScript : MonoBehaviour {

	public GameManager Game;
	public Transform StaticObjects;

	public Transform ParticleHitPylon;

	public float Speed = 10f;
	public float SpeedX = 50f;
	public float SpeedRotate = 0.1f;
	public float SpeedRotateZ = 0.1f;
	public float MaxRotation = 0.4f;

	/// <summary>
	/// 0 means no steering yet. The sign gives the turning side; the size is 1 after a tap and 0.2
	/// for the first gentle drift.
	/// </summary>
	private float Direction = 1f;

	public GameObject[] Camouflages;

	public enum PlaneState {
		Idle,
		Flying,
		Crashed
	}
	public PlaneState State;

	private Vector3 OriginalPosition;

	// Use this for initialization
	void Start() 
	{
		OriginalPosition = transform.position;
	}

	// Update is called once per frame
	void Update () 
	{
		if(State == PlaneState.Flying || State == PlaneState.Crashed) {
			// Uses the raw quaternion y component rather than an angle: y = 0.1 with SpeedX 50
			// gives a velocity of (5, 0, 1) times Speed.
			float x = SpeedX * transform.rotation.y;
			if(State == PlaneState.Flying) {
				transform.position += new Vector3(x, 0, 1) * Speed * Time.smoothDeltaTime;
			} else {
				// After a crash the plane keeps moving along its facing direction instead.
				transform.position += transform.forward * Speed * Time.smoothDeltaTime;
			}
			
			UpdateRotating();
		}

		// update static object position
		if(State == PlaneState.Flying) {
			// The camera rig follows the plane's z only after the plane passes z = 0.
			if(transform.position.z > 0f) {
				Vector3 pos = StaticObjects.position;
				pos.z = transform.position.z;
				StaticObjects.position = pos;
			}
		}
	}

	public void StartFlying(int camouflage) {
		for(int i = 0; i < Camouflages.Length; i++) {
			Camouflages[i].SetActive(i == camouflage);
		}

		// Direction 0 keeps the plane straight until it crosses z = 0.
		Direction = 0f;
		State = PlaneState.Flying;

		// reset X position and rotation
		Vector3 pos = transform.position;
		pos.x = 0f;
		transform.position = pos;
		transform.eulerAngles = Vector3.zero;

		audio.Play();
	}

	void SetRandomDirection() {
		if(Direction == 0f) {
			if(Random.Range(0, 100) < 50) {
				Direction = 1f;
			} else {
				Direction = -1f;
			}
		}
	}

	void UpdateRotating() {

		// initializing flight rotation
		if(State == PlaneState.Flying) {
			if(transform.position.z > 0f) {
				if(Direction == 0f) {
					// On the first frame past z = 0, a random side is picked at 0.2 strength.
					SetRandomDirection();
					Direction *= 0.2f;
				}

				if(Input.GetMouseButtonDown(0)) {
					// This only acts if Direction is still 0; the sign is then flipped at full
					// strength.
					SetRandomDirection();

					// change rotation direction
					if(Direction < 0) {
						Direction = 1;
					} else {
						Direction = -1;
					}
				}
			}
		}
			

		// main plane rotation
		if(Mathf.Abs(Direction) > 0f) {
			Quaternion angles = transform.localRotation;

			// The target roll is MaxRotation times Direction plus the current yaw component, and
			// roll eases toward it.
			float max = MaxRotation * Direction + angles.y;
			angles.z = Mathf.Lerp(angles.z, max, Time.smoothDeltaTime * SpeedRotateZ);

			// Yaw changes only once roll has the same sign as Direction, and only while it stays
			// inside ±MaxRotation.
			if((Direction > 0 && angles.z > 0f) || (Direction < 0f && angles.z < 0f)) {
				float m = Time.smoothDeltaTime * SpeedRotate * Direction;
				if((angles.y - m) > -MaxRotation && (angles.y - m) < MaxRotation)
					angles.y -= m;
			}
			transform.localRotation = angles;

			// plane audio pitch
			audio.pitch = Mathf.Abs(angles.z)*0.4f + 0.7f;

			// center plane on flight line
			Vector3 pos = transform.position;
			pos.y = OriginalPosition.y;
			transform.position = pos;
		}
	}

	void OnTriggerEnter(Collider other) {		
		if(State == PlaneState.Flying) {
			// The trigger's name decides the outcome; the parent pylon, if any, shows green for a
			// point and red for a crash.
			Pylon pylon = other.transform.parent.GetComponent<Pylon>();

			if(other.name == "AddPoint") {
				Game.AddPoint();

				if(pylon != null) {
					pylon.TurnOnLights(false);
				}

			} else if(other.name == "FlyBySound") {
				other.audio.Play();
			} else {
				Crash();

				if(pylon != null) {
					pylon.TurnOnLights(true);
				}
			}
		}
	}

	void OnCollisionEnter(Collision collision) {
		Transform particle = Instantiate(ParticleHitPylon) as Transform;
		particle.position = collision.contacts[0].point;
		particle.eulerAngles = transform.eulerAngles; 

		// hit a pylon
		Pylon pylon = collision.collider.transform.parent.parent.GetComponent<Pylon>();
		pylon.Crash(collision.collider);
		Crash();
	}

	void Crash() {
		// Later hits during a crash do not restart the sound or the timer. SetRandomDirection
		// makes a plane that never steered still turn as it goes down.
		if(State == PlaneState.Crashed) {
			return;
		}
		State = PlaneState.Crashed;

		SetRandomDirection();
		Game.PlayCrashSound();
		Invoke("Crashed", 2f);
	}

	void Crashed() {
		Game.Crash();
	}

	public void NewGame(bool resetcamera) {
		// Cancelling the pending Crashed keeps a reset within two seconds from opening the end
		// screen.
		CancelInvoke("Crashed");
		transform.position = OriginalPosition;
		transform.rotation = Quaternion.identity;
		if(resetcamera) {
			StaticObjects.position = Vector3.zero;
		}
		State = PlaneState.Idle;
	}
}
