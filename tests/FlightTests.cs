/*
 * Flies the plane from the runway and checks, frame by frame, how PlaneController turns the keys,
 * tilt and accelerometer into throttle, pitch, heading, camera placement, HUD text and radio
 * chatter. Each test starts with Fly, which loads level 1 with the start skipped, and moves the
 * game on with Engine.Run; the frame counts set how far a value has come. Input is set through the
 * shared Input.held set and the static tilt fields, and these stay set until the test clears them.
 */
using UnityEngine;
using Xunit;

public class FlightTests : Fixture
{
	static float Heading (PlaneController plane)
	{
		// Euler angles lie in 0 to 360, so a small turn to the right reads as a small positive
		// heading.
		return plane.transform.rotation.eulerAngles.y;
	}

	[Fact]
	public void ThrottleFollowsTheKeysAndStaysUpInTheAir ()
	{
		PlaneController plane = Fly ();
		Input.held.Add (KeyCode.W);
		Engine.Run (25);
		Assert.Equal (0.5f, PlaneController.idealThrottle, 2);
		Assert.Equal (plane.maxSpeed * PlaneController.throttle, plane.rigidbody.velocity.z, 2);
		float speed = plane.rigidbody.velocity.z;
		Input.held.Clear ();
		Input.held.Add (KeyCode.S);
		Engine.Run (10);
		Assert.True (PlaneController.idealThrottle < 0.5f && plane.rigidbody.velocity.z < speed);
		Input.held.Clear ();

		// Speed holds W for 60 more frames, and a full negative verticalTilt then has 150 frames
		// to climb until takeOff is set.
		Speed (plane);
		PlaneController.verticalTilt = -1;
		Engine.Run (150);
		Assert.True (PlaneController.takeOff);
		Input.held.Clear ();
		Input.held.Add (KeyCode.S);
		PlaneController.verticalTilt = 0;
		Engine.Run (100);
		// Holding S in the air is expected to bring the throttle down only as far as 0.3, not to
		// zero.
		Assert.Equal (0.3f, PlaneController.throttle);
	}

	[Fact]
	public void PlanePitchesPastHalfTakeOffSpeedAndTakesOffClearOfTheRunway ()
	{
		PlaneController plane = Fly ();
		PlaneController.verticalTilt = -1;
		Input.held.Add (KeyCode.W);
		// After 10 frames the plane is still below half take-off speed, so its nose must still be
		// level; by 40 frames it has pitched up yet must not count as taken off.
		Engine.Run (10);
		Assert.Equal (0, plane.transform.forward.y, 4);
		Engine.Run (30);
		Assert.True (plane.transform.forward.y > 0.1f);
		Assert.False (PlaneController.takeOff);
		Engine.Run (100);
		Assert.True (plane.transform.position.y > Scenes.runwayTop + 100);
		Assert.True (PlaneController.takeOff);
		// With RunwayContact turned off, the grounded flag the test sets on the rear wheel stays
		// as set, and one frame with it is expected to clear takeOff.
		GameObject.Find ("Runway").GetComponent<RunwayContact> ().enabled = false;
		plane.rearWheels[0].isGrounded = true;
		Engine.Frame ();
		Assert.False (PlaneController.takeOff);
	}

	[Fact]
	public void HorizontalTiltYawsUnlessDroppingOrLocked ()
	{
		PlaneController plane = Speed (Fly ());
		PlaneController.horizontalTilt = 1;
		PlaneController.isDropping = true;
		// Dropping and lockSteering each hold the heading at 0 for 10 frames; only the third run,
		// with both off, is expected to turn the plane.
		Engine.Run (10);
		Assert.Equal (0, Heading (plane), 3);
		PlaneController.isDropping = false;
		plane.lockSteering = true;
		Engine.Run (10);
		Assert.Equal (0, Heading (plane), 3);
		plane.lockSteering = false;
		PlaneController.horizontalTilt = 1;
		Engine.Run (10);
		Assert.Equal (plane.tiltStrength * 0.2f, Heading (plane), 1);
	}

