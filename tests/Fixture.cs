/*
 * Serves as the base class of every test class: its constructor puts all shared state back before
 * each test, and its helpers start the game, load a level and find objects. Tests that boot
 * several times call Boot again, which empties the engine but keeps PlayerPrefs, so saved values
 * carry over between boots within one test. Parallel runs are switched off because the engine
 * objects, the statics and PlayerPrefs.txt are shared by all tests.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine, no saved progress, the example's scenes and the statics reset.
/// </summary>
public abstract class Fixture
{
	protected GameManager manager;

	protected Fixture ()
	{
		Engine.Reset ();
		PlayerPrefs.DeleteAll ();
		Scenes.Register ();
		// With WWW_ROOT cleared, WWW reads from the www folder beside the build unless a test
		// calls Serve.
		System.Environment.SetEnvironmentVariable ("WWW_ROOT", null);
		AdmobAdListener._advertIsReady = true;
		AdmobAdAndroid.Instance ().interstitialsShown = 0;
		GameManager.controlType = "touch";
		Checkpoint.current = null;
		PlaneController.crashed = PlaneController.isDropping = PlaneController.takeOff = false;
		PlaneController.troops = new int[0];
		PlaneController.idealThrottle = PlaneController.throttle = PlaneController.verticalTilt = PlaneController.horizontalTilt = 0;
		PlaneController.cameraMode = 0;
	}

	protected GameManager Boot (bool skipStart = false)
	{
		Engine.Reset ();
		// Scenes.First builds the start scene, and the single Engine.Frame after it gives a booted
		// game one frame of updates before the test goes on.
		manager = Scenes.First (skipStart);
		Engine.Frame ();
		return manager;
	}

	protected PlaneController Fly (System.Action<PlaneController> inspector = null)
	{
		// The wrapper runs the inspector right after Level001 is built and before any of the five
		// frames below, so a test can change plane fields such as startTroops before they are
		// used.
		Engine.scenes["Level001"] = () => {
			Scenes.Level001 ();
			inspector?.Invoke (Plane ());
		};
		Boot (true);
		manager.LoadLevel (1);
		Engine.Run (5);
		return Plane ();
	}

	// Holds W on the runway until the plane is past take-off speed.
	protected static PlaneController Speed (PlaneController plane)
	{
		Input.held.Add (KeyCode.W);
		Engine.Run (60);
		return plane;
	}

	protected static PlaneController Plane ()
	{
		return GameObject.FindGameObjectWithTag ("VEHICLE").GetComponent<PlaneController> ();
	}

	protected static int Count (string name)
	{
		return Engine.objects.Count (go => go.name == name);
	}

	protected IGameState State {
		get { return manager.stateManager.GetCurrentState (); }
	}
}
