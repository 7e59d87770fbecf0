/*
 * Loads level 1 with the plane and drives the troop drops, pick-ups, collisions, respawns and
 * on/off switching of PlaneController, checking the troop list and the plane's body, physics and
 * cameras afterwards. Collisions are not made by physics: Hit builds a Collision with one contact
 * and sends it to the plane as the named message. Fly takes a callback that sets fields such as
 * startTroops before the frames run, and several tests call Fly again to start a fresh plane.
 * PlaneController.troops is a shared static list that drops and pick-ups change.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TroopAndCrashTests : Fixture
{
	/// <summary>
	/// The collision carries one contact, with the given point and normal, against the given
	/// transform.
	/// </summary>
	static void Hit (PlaneController plane, string message, Transform other, Vector3 point, Vector3 normal)
	{
		plane.gameObject.SendMessage (message, new Collision { transform = other, contacts = new[] { new ContactPoint { point = point, normal = normal } } });
	}

	static Transform Wall ()
	{
		// The wall is a bare object with no tag, unlike the runway found below by its RUNWAY tag.
		return new GameObject ("Wall").transform;
	}

	static bool Shown (PlaneController plane)
	{
		// The plane counts as shown while its Body child's renderer is enabled.
		return plane.transform.FindChild ("Body").GetComponent<Renderer> ().enabled;
	}

	[Fact]
	public void StartingCargoPutsOneOfEachTypeFirst ()
	{
		Fly (plane => plane.startTroops = 6);
		// With six troops the first four are expected to be types 0 to 3; with tanks and med off,
		// among 40 troops, only types 0 and 1 come first and types 2 and 5 never appear.
		Assert.Equal (new[] { 0, 1, 2, 3 }, PlaneController.troops.Take (4));
		Assert.Equal (6, PlaneController.troops.Length);

		Fly (plane => {
			plane.startTroops = 40;
			plane.tanks = plane.med = false;
		});
		Assert.Equal (new[] { 0, 1 }, PlaneController.troops.Take (2));
		Assert.DoesNotContain (2, PlaneController.troops);
		Assert.DoesNotContain (5, PlaneController.troops);
	}

	[Fact]
	public void DropSendsTheLastTroopsOutWithTheDropCamera ()
	{
		PlaneController plane = Fly (p => p.startTroops = 3);
		Camera dropCam = plane.transform.FindChild ("DropCam").GetComponent<Camera> ();
		// With three troops [0, 1, 2], dropping two leaves [0]; the first troop out is the tank
		// with index 2, the last one in the list.
		PlaneController.DeployTroops (2);
		Engine.Run (8);
		Troop tank = GameObject.Find ("Tank(Clone)").GetComponent<Troop> ();
		Assert.Equal (2, tank.index);
		Assert.Equal (0, tank.mode);
		// The tank is expected to leave with half of the plane's vertical speed.
		Assert.Equal (plane.rigidbody.velocity.y / 2, tank.rigidbody.velocity.y, 3);
		Assert.True (dropCam.enabled && PlaneController.isDropping);
		Engine.Run (25);
		Assert.NotNull (GameObject.Find ("People(Clone)"));
		Assert.Equal (new[] { 0 }, PlaneController.troops);
		// The drop camera is expected to stay on through frame 168 and be off by frame 188, when
		// dropping ends as well.
		Engine.Run (135);
		Assert.True (dropCam.enabled);
		Engine.Run (20);
		Assert.False (dropCam.enabled || PlaneController.isDropping);

		dropCam = Fly (p => {
			p.startTroops = 3;
			p.bombs = false;
		}).transform.FindChild ("DropCam").GetComponent<Camera> ();
		PlaneController.DeployTroops (3);
		Engine.Run (70);
		// With bombs off, the drop camera is expected to be unparented from the plane by frame 70.
		Assert.Null (dropCam.transform.parent);

		Fly (p => p.startTroops = 4);
		PlaneController.DeployTroops (1);
		// One troop out of four is expected to keep isDropping set past 320 frames and to clear it
		// by 345.
		Engine.Run (320);
		Assert.True (PlaneController.isDropping);
		Engine.Run (25);
		Assert.False (PlaneController.isDropping);
	}

	[Fact]
	public void PickUpHoldsThePlaneUntilEveryTrooperHasBoarded ()
	{
		PlaneController plane = Fly ();
		// With the first flag false, picking troops is expected to change nothing: no dropping and
		// no kinematic hold.
		plane.StartPickingTroops (3, false, false, false, false);
		Assert.False (PlaneController.isDropping || plane.rigidbody.isKinematic);

		plane.StartPickingTroops (3, true, true, false, false);
		Assert.True (plane.rigidbody.isKinematic);
		Troop jeep = GameObject.Find ("Jeep(Clone)").GetComponent<Troop> ();
		Assert.Equal (1, jeep.mode);
		// The jeep is expected to start at (10, runwayTop + 1, -20) and to head for the plane's WP
		// waypoint.
		Assert.Equal (new Vector3 (10, Scenes.runwayTop + 1, -20), jeep.transform.position);
		Assert.Same (plane.transform.FindChild ("WP").GetComponent<TrooperWaypoint> (), jeep.waypoint);
		Engine.Run (30);
		Assert.NotNull (GameObject.Find ("People(Clone)"));
		Engine.Run (150);
		// After 180 frames all three troopers are expected to have boarded, with types 0 and 1
		// first, and the plane released.
		Assert.Equal (3, PlaneController.troops.Length);
		Assert.Equal (new[] { 0, 1 }, PlaneController.troops.Take (2));
		Assert.False (PlaneController.isDropping || plane.rigidbody.isKinematic);

		plane.StartPickingTroops (60, true, true, true, true);
		Engine.Run (2000);
		// With all four flags set, 60 troops over 2000 frames are expected to bring more than one
		// troop of type 3.
		Assert.True (PlaneController.troops.Count (troop => troop == 3) > 1);
	}

	[Fact]
	public void CollisionsCrashHardOrSoftByTheirSpeedAndSurface ()
	{
		PlaneController plane = Fly ();
		// The plane is still at rest on the runway, so the wall hit is expected not to crash it.
		Hit (plane, "OnCollisionEnter", Wall (), plane.transform.position, Vector3.up);
		Assert.False (PlaneController.crashed);

		Transform runway = GameObject.FindGameObjectWithTag ("RUNWAY").transform;
		Vector3 ground = new Vector3 (0, Scenes.runwayTop, 0);
		Speed (plane);
		Hit (plane, "OnCollisionEnter", runway, ground, Vector3.up);
		Assert.False (PlaneController.crashed);
		// A level touchdown at speed is expected to survive, while the same touchdown with the
		// nose at 60 degrees is expected to crash.
		plane.transform.rotation = Quaternion.Euler (60, 0, 0);
		Hit (plane, "OnCollisionEnter", runway, ground, Vector3.up);
		Assert.True (PlaneController.crashed);

		plane = Speed (Fly ());
		Vector3 velocity = plane.rigidbody.velocity;
		Hit (plane, "OnCollisionEnter", Wall (), plane.transform.position, -Vector3.forward);
		Assert.True (plane.rigidbody.isKinematic);
		Assert.False (Shown (plane) || plane.collider.enabled);
		Assert.True (plane.transform.FindChild ("CrashParticles").GetComponent<Renderer> ().enabled);
		// The hard crash hides the plane, holds it kinematic, shows the crash particles and hands
		// its velocity to the CrashedPlane object.
		Assert.Equal (velocity, GameObject.Find ("CrashedPlane(Clone)").rigidbody.velocity);

		plane = Fly ();
		// The plane has had 60 frames without W, and W held for only 10 frames keeps it slow, so
		// this hit is expected to be soft: it stays shown and its forward speed is halved.
		Engine.Run (60);
		Input.held.Add (KeyCode.W);
		Engine.Run (10);
		velocity = plane.rigidbody.velocity;
		Hit (plane, "OnCollisionEnter", Wall (), plane.transform.position, -Vector3.forward);
		Assert.True (PlaneController.crashed && Shown (plane));
		Assert.Equal (velocity.z / 2, plane.rigidbody.velocity.z);
		Assert.True (plane.crashParticles[0].isPlaying);

		plane = Fly ();
		Engine.Run (60);
		plane.transform.position += Vector3.up * 100;
		// The plane is 100 above the runway and pitched 30 degrees when it hits, and it is
		// expected to end upright, with up.y at 1.
		plane.transform.rotation = Quaternion.Euler (30, 0, 0);
		Hit (plane, "OnCollisionEnter", Wall (), plane.transform.position, -Vector3.forward);
		Assert.Equal (1, plane.transform.up.y, 3);

		plane = Speed (Fly ());
		// OnCollisionStay at speed is expected to crash the plane just as OnCollisionEnter does.
		Hit (plane, "OnCollisionStay", Wall (), plane.transform.position, -Vector3.forward);
		Assert.True (PlaneController.crashed && plane.rigidbody.isKinematic);
	}

	[Fact]
	public void CrashedPlaneRespawnsAtItsLastSave ()
	{
		PlaneController plane = Speed (Fly ());
		Hit (plane, "OnCollisionEnter", Wall (), plane.transform.position, -Vector3.forward);
		Input.held.Clear ();
		// The plane is expected to stay crashed for 199 frames and to respawn within the next 2,
		// about four seconds at 50 frames per second, 10 above the runway top.
		Engine.Run (199);
		Assert.True (PlaneController.crashed);
		Engine.Run (2);
		Assert.False (PlaneController.crashed);
		Assert.Equal (Scenes.runwayTop + 10, plane.transform.position.y, 1);
		Assert.True (Shown (plane) && plane.collider.enabled);
		Assert.Null (GameObject.Find ("CrashedPlane(Clone)"));

		Engine.Run (60);
		// A checkpoint save is expected to bring back the saved position, heading and throttle
		// when the plane next respawns.
		plane.CheckpointSave (new Vector3 (0, 1200, 500), Quaternion.Euler (0, 90, 0), 0.5f);
		Hit (plane, "OnCollisionEnter", Wall (), plane.transform.position, -Vector3.forward);
		Engine.Run (201);
		Assert.Equal (new Vector3 (0, 1200, 500), plane.transform.position);
		Assert.Equal (90, plane.transform.rotation.eulerAngles.y, 3);
		Assert.Equal (0.5f, PlaneController.throttle);
	}

	[Fact]
	public void PlaneIsLandedOnlyAtRestOnThreeWheels ()
	{
		PlaneController plane = Fly ();
		Assert.True (plane.IsLanded ());
		// With RunwayContact off, the wheel flags set by the test stay as set; one grounded front
		// wheel with the rear wheels is enough, but none is not, and moving at speed also clears
		// landed.
		GameObject.Find ("Runway").GetComponent<RunwayContact> ().enabled = false;
		plane.frontWheels[0].isGrounded = plane.frontWheels[1].isGrounded = false;
		Assert.False (plane.IsLanded ());
		plane.frontWheels[0].isGrounded = true;
		Assert.True (plane.IsLanded ());
		Speed (plane);
		Assert.False (plane.IsLanded ());
	}

	[Fact]
	public void TurnOffHidesAndHoldsThePlaneAndTurnOnProtectsIt ()
	{
		PlaneController plane = Fly ();
		Engine.Run (60);
		plane.flySound.volume = 1;
		plane.TurnOff ();
		Assert.False (Shown (plane) || plane.collider.enabled);
		Assert.True (plane.rigidbody.isKinematic);
		Assert.Equal (0, plane.flySound.volume);
		plane.TurnOn ();
		Assert.True (Shown (plane) && plane.collider.enabled);
		Assert.False (plane.rigidbody.isKinematic);
		// One frame after TurnOn, a wall hit is expected not to crash the plane, but 60 frames
		// later the same hit does.
		Engine.Frame ();
		Hit (plane, "OnCollisionEnter", Wall (), plane.transform.position, -Vector3.forward);
		Assert.False (PlaneController.crashed);
		Engine.Run (60);
		Hit (plane, "OnCollisionEnter", Wall (), plane.transform.position, -Vector3.forward);
		Assert.True (PlaneController.crashed);
	}
}