	[Fact]
	public void AccelerometerSteersFromTheCalibratedPose ()
	{
		PlaneController plane = Speed (Fly ());
		Input.acceleration = new Vector3 (-0.3f, 0, 0);
		PlaneController.Calibrate ();
		// The calibrated pose is x = -0.3, so -0.05 is 0.25 away from it; in touch mode this still
		// gives no turn, and in accelerometer mode it gives half the turn of full horizontal tilt
		// over the same 10 frames.
		Input.acceleration = new Vector3 (-0.05f, 0, 0);
		Engine.Run (10);
		Assert.Equal (0, Heading (plane), 3);
		GameManager.controlType = "accelerometer";
		Engine.Run (10);
		Assert.Equal (plane.tiltStrength * 0.1f, Heading (plane), 1);
		// -0.26 lies only 0.04 from the calibrated -0.3, and the heading is expected not to change
		// at all.
		Input.acceleration = new Vector3 (-0.26f, 0, 0);
		float heading = Heading (plane);
		Engine.Run (10);
		Assert.Equal (heading, Heading (plane), 3);
	}

	[Fact]
	public void CameraModesPlaceTheFollower ()
	{
		PlaneController plane = Fly ();
		SmoothFollow follower = Camera.main.GetComponent<SmoothFollow> ();
		Engine.Run (100);
		Assert.Same (plane.transform, follower.target);
		Assert.Equal (new Vector3 (0, 15, 60), follower.offset);
		Vector3 fromPlane = follower.transform.position - plane.transform.position;
		// In mode 0 the follower is expected to sit more than 50 behind and 10 above the plane and
		// to look at it, with a dot product over 0.99.
		Assert.True (fromPlane.z < -50 && fromPlane.y > 10);
		Assert.True (Vector3.Dot (follower.transform.forward, -fromPlane.normalized) > 0.99f);
		PlaneController.cameraMode = 1;
		Engine.Frame ();
		Assert.Equal (new Vector3 (0, 3.8f, 0), follower.lookOffset);
		Assert.Equal (8, follower.rotationSpeed);
		PlaneController.cameraMode = 2;
		Engine.Frame ();
		Assert.Equal (0, follower.positionSpeed);
		Assert.Equal (50, follower.transform.position.z - plane.transform.position.z, 1);
	}

	[Fact]
	public void HudShowsAltitudeAndDistance ()
	{
		PlaneController plane = Fly ();
		plane.transform.position = new Vector3 (0, 1500, 0);
		Checkpoint.current.transform.position = new Vector3 (0, 1500, 3000);
		Engine.Frame ();
		Assert.Equal ("640ft", GameObject.Find ("Altitude").GetComponent<UILabel> ().text);
		Assert.Equal ("5.40m", GameObject.Find ("Distance").GetComponent<UILabel> ().text);
		// With no current checkpoint the distance label is expected to keep its last text even
		// though the plane has moved.
		Checkpoint.current = null;
		plane.transform.position = Vector3.zero;
		Engine.Frame ();
		Assert.Equal ("5.40m", GameObject.Find ("Distance").GetComponent<UILabel> ().text);
	}

	[Fact]
	public void StartPlaysOneChatterClipAndNoMoreThanTwo ()
	{
		AudioSource chatter = Fly ().GetComponent<AudioSource> ();
		Assert.True (chatter.isPlaying);
		// The clip name is expected to end in a number from 5 to 18.
		int clip = int.Parse (chatter.clip.name.Substring ("Sounds/Chatter/Chatter_".Length));
		Assert.InRange (clip, 5, 18);
		// The first call comes while the start clip is still playing; after two stop-and-call
		// rounds the second clip plays but the third call plays nothing.
		PlaneController.PlayChatter ();
		chatter.Stop ();
		PlaneController.PlayChatter ();
		Assert.True (chatter.isPlaying);
		chatter.Stop ();
		PlaneController.PlayChatter ();
		Assert.False (chatter.isPlaying);
	}
}
