using UnityEngine;

/// <summary>
/// The host's scenes, built in code where the engine would load them from the project: the first scene,
/// Loading, MainMenu, MapContain and Level001.
/// </summary>
public static class Scenes
{
	public const float runwayTop = 915.0f;
	public const float restHeight = runwayTop + 5.0f;

	public static void Register ()
	{
		Engine.scenes["Loading"] = Loading;
		Engine.scenes["MainMenu"] = MainMenu;
		Engine.scenes["MapContain"] = MapContain;
		Engine.scenes["Level001"] = Level001;
	}

	public static GameManager First (bool skipStart)
	{
		GameManager manager = new GameObject ("GameManager").AddComponent<GameManager> ();
		manager.skipStart = skipStart;
		manager.prefabs = new Prefabs {
			windowMainMenu = Prefab ("WindowMainMenu"),
			windowLevelSelection = Prefab ("WindowLevelSelection"),
			windowVictory = Prefab ("WindowVictory"),
			windowEndGame = Prefab ("WindowEndGame"),
			windowFailure = Prefab ("WindowFailure"),
			windowPreClose = Prefab ("WindowPreClose")
		};
		string[] troops = { "Jeep", "People", "Tank", "Bomb", "Ammo", "Med" };
		manager.troops = new GameObject[troops.Length];
		for (int i = 0; i < troops.Length; i++) {
			GameObject trooper = new GameObject (troops[i]);
			trooper.AddComponent<Rigidbody> ();
			trooper.AddComponent<Troop> ();
			manager.troops[i] = Engine.Prefab (trooper);
		}
		new GameObject ("SoundManager").AddComponent<SoundManager> ();
		return manager;
	}

	static GameObject Prefab (string name)
	{
		return Engine.Prefab (new GameObject (name));
	}

	public static void Loading ()
	{
		new GameObject ("Loading").tag = "LOADING";
	}

	public static void MainMenu ()
	{
	}

	public static void MapContain ()
	{
		GameObject camera = new GameObject ("MainCamera") { tag = "MainCamera" };
		camera.AddComponent<Camera> ();
		camera.AddComponent<SmoothFollow> ();
		GameObject altitude = new GameObject ("Altitude");
		altitude.AddComponent<UILabel> ();
		altitude.AddComponent<AltitudeText> ();
		GameObject distance = new GameObject ("Distance");
		distance.AddComponent<UILabel> ();
		distance.AddComponent<DistanceText> ();
	}

	public static void Level001 ()
	{
		GameObject runway = new GameObject ("Runway") { tag = "RUNWAY" };
		runway.transform.position = new Vector3 (0, runwayTop - 10, 1500);
		runway.AddComponent<BoxCollider> ().size = new Vector3 (100, 20, 4000);
		RunwayContact contact = runway.AddComponent<RunwayContact> ();

		new GameObject ("Checkpoint").AddComponent<Checkpoint> ().transform.position = new Vector3 (0, 1000, 3000);

		GameObject plane = new GameObject ("Plane") { tag = "VEHICLE" };
		plane.transform.position = new Vector3 (0, restHeight, 0);
		Rigidbody body = plane.AddComponent<Rigidbody> ();
		body.isKinematic = true;
		body.mass = 1000;
		plane.AddComponent<BoxCollider> ().size = new Vector3 (30, 8, 30);
		plane.AddComponent<AudioSource> ();
		Part ("WP", plane, new Vector3 (0, -3, -12)).AddComponent<TrooperWaypoint> ();
		Part ("DropCam", plane, new Vector3 (0, 5, -30)).AddComponent<Camera> ();
		Part ("PickCam", plane, new Vector3 (20, 5, -20)).AddComponent<Camera> ();
		Part ("CenterOfMass", plane, Vector3.zero);
		GameObject model = Part ("Body", plane, Vector3.zero);
		model.AddComponent<MeshFilter> ().sharedMesh.bounds.size = new Vector3 (30, 8, 30);
		model.AddComponent<Renderer> ();
		GameObject crash = Part ("CrashParticles", plane, Vector3.zero);
		crash.AddComponent<Renderer> ();

		PlaneController controller = plane.AddComponent<PlaneController> ();
		controller.body = model.transform;
		controller.backDoor = Part ("BackDoor", plane, new Vector3 (0, -2, -14)).transform;
		controller.gateDown = Part ("GateDown", plane, Vector3.zero).transform;
		controller.gateDown.localRotation = Quaternion.Euler (40, 0, 0);
		controller.frontWheels = new WheelCollider[] { Wheel (plane, -3, 5), Wheel (plane, 3, 5) };
		controller.rearWheels = new WheelCollider[] { Wheel (plane, -3, -5), Wheel (plane, 3, -5) };
		controller.crashParticles = new ParticleSystem[] { crash.AddComponent<ParticleSystem> () };
		GameObject debris = new GameObject ("CrashedPlane");
		debris.AddComponent<Rigidbody> ();
		controller.crashedModel = Engine.Prefab (debris);
		controller.takeOffSound = Part ("TakeOffSound", plane, Vector3.zero).AddComponent<AudioSource> ();
		controller.landSound = Part ("LandSound", plane, Vector3.zero).AddComponent<AudioSource> ();
		controller.flySound = Part ("FlySound", plane, Vector3.zero).AddComponent<AudioSource> ();
		controller.idleSound = Part ("IdleSound", plane, Vector3.zero).AddComponent<AudioSource> ();
		controller.startSound = Part ("StartSound", plane, Vector3.zero).AddComponent<AudioSource> ();
		controller.pickCameras = new Transform[] { Part ("PickSpot", plane, new Vector3 (20, 5, -20)).transform };
		controller.dropCameras = new Transform[] { Part ("DropSpot", plane, new Vector3 (0, 10, -40)).transform };
		controller.throttleCurve = new AnimationCurve (new Keyframe (0, 0), new Keyframe (1, 1));
		controller.upStrength = 30;
		controller.tiltStrength = 30;
		contact.plane = plane.transform;
	}

	static GameObject Part (string name, GameObject parent, Vector3 localPosition)
	{
		GameObject part = new GameObject (name);
		part.transform.parent = parent.transform;
		part.transform.localPosition = localPosition;
		return part;
	}

	static WheelCollider Wheel (GameObject plane, float x, float z)
	{
		return Part ("Wheel", plane, new Vector3 (x, -4, z)).AddComponent<WheelCollider> ();
	}
}

/// <summary>
/// The host's physics for the plane: its wheels touch the runway, and it rests on it, while it is at
/// runway height.
/// </summary>
public class RunwayContact : MonoBehaviour
{
	public Transform plane;

	void FixedUpdate ()
	{
		Vector3 position = plane.position;
		bool touching = position.y <= Scenes.restHeight + 0.1f;
		if (position.y < Scenes.restHeight)
			plane.position = new Vector3 (position.x, Scenes.restHeight, position.z);
		foreach (WheelCollider wheel in plane.GetComponentsInChildren<WheelCollider> ())
			wheel.isGrounded = touching;
	}
}
