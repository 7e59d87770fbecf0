/*
 * Flies a player-controlled transport plane: each physics step turns throttle and tilt input from
 * static fields, keyboard and accelerometer into a take-off factor, scaled gravity and a directly
 * assigned velocity. Static fields such as troops, throttle, tilt, crashed, takeOff and isDropping
 * are shared by every instance and are read or written by code outside this class. Loading and
 * unloading run as coroutines that enable their own camera and set isDropping to cancel steering
 * while they add to or remove from the troops array. Collisions pick between a soft crash, a hard
 * crash that swaps in a debris model, and a respawn at the saved checkpoint four seconds later.
 * Start must run before FixedUpdate because it finds the cameras, the centre of mass and the force
 * component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ConstantForce is needed because Start reads its y force as base gravity, which FixedUpdate
/// rescales every step.
/// </summary>
[RequireComponent ( typeof( ConstantForce ) )]

public class PlaneController : MonoBehaviour {
	public Transform body;
	public Transform backDoor;
	
	//Flight
	public float acceleration = 20.0f;
	public float brakeForce = 20.0f;
    public float takeOffSpeed = 120f;
    public float maxSpeed = 200.0f;
    /// <summary>
    /// Multiplied by vertical tilt, forceMultiplier and deltaTime, then passed to Transform.Rotate
    /// as degrees of pitch.
    /// </summary>
    public float upStrength = 500000.0F;
	public float maxUpSpeed = 2.0F;
	public float tiltStrength = 500000.0F;
	public float maxTiltSpeed = 3.0F;
	/// <summary>
	/// Set to 1 minus takeOffPower, so the plane is fully weighted when stopped and weightless at
	/// take-off speed.
	/// </summary>
	private float gravity = 1f;
    /// <summary>
    /// Lags behind idealThrottle and is never lower than throttle; it sets how fast the start sound
    /// pitch rises.
    /// </summary>
    private float propellerThrottle = 0f;
	private ConstantForce force;
	/// <summary>
	/// The inspector's gravity force, scaled each step by gravityScale.
	/// </summary>
	private float initialGravityForce;

	/// <summary>
	/// Forward local speed as a fraction of takeOffSpeed, kept in 0..1; at 0.5 and above the plane
	/// can leave the ground and control surfaces start to work.
	/// </summary>
	private float takeOffPower = 0f;
	
	//WHEELS
	public WheelCollider[] frontWheels;
	public WheelCollider[] rearWheels;
	private float wheelSteer = 0f;
	
	public ParticleSystem[] crashParticles;
	public GameObject crashedModel;
	
	private Vector3 lastForce = Vector3.zero;
	/// <summary>
	/// Velocity as of the end of the last frame, so a collision callback can judge speed before the
	/// impact changed it.
	/// </summary>
	private Vector3 lastVelocity = Vector3.zero;
	/// <summary>
	/// Bounds of the first child mesh; x is the lever arm for the roll correction forces.
	/// </summary>
	private Vector3 planeSize = Vector3.one;
	private Vector3 localVelocity;
	
	private Transform centerOfMass;
	
	public bool lockSteering = false;
	
	//SOUND
	private int groundFlag = 0;
    public AudioSource takeOffSound;
    public AudioSource landSound;
    public AudioSource flySound;
    public AudioSource idleSound;
	public AudioSource startSound;

	public Transform gateDown;
	private Quaternion gateInitialRotation;

	/// <summary>
	/// While true, collision callbacks return at once, giving about one second of immunity after
	/// start, respawn or TurnOn.
	/// </summary>
	private bool turnOffProtect = false;
	
	//CONTROLS
	public static float idealThrottle = 0f;
	public static float verticalTilt = 0f;
	public static float horizontalTilt = 0f;
	public static float throttle = 0f;
	
	public static bool crashed = false;
	
	/// <summary>
	/// Accelerometer reading taken as neutral; it is subtracted from every later reading.
	/// </summary>
	private static Vector3 calibration = Vector3.zero;
	
	private GameObject debris;
	
	/// <summary>
	/// World height and checkpoint distance, each divided by 3 and rounded.
	/// </summary>
	public static float altitude = 0;
	public static float distance = 0;
	
	//RESPAWN
	private float saveThrot = 0f;
	
	private float crashTimer = 0f;
	
	private SmoothFollow follower;
	
	public static TrooperWaypoint waypoint;

    /// <summary>
    /// Scales both the downward velocity term and the braking rate; 1 pulls the plane down hardest.
    /// </summary>
    float landMultiplier = 1f;

	public Transform rudder;
	public Transform leftFlap;
	public Transform rightFlap;
	
	public static AudioSource chatterSource;
	
	/// <summary>
	/// True while the plane touches a RUNWAY object; it forces full braking even when no wheel
	/// reports contact.
	/// </summary>
	private static bool runwayHit = false;

	/// <summary>
	/// Maps idealThrottle to the throttle value actually approached.
	/// </summary>
	public AnimationCurve throttleCurve;
	
	public static bool takeOff = false;
	
	/// <summary>
	/// Selects one of three follow-camera setups applied in FixedUpdate.
	/// </summary>
	public static int cameraMode = 0;
	
	void Awake () {
		// Requires a child named WP holding a TrooperWaypoint; picked troops are sent to it.
		waypoint = transform.FindChild("WP").GetComponent<TrooperWaypoint>();
	}
	
	private static int chatterCount = 0;

    private static int lastChatter;

    /// <summary>
    /// Plays one random chatter clip, only while the source is idle and fewer than two clips have
    /// played since Start reset the count. Random.Range with ints excludes 18, so the roll is 5 to
    /// 17; a repeat of the last clip is bumped by one, so a repeated 9 plays Chatter_10.
    /// </summary>
    public static void PlayChatter()
    {
        if (!chatterSource.isPlaying && chatterCount < 2)
        {
            // Stops the source before a new clip is assigned to it.
            chatterSource.Stop();

            var chatterNumber = Random.Range(5, 18);

            if (chatterNumber == lastChatter)
            {
                chatterNumber++;

                if (chatterNumber > 18)
                {
                    chatterNumber = 1;
                }
            }

            lastChatter = chatterNumber;

            var clip = Resources.Load<AudioClip>("Sounds/Chatter/Chatter_" + chatterNumber);

            chatterSource.clip = clip;
            chatterSource.Play();

            chatterCount++;
        }
    }

	
	public Transform[] pickCameras;
	public Transform[] dropCameras;
	
	private Camera dropCam;
	private Camera pickCam;
	
	private bool pickTroops = false;
	
	public static bool isDropping = false;
	
	/// <summary>
	/// Unloads count troops, one every half second, each time spawning the type at the end of
	/// troops and then removing that entry. count must not exceed troops.Length, because
	/// RemoveTroop on an empty array asks for an array of length -1 and throws. Each trooper leaves
	/// at half the plane's velocity plus up to 10 units per second sideways.
	/// </summary>
	private IEnumerator FireTroops (int count) {
		dropCam.enabled = true;
		isDropping = true;
		
		int camIndex = Random.Range(0,dropCameras.Length);
		
		dropCam.transform.localPosition = dropCameras[camIndex].localPosition;
		dropCam.transform.localRotation = dropCameras[camIndex].localRotation;
		
		int fired = 0;
		
		GameObject firstObj = null;
		
		bool hasBombs = false;
		
		// Type 3 in the hold means a bomb, which keeps the drop camera attached and lengthens the
		// closing wait.
		for (int i = 0; i < troops.Length; i++) {
			if (troops[i] == 3) {
				hasBombs = true;
				break;
			}
		}
		
		yield return new WaitForSeconds(0.1f);
		while (fired < count) {
			GameObject obj = GameManager.Instance.SpawnTrooper(troops[troops.Length-1], 0, transform.position, null);
			
			if (firstObj == null) {
				firstObj = obj;
			}
			
			// Past two thirds of the drop the camera detaches to watch from the ground. With count
			// 6, count/1.5 is 4, so it moves just before the fifth spawn, fired having counted
			// four.
			if (count > 2 && fired >= (count/1.5f) && dropCam.transform.parent != null && !hasBombs) {
				dropCam.transform.parent = null;
				
				Vector3 diff = firstObj.transform.position-transform.position;
				diff.y = 0;
				
				diff = Vector3.Normalize(diff);
				// Places the camera 100 units beyond the first trooper, measured horizontally away
				// from the plane, and 100 units lower, aimed at the midpoint between trooper and
				// plane.
				dropCam.transform.position = firstObj.transform.position+diff*100-Vector3.up*100;
				dropCam.transform.LookAt((firstObj.transform.position+transform.position)/2);
			}
			
			obj.rigidbody.velocity = rigidbody.velocity/2+transform.right*10*Random.Range(-1f,1f);
			
			PlaneController.RemoveTroop(troops.Length-1);
			
			fired++;
			
			yield return new WaitForSeconds(0.5f);
		}
		
		if (hasBombs) {
			yield return new WaitForSeconds(6f);
		} else {
			yield return new WaitForSeconds(2.5f);
		}
		
		// Closes the door through FixedUpdate, gives back steering and reattaches the camera for
		// the next drop.
		isDropping = dropCam.enabled = false;
		dropCam.transform.parent = transform;
	}

    /// <summary>
    /// Loads count troops while the plane is frozen kinematic, spawning them on the ground below a
    /// randomly chosen pick camera and sending them to the waypoint. It finishes only when troops
    /// has grown by count since it began; it adds none itself, so the plane stays frozen until
    /// AddTroop has been called that many times.
    /// </summary>
    private IEnumerator PickTroops(int count, bool jeeps, bool people, bool tanks, bool bombs)
    {
		int startTroops = troops.Length;
        pickCam.enabled = true;
        isDropping = true;
        rigidbody.isKinematic = true;

        int camIndex = Random.Range(0, pickCameras.Length);

        pickCam.transform.localPosition = pickCameras[camIndex].localPosition;
        pickCam.transform.localRotation = pickCameras[camIndex].localRotation;

        Vector3 point = pickCam.transform.position;
        point.y = waypoint.transform.position.y;

        RaycastHit hit;

        // Looks 30 units down from the camera; on a hit the spawn point is one unit off the
        // surface, otherwise it keeps the camera's x and z at the waypoint's height.
        if (Physics.Raycast(pickCam.transform.position, -Vector3.up, out hit, 30f))
        {
            point = hit.point + hit.normal;
        }

        // Moves the spawn point 10 units toward the plane's centre line, away from whichever side
        // the camera sits on.
        if (pickCam.transform.localPosition.x > 0)
        {
            point -= pickCam.transform.right * 10;
        }

        else if (pickCam.transform.localPosition.x < 0)
        {
            point += pickCam.transform.right * 10;
        }

		int fired = 0;

        while (fired < count)
        {
            // A disabled type moves to the next one; a disabled type 3 wraps to 0.
            int rnd = Random.Range(0, 4);

            if (rnd == 0 && !jeeps)
            {
                rnd++;
            }

            if (rnd == 1 && !people)
            {
                rnd++;
            }

            if (rnd == 2 && !tanks)
            {
                rnd++;
            }

            if (rnd == 3 && !bombs)
            {
                rnd = 0;
            }



            // For the first four spawns, each enabled type is forced in order 0 to 3, so every
            // requested kind appears at least once.
            if (fired < 4)
            {
                //Aseguramos el sorteo con 1 de cada si el jugador lo pidió

                if (jeeps && fired == 0)
                {
                    rnd = 0;
                }

                if (people && fired == 1)
                {
                    rnd = 1;
                }

                if (tanks && fired == 2)
                {
                    rnd = 2;
                }

                if (bombs && fired == 3)
                {
                    rnd = 3;
                }
            }

            GameManager.Instance.SpawnTrooper(rnd, 1, point, waypoint);

			fired++;
			yield return new WaitForSeconds(0.5f);
		}

        while (troops.Length - startTroops < count)
        {
			yield return null;
		}

        pickCam.enabled = false;
        rigidbody.isKinematic = false;
        isDropping = false;
	}

	public static int troopsToDeploy = 0;
	
	/// <summary>
	/// Only records the request; the next FixedUpdate starts FireTroops with this count and resets
	/// it to zero.
	/// </summary>
	public static void DeployTroops (int count) {
		isDropping = true;
		
		troopsToDeploy = count;
	}
	
	public void StartPickingTroops (int count, bool jeeps, bool people, bool tanks, bool bombs) {
		// With no type allowed there is nothing to pick, so no camera or freeze is set up.
		if (jeeps == false && people == false && tanks == false && bombs == false) {
			return;
		}
		
		
		isDropping = true;
		pickCam.enabled = true;
		
		StartCoroutine(PickTroops(count, jeeps, people, tanks, bombs));
	}
	
	public static int[] troops = new int[0];
	
	/// <summary>
	/// Copies troops into a new array one longer and writes type in the last slot.
	/// </summary>
	public static void AddTroop (int type) {
		int[] newArray = new int[troops.Length+1];
		
		for (int i = 0; i < newArray.Length; i++) {
			if (i < troops.Length) {
				newArray[i] = troops[i];
			} else {
				newArray[i] = type;
			}
		}
		
		troops = newArray;
	}
	
	/// <summary>
	/// Builds an array one shorter, copying entries before index unchanged and shifting those after
	/// it down one place.
	/// </summary>
	public static void RemoveTroop (int index) {
		int[] newArray = new int[troops.Length-1];
		
		for (int i = 0; i < troops.Length; i++) {
			if (i < index) {
				newArray[i] =  troops[i];
			} else if (i > index) {
				newArray[i-1] = troops[i];
			}
		}
		
		troops = newArray;
	}
	
	public int startTroops = 0;

	public bool ammo = true;
	public bool med = true;
	
	public bool jeeps = true;
	public bool people = true;
	public bool tanks = true;
	public bool bombs = true;
	
	public float startThrottle = 0.0f;
	/// <summary>
	/// Fills the hold with startTroops random types in the range of the game's trooper list, moving
	/// disabled types on to the next one in a chain, so with tanks and bombs both off a roll of 2
	/// becomes 4. For i below 4 an enabled type is then forced per slot. After that it finds the
	/// cameras, physics parts and sounds and sets the starting throttle.
	/// </summary>
	void Start () {
		troops = new int[0];
		
		for (int i = 0; i < startTroops; i++) {
			int troopType = Random.Range(0, GameManager.Instance.troops.Length);
			
			if (troopType == 0 && jeeps == false) {
				troopType++;
			}
			
			if (troopType == 1 && people == false) {
				troopType++;
			}
			
			if (troopType == 2 && tanks == false) {
				troopType++;
			}
			
			if (troopType == 3 && bombs == false) {
				troopType++;
			}

			if (troopType == 4 && ammo == false) {
				troopType++;
			}

			if (troopType == 5 && med == false) {
				troopType = 0;
			}


			if (i < 4) {
				if (jeeps == true && i == 0) {
					troopType = 0;
				}
				if (people == true && i == 1) {
					troopType = 1;
				}
				if (tanks == true && i == 2) {
					troopType = 2;
				}
				if (bombs == true && i == 3) {
					troopType = 3;
				}
				if (ammo == true && i == 4) {
					troopType = 4;
				}
				if (med == true && i == 5) {
					troopType = 5;
				}
			}

			//Random Trooper	
			AddTroop(troopType);
		}
        isDropping = false;
        gateInitialRotation = backDoor.localRotation;

        dropCam = transform.FindChild("DropCam").GetComponent<Camera>();
        dropCam.enabled = false;

        pickCam = transform.FindChild("PickCam").GetComponent<Camera>();
        pickCam.enabled = false;

        chatterCount = 0;
        chatterSource = GetComponent<AudioSource>();
        PlayChatter();

        MeshFilter meshFilter = GetComponentInChildren<MeshFilter>();

        planeSize = meshFilter.sharedMesh.bounds.size;

        force = GetComponent<ConstantForce>();

        initialGravityForce = force.force.y;

        centerOfMass = transform.FindChild("CenterOfMass");

        // Centre of mass is taken from a child transform; it is applied again every step and after
        // respawn.
        rigidbody.centerOfMass = centerOfMass.localPosition;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // All throttle values start equal so the plane neither speeds up nor slows at once.
        propellerThrottle = idealThrottle = throttle = saveThrot = this.startThrottle;
        savePos = transform.position;
        saveRot = transform.rotation;

        follower = Camera.main.GetComponent<SmoothFollow>();
        follower.target = transform;

        idleSound.volume = 0f;
        flySound.volume = 0f;
        takeOffSound.volume = 0f;
        landSound.volume = 0f;
        AdmobAdAndroid.Instance().ShowBannerAd();

        turnOffProtect = true;
        takeOff = false;

        // A plane that starts with throttle is pulled down less; startThrottle 0.6 gives 0.4.
        landMultiplier = 1f - startThrottle;
    }

    private void OnDestroy() {
		AdmobAdAndroid.Instance().HideBannerAd();
    }
	
	/// <summary>
	/// Call while the device is held in its neutral pose; later tilts are measured from that pose.
	/// </summary>
	public static void Calibrate () {
		calibration = Input.acceleration;
	}
	
	/// <summary>
	/// Steps in order: door, pending drop, stats, camera, wheel count and engine sound; then it
	/// returns early when crashed or kinematic; then take-off state, gravity, throttle, roll
	/// correction, speed, tilt, velocity, wheel steering and levelling.
	/// </summary>
	void FixedUpdate() {
		if (dropCam.enabled || pickCam.enabled) {
			// The door eases open while either transfer camera is on and closed otherwise.
			backDoor.localRotation = Quaternion.Slerp(backDoor.localRotation, gateDown.localRotation, Time.deltaTime*5);
		} else {
			backDoor.localRotation = Quaternion.Slerp(backDoor.localRotation, gateInitialRotation, Time.deltaTime*5);
		}
		
		if (troopsToDeploy > 0) {
			StartCoroutine(FireTroops(troopsToDeploy));
			troopsToDeploy = 0;
		}

        rigidbody.centerOfMass = centerOfMass.localPosition;
		altitude = Mathf.Round(transform.position.y/3);
		
		if (Checkpoint.current != null) {
			distance = Mathf.Round(Vector3.Distance(transform.position, Checkpoint.current.transform.position)/3);
		}
		
		if (cameraMode == 0) {
			follower.offset = new Vector3(0, 15, 60);
			follower.lookOffset = new Vector3(0, 2f, 0);
			follower.positionSpeed = 25f;
			follower.rotationSpeed = 10f;
		}
		
		if (cameraMode == 1) {
			follower.offset = new Vector3(0, 35, 110);
			follower.lookOffset = new Vector3(0, 3.8f, 0);
			follower.positionSpeed = 25f;
			follower.rotationSpeed = 8f;
		}
		
		if (cameraMode == 2) {
			follower.offset = new Vector3(0, 5, -50);
			follower.lookOffset = new Vector3(0, 0, 0);
			follower.positionSpeed = 0f;
			follower.rotationSpeed = 0f;
		}
		
		
		float grounded = 0;
		
		for (int i = 0; i < frontWheels.Length; i++) {
			if (frontWheels[i].isGrounded) {
				grounded++;
			}
		}
		
		for (int i = 0; i < rearWheels.Length; i++) {
			if (rearWheels[i].isGrounded) {
				grounded++;
			}
		}
		
		groundFlag = Mathf.RoundToInt(grounded);
		
		// Turns the count into a fraction, so 3 of 4 wheels gives 0.75.
		grounded /= frontWheels.Length + rearWheels.Length;
		
		// Restarts the engine sound at low pitch when the player asks for power from a standstill;
		// pitch then rises toward 1 at propellerThrottle/0.3 per second.
		if (throttle == 0 && idealThrottle > 0.1f) {
			startSound.Stop();
			startSound.Play();
			startSound.pitch = 0.4f;
		}
		
		if (startSound.isPlaying) {
			startSound.pitch = Mathf.MoveTowards(startSound.pitch, 1f, Time.deltaTime * propellerThrottle/0.3f);
		}
		
		// After a crash nothing else runs; four seconds later the plane respawns.
		if (crashed) {
			if (crashTimer < Time.time) {
				LoadCheckpoint();
			}
			
			return;
		}
		
		if (rigidbody.isKinematic) {
			return;
		}

	    // bumpCheck is the cosine between the plane's up and world up: 1 level, 0 on its side,
	    // negative upside down.
	    float bumpCheck = Vector3.Dot(transform.up, Vector3.up);
	    float bump = Mathf.Abs(bumpCheck);
		
		// upStatus grows toward 1 as the nose points straight up or down.
		float upCheck = Vector3.Dot (transform.forward, Vector3.up);
	    float upStatus = Mathf.Abs(upCheck);
		
		localVelocity = transform.InverseTransformDirection(rigidbody.velocity);
		
		// Airborne branch: touching down with any wheel ends flight, and over a runway within 200
		// units with the nose tipped toward it the plane is eased level with the surface.
		if (takeOff) {
			if (groundFlag > 0) {
				takeOff = false;
			}
			
			RaycastHit hit;
			
			if (Physics.Raycast(transform.position, -Vector3.up, out hit, 200f)) {
				if (Vector3.Dot(transform.forward, hit.normal) < 0 && hit.transform.tag == "RUNWAY") { //Runway
					Quaternion tiltFix = Quaternion.FromToRotation(transform.up, hit.normal);
					Quaternion newRotation = tiltFix*transform.rotation;

                    // Closer runways align harder; 50 units up gives 1 - 50/200 = 0.75.
                    float tfMul = 1f-Mathf.Clamp01(hit.distance/200);

                    landMultiplier = Mathf.MoveTowards(landMultiplier, (tfMul + takeOffPower) / 2, Time.deltaTime);
					
					
					transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Slerp(transform.rotation, newRotation, tfMul), Time.deltaTime*0.5f);
					
					takeOffPower = Mathf.Clamp01(localVelocity.z/takeOffSpeed);
				} else {

                    takeOffPower = Mathf.MoveTowards(takeOffPower, Mathf.Clamp01(localVelocity.z / takeOffSpeed), Time.deltaTime);
				}
			} else {
				takeOffPower = Mathf.MoveTowards(takeOffPower, 1, Time.deltaTime);
			}
		} else {
			// Ground branch: landMultiplier falls as speed rises, e.g. takeOffPower 0.4 aims at 1
			// - 0.6 = 0.4.
			landMultiplier = Mathf.MoveTowards(landMultiplier, 1-Mathf.Clamp01(takeOffPower*1.5f), Time.deltaTime*2);
			
			// Becomes airborne with no wheel touching, at least half take-off speed, and either
			// nothing within 100 units below or ground that is not a runway.
			if (groundFlag == 0 && takeOffPower >= 0.5f) {
				RaycastHit hit;
				
				if (Physics.Raycast(transform.position, -Vector3.up, out hit, 100f)) {
					if (hit.transform.tag != "RUNWAY") {
						takeOff = true;
					}
				} else {
					takeOff = true;
				}
			}
			
			takeOffPower = Mathf.Clamp01(localVelocity.z/takeOffSpeed);
		}
        
		//Gravity
		gravity = 1-takeOffPower;
		// Example: takeOffPower 0.3 with a level nose gives 0.7 of base gravity; with the nose
		// straight up it gives 0.2.
		float gravityScale = Mathf.Clamp01(gravity-0.5f*upStatus);
		
		var gravForce = force.force;
		gravForce.y = initialGravityForce*gravityScale;
		force.force = gravForce;
		
		//Propeller
		if (idealThrottle > propellerThrottle)
        {
			// Propeller winds up at 0.08 and down at 0.04 per second.
			propellerThrottle = Mathf.MoveTowards(propellerThrottle, idealThrottle, Time.deltaTime*0.08f); //Volando casi no se mueve, en tierra se sale de madre (iba normal)
		} else {
			propellerThrottle = Mathf.MoveTowards(propellerThrottle, idealThrottle, Time.deltaTime*0.04f);
		}
		
		propellerThrottle = Mathf.Max(propellerThrottle, throttle);

		// Keyboard throttle moves idealThrottle by one full range per second.
		if (Input.GetKey(KeyCode.W))
        {
			idealThrottle = Mathf.MoveTowards(idealThrottle, 1, Time.deltaTime);
		} 
		if (Input.GetKey(KeyCode.S))
        {
			idealThrottle = Mathf.MoveTowards(idealThrottle, 0, Time.deltaTime);
		}
		
		//Rolling over
		if (grounded > 0.0f) {
			WheelHit wheelHit;
						
			float distance0 = 1.0f;
			float distance1 = 1.0f;
			
			float distance2 = 1.0f;
			float distance3 = 1.0f;
			
			bool grounded0 = frontWheels[0].GetGroundHit(out wheelHit);
			
			if (grounded0) {
				distance0 = (-frontWheels[0].transform.InverseTransformPoint(wheelHit.point).y - frontWheels[0].radius)/frontWheels[0].suspensionDistance;
			}
			
			bool grounded1 = frontWheels[1].GetGroundHit(out wheelHit);

			if (grounded1) {
				distance1 = (-frontWheels[1].transform.InverseTransformPoint(wheelHit.point).y - frontWheels[1].radius)/frontWheels[1].suspensionDistance;
			}
			
			bool grounded2 = rearWheels[0].GetGroundHit(out wheelHit);

			if (grounded2) {
				distance2 = (-rearWheels[0].transform.InverseTransformPoint(wheelHit.point).y - rearWheels[0].radius)/rearWheels[0].suspensionDistance;
			}
			
			bool grounded3 = rearWheels[1].GetGroundHit(out wheelHit);

			if (grounded3) {
				distance3 = (-rearWheels[1].transform.InverseTransformPoint(wheelHit.point).y - rearWheels[1].radius)/rearWheels[1].suspensionDistance;
			}
			
			// Example: 0.2 and 0.6 on both axles give rollForce 0.4, pushing down at planeSize.x
			// to the right with 40 times the mass.
			float rollForce = ((distance1-distance0) + (distance3-distance2))/2;
			
			if (rollForce < 0) {
				rigidbody.AddForceAtPosition(transform.up*rollForce*100f*rigidbody.mass, transform.position-transform.right*planeSize.x);
			}
			
			if (rollForce > 0) {
				rigidbody.AddForceAtPosition(-transform.up*rollForce*100f*rigidbody.mass, transform.position+transform.right*planeSize.x);
			}
		}
		
		
		
		//Speed
		if (runwayHit) {
			grounded = 1;
		}
		
		// Speeding up is limited to acceleration*0.1 per second. Slowing runs at brakeForce*0.1*(1
		// + grounded + landMultiplier), so brakeForce 20 gives 6 per second with all wheels down
		// and landMultiplier 1, and 2 in clean flight.
		if (idealThrottle > throttle) {
			throttle = Mathf.MoveTowards(throttle, throttleCurve.Evaluate(idealThrottle), Time.deltaTime*acceleration*0.1f);
		} else {
			throttle = Mathf.MoveTowards(throttle, throttleCurve.Evaluate(idealThrottle), Time.deltaTime*(brakeForce*0.1f + brakeForce*0.1f*(grounded + landMultiplier)));
		}
		
		// In flight throttle is held at or above 0.3.
		if (groundFlag == 0 && takeOff) {
			throttle = Mathf.Clamp(throttle, 0.3f, 1f);
		}



        //VERTICAL & PITCH

        //ACCELEROMETER
        Vector3 accTilt = Input.acceleration - calibration;

        // Accelerometer input is rounded to three decimals, and components within 0.05 of zero are
        // treated as zero.
        if (GameManager.controlType != "accelerometer") {
            accTilt = Vector3.zero;
        } else {
            accTilt.x = Mathf.Round(accTilt.x * 1000f) / 1000f;
            if (Mathf.Abs(accTilt.x) <= 0.05f) accTilt.x = 0f;

            accTilt.y = Mathf.Round(accTilt.y * 1000f) / 1000f;
            if (Mathf.Abs(accTilt.y) <= 0.05f) accTilt.y = 0f;

            accTilt.z = Mathf.Round(accTilt.z * 1000f) / 1000f;
            if (Mathf.Abs(accTilt.z) <= 0.05f) accTilt.z = 0f;
        }
        
        if (lockSteering) {
			horizontalTilt = 0;
			accTilt.x = 0;
		}

		// Tilt from the device counts double and is added to on-screen tilt, then limited to
		// -1..1.
		float vertTilt = Mathf.Clamp(verticalTilt + accTilt.y*2, -1, 1);
		float horiTilt = Mathf.Clamp(-horizontalTilt + -accTilt.x*2, -1, 1);

		// Steering is cancelled while troops are loading or unloading.
		if (isDropping) {
			vertTilt = horiTilt = 0f;
		}
		
		if (rudder != null) {
			// Rudder swings up to 20 degrees with turning input, scaled by takeOffPower, on top of
			// a fixed -30 degree tilt about x.
			rudder.localRotation = Quaternion.AngleAxis(horiTilt*20*takeOffPower, transform.InverseTransformDirection(rudder.up))
					*Quaternion.AngleAxis(-30f, Vector3.right);
		}
		
		
		
		if (leftFlap != null && rightFlap != null) {
            leftFlap.transform.localEulerAngles = -Vector3.right * 20 * vertTilt * takeOffPower;
            rightFlap.transform.localEulerAngles = -Vector3.right * 20 * vertTilt * takeOffPower;
        }
		
		// No pitch or yaw below half take-off speed, then linear to full at take-off speed;
		// takeOffPower 0.75 gives 0.5.
		float forceMultiplier = Mathf.Clamp01((takeOffPower-0.5f)/0.5f);
		
		float turnForce = vertTilt*upStrength*forceMultiplier;
		// Pitch and yaw rotate the transform directly, not through rigidbody torque.
		transform.Rotate (Vector3.right * turnForce * Time.deltaTime, Space.Self);
		
		turnForce = -horiTilt*tiltStrength*forceMultiplier;
		transform.Rotate (Vector3.up * turnForce * Time.deltaTime, Space.Self);
		
		if (takeOff) {
			Vector3 eulerBalance = body.localEulerAngles;
			// In flight the body mesh banks up to 20 degrees into the turn; on the ground it eases
			// back to 0.
			eulerBalance.z = Mathf.LerpAngle(eulerBalance.z, 20*horiTilt*Mathf.Clamp01(throttle*2*forceMultiplier), Time.deltaTime*1);
			
			body.localEulerAngles = eulerBalance;
		} else {
			Vector3 eulerBalance = body.localEulerAngles;
			eulerBalance.z = Mathf.LerpAngle(eulerBalance.z, 0, Time.deltaTime*5);
			
			body.localEulerAngles = eulerBalance;
		}
		
		// Velocity is replaced every step. maxSpeed 200 and throttle 0.5 give 100 forward; mass
		// 1000 and landMultiplier 1 add 2 downward.
		rigidbody.velocity = transform.forward*maxSpeed*throttle - Vector3.up*landMultiplier*rigidbody.mass*0.002f;
		
		//Horizontal wheel steering
		if (wheelSteer > 0) {
			if (horizontalTilt >= 0) {
				wheelSteer = Mathf.MoveTowards(wheelSteer, Mathf.Clamp(-horiTilt*2, -1, 1), Time.deltaTime*0.5f);
			} else {
				wheelSteer = Mathf.MoveTowards(wheelSteer, -horiTilt, Time.deltaTime*2.0f);
			}
		} else {
			if (horizontalTilt >= 0) {
				wheelSteer = Mathf.MoveTowards(wheelSteer, Mathf.Clamp(-horiTilt*2, -1, 1), Time.deltaTime*2.0f);
			} else {
				wheelSteer = Mathf.MoveTowards(wheelSteer, -horiTilt, Time.deltaTime*0.5f);
			}
		}
		
		for (int i = 0; i < frontWheels.Length; i++) {
			// Up to 40 degrees of wheel steer, fading to zero at two thirds of take-off power.
			frontWheels[i].steerAngle = wheelSteer*40*Mathf.Clamp01(1-takeOffPower*1.5f);
		}
		
		// While the plane's up is within 60 degrees of world up, its roll slowly eases to level
		// with the nose kept where it points.
		if (bump > 0.1f && bumpCheck >= 0.5f) {
			Quaternion pitch = Quaternion.LookRotation(transform.forward, Vector3.up);
			
			transform.rotation = Quaternion.Slerp(transform.rotation, pitch, Time.deltaTime*0.5f);
		}
	}

    Vector3 savePos = Vector3.zero;
    Quaternion saveRot = Quaternion.identity;

    /// <summary>
    /// Stored values are used only when LoadCheckpoint runs after a crash or a call.
    /// </summary>
    public void CheckpointSave(Vector3 pos, Quaternion rot, float minThrottle)
    {
        savePos = pos;
        saveRot = rot;

        saveThrot = minThrottle;
    }

    /// <summary>
    /// Puts the plane back at the saved pose with the saved throttle and clears crash state and
    /// debris. A near-zero saved throttle means a ground start, so the plane is dropped to 10 units
    /// above any runway within 1000 units below.
    /// </summary>
    public void LoadCheckpoint()
    {
        transform.position = savePos;

        transform.rotation = saveRot;

        //Check if the level is over runway

        if (saveThrot <= 0.1f)
        {
            RaycastHit hit;

            if (Physics.Raycast(transform.position, -Vector3.up, out hit, 1000f))
            {
                if (hit.transform.tag == "RUNWAY")
                {
                    transform.position = hit.point + hit.normal * 10f;
                }
            }
        }
        
        landMultiplier = 1f - saveThrot;

        // Snaps the camera behind the plane so it does not sweep across the level.
        Camera.main.transform.position = transform.position - transform.forward*5;

        if (debris != null)
        {
            Destroy(debris);
        }

		debris = null;

        crashed = false;
        collider.enabled = true;
        rigidbody.isKinematic = false;
        rigidbody.velocity = Vector3.zero;

        rigidbody.angularVelocity = Vector3.zero;

        rigidbody.centerOfMass = centerOfMass.localPosition;
        

        lastForce = transform.forward * maxSpeed * saveThrot;

        throttle = idealThrottle = saveThrot;

        var renderers = GetComponentsInChildren<Renderer>();

        foreach (var rend in renderers)
        {
            rend.enabled = true;
        }
		
		foreach (var p in crashParticles) {
			p.Stop();
		}

		// Gives the respawned plane a second of collision immunity.
		turnOffProtect = true;

		runwayHit = false;
		takeOff = false;
    }

	void Update () {
	}
	
	void LateUpdate () {
		// Stored after physics so the next collision sees speed from before the hit.
		lastVelocity = rigidbody.velocity;
		
		if (turnOffProtect) {
			// Starts a new timer every frame while the flag is set; the earliest one clears it
			// about a second after protection began.
			StartCoroutine(WearOffProtection());
		}
	}

	IEnumerator WearOffProtection () {
		yield return new WaitForSeconds(1f);
		turnOffProtect = false;
	}
	
	void OnCollisionExit (Collision col) {
		if (col.transform.tag == "RUNWAY") {
			runwayHit = false;
		}
	}
	
	/// <summary>
	/// Works out the surface normal with a 5-unit ray down from just above the first contact, tips
	/// the plane onto that surface if its nose points into it, and decides whether the hit is a
	/// crash. Contacts with non-runway objects always crash, as do nose-down runway hits steeper
	/// than about 30 degrees, or steeper than about 6 degrees at half throttle or more.
	/// </summary>
	void OnCollisionEnter (Collision col)
	{
		if (turnOffProtect) {
			return;
		}
		
		if (!crashed)
        {

            if (col.transform.tag == "RUNWAY") {
				runwayHit = true;
			}
			
			Vector3 runwayNormal = Vector3.zero;
			
			RaycastHit hit;
			
			Vector3 collisionPoint = transform.position; //Safeguard
			
			if (col.contacts.Length > 0) {
				collisionPoint = col.contacts[0].point;
			}
			
			if (Physics.Raycast(collisionPoint+Vector3.up, -Vector3.up, out hit, 5f)) {
				runwayNormal = hit.normal;
			} else {
				runwayNormal = Vector3.up;
			}
			
			Vector3 normVel = Vector3.Normalize(rigidbody.velocity);
			
			float impactSpeed = Vector3.Dot(normVel, runwayNormal);
			float angle = Vector3.Dot(runwayNormal, transform.up);
			
			float orient = Vector3.Dot(runwayNormal, transform.forward);
			
			if (orient < 0) {
				Quaternion tiltFix = Quaternion.FromToRotation(transform.up, runwayNormal);
				Quaternion newRotation = tiltFix*transform.rotation;
				transform.rotation = newRotation;
			}
			
			if (col.transform.tag != "RUNWAY" || orient < -0.5f || (orient < -0.1f && throttle >= 0.5f)) {
				//Crashed due to wrong angle
				if (lastVelocity.magnitude >= takeOffSpeed) {
					Crash (true);
				} else {
					Crash (false);
				}
			}


			
			// When the nose is not above the surface, spin and vertical speed are removed so the
			// plane settles instead of bouncing.
			if (orient <= 0) {
                rigidbody.angularVelocity = Vector3.zero;

                Vector3 newVel = rigidbody.velocity;
				newVel.y = 0;
				rigidbody.velocity = newVel;
            }
		}
	}
	
	/// <summary>
	/// Hard crash: hides every renderer except the crash particle systems, spawns debris moving at
	/// the plane's velocity and freezes the plane. Soft crash halves speed and plays the particles.
	/// Either way crashTimer sets the respawn four seconds on.
	/// </summary>
	void Crash (bool hard) {
		crashed = true;
		
		if (hard) {
			collider.enabled = false;
			
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			
			foreach (var rend in renderers) {
				bool isParticle = false;
				
				for (int i = 0; i < crashParticles.Length; i++) {
					isParticle = false;
					
					if (rend.transform == crashParticles[i].transform) {
						isParticle = true;
						break;
					}
				}
				
				if (!isParticle) {
					rend.enabled = false;
				}
			}
			
			debris = (GameObject)Instantiate(crashedModel, transform.position, transform.rotation);

			Rigidbody[] debrisBodies = debris.GetComponentsInChildren<Rigidbody>();

			if(debrisBodies != null)
				foreach (var rb in debrisBodies) {
					rb.velocity = rigidbody.velocity;
				}
			
			rigidbody.isKinematic = true;
		} else {
			rigidbody.velocity /= 2;

			foreach (var p in crashParticles) {
				p.Play();
			}
		}
		
		crashTimer = Time.time + 4;
	}
	
	/// <summary>
	/// Landed means at least 3 of the first two front and two rear wheels touching, throttle at
	/// most 0.1, takeOffPower at most 0.05 and no crash.
	/// </summary>
	public bool IsLanded() {
		int wheelsGrounded = 0;
		
		if (frontWheels[0].isGrounded) wheelsGrounded++;
		if (frontWheels[1].isGrounded) wheelsGrounded++;
		if (rearWheels[0].isGrounded) wheelsGrounded++;
		if (rearWheels[1].isGrounded) wheelsGrounded++;
		
		if (throttle <= 0.1f && wheelsGrounded >= 3 && takeOffPower <= 0.05f && !crashed) {
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Hides the plane, removes it from physics and mutes the looping sounds.
	/// </summary>
	public void TurnOff() {
		collider.enabled = false;
		rigidbody.isKinematic = true;
		
        var renderers = GetComponentsInChildren<Renderer>();

        foreach (var rend in renderers)
        {
            rend.enabled = false;
        }

        idleSound.volume = 0f;
        flySound.volume =  0f;
        takeOffSound.volume =  0f;
        landSound.volume =  0f;
    }

	/// <summary>
	/// Shows the plane again and gives it a second of collision immunity before hits count.
	/// </summary>
	public void TurnOn() {
		turnOffProtect = true;
		
		collider.enabled = true;
		rigidbody.isKinematic = false;

        var renderers = GetComponentsInChildren<Renderer>();

        foreach (var rend in renderers)
        {
            rend.enabled = true;
        }
    }
	
	/// <summary>
	/// While in contact, the first contact normal is used directly: a nose more than about 11.5
	/// degrees into the surface with throttle over 0.3 is a hard crash. After a soft crash the
	/// still-physical plane is slowed by 0.3 units per second per second.
	/// </summary>
	void OnCollisionStay (Collision col) {
		if (turnOffProtect) {
			return;
		}
		
		if (!crashed) {
			Vector3 runwayNormal = Vector3.up;
			
			if (col.contacts.Length > 0) {
				runwayNormal = col.contacts[0].normal;
			}
			
			if (Vector3.Dot(transform.forward, runwayNormal) < -0.2f && throttle > 0.3f) {
				//Crashed due to wrong angle
				Crash (true);
			}
			
		} else {
			if (!rigidbody.isKinematic) {
				rigidbody.velocity = Vector3.MoveTowards(rigidbody.velocity, Vector3.zero, Time.deltaTime*0.3f);
			}
		}
	}
}
