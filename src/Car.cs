/*
 * Drives the player car: FixedUpdate checks grounding, turns a pole latch into a drift once the
 * car swings past the pole, steers the body toward targetRot and sets its horizontal speed, while
 * Update raises MaxSpeed, manages boost and eases the mesh and wheel rotations. Unlatch only
 * raises a flag; FixedUnlatch acts on it in the next physics step while drifting, choosing release
 * targets and scoring perfect releases that can start star power. Wall hits either end star power
 * or start game over and DeathRoutine. Reset restores the start state, SetColors clones the
 * materials that SetMesh and StarPowerRoutine use, and MenuRoutine latches and releases poles on
 * its own during the Prepare state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Car : MonoBehaviour
{
	/// <summary>
	/// Indexed by the game manager's CurrentCharacterIndex; each entry holds one character's
	/// renderers, source materials and exhaust particles.
	/// </summary>
	[SerializeField]
	private Models[] models;

	/// <summary>
	/// Tuning values. UNLATCH_LIMIT is the yaw error in degrees above which FixedUnlatch does a
	/// centre release. DRIFT_ANGLE is the mesh yaw while drifting and the clamp on centring steer.
	/// WHEEL_ANGLE is the drift steer angle and the normaliser for wheel easing. The two boost
	/// values are per-second rates for AddedBoost. ACCELERATION multiplies horizontal speed every
	/// physics step.
	/// </summary>
	public float UNLATCH_LIMIT, DRIFT_ANGLE, WHEEL_ANGLE, DRIFT_BOOST_ADD, DRIFT_BOOST_REMOVE, ACCELERATION;

	public float _DriftFactor, _UnlatchSlerp1Under, _UnlatchSlerp1Over, _UnlatchSlerp2Under, _UnlatchSlerp2Over;
	/// <summary>
	/// _DriftMaxRot caps the degrees the body may turn per physics step while orbiting a pole;
	/// _CentreAngle is the degrees of steer per unit of sideways offset from the road end.
	/// </summary>
	public float _UnlatchFactor, _MeshAngle, _WheelAngle, _DriftMaxRot, _CentreAngle;

	/// <summary>
	/// Latch sets Latched, and FixedUpdate sets Drifting only once the car has passed the pole;
	/// FixedUnlatch clears both.
	/// </summary>
	public bool Latched;
	public Pole LatchedPole;
	public bool Drifting;

	/// <summary>
	/// CentreTime counts down in seconds, and while it is positive UpdateTargetRot steers back
	/// toward the road line at double speed.
	/// </summary>
	public float MaxSpeed, AddedBoost, CentreTime;

	[SerializeField]
	private Rigidbody carRigidbody;
	[SerializeField]
	private GameObject mesh;
	[SerializeField]
	private List<Wheel> Wheels;
	[SerializeField]
	private Transform driftTrailLeft, driftTrailRight;
	[SerializeField]
	private ParticleSystem driftParticles;

	[SerializeField]
	private ParticleSystem deathParticles, deathParticles2, deathParticles3;

	[SerializeField]
	private AnimationCurve curve1;

	[SerializeField]
	private AnimationCurve curve2;

	[SerializeField]
	private AnimationCurve curve3;
	
	[SerializeField]
	private Sparks sparks;

	[SerializeField]
	private ParticleSystem starPowerParticles1, starPowerParticles2, starPowerParticles3;
	[SerializeField]
	private ParticleSystem starPowerParticlesWheelLeft, starPowerParticlesWheelRight;
	[SerializeField]
	private List<MeshRenderer> wheelMeshes;

	/// <summary>
	/// targetDirection holds Euler angles, not a direction vector; every reader passes it through
	/// Quaternion.Euler.
	/// </summary>
	private Vector3 targetDirection, targetPosition;
	private Transform targetEndTransform;
	/// <summary>
	/// targetRot is the body's world target, targetRotMesh the mesh's local target, and
	/// targetRotWheels the local target of the front wheel pivots.
	/// </summary>
	private Quaternion targetRot, targetRotMesh, targetRotWheels;
	public float speedRot, speedRotMesh, speedRotWheels;
	public Rigidbody CarRigidbody { get { return carRigidbody; } }
	public Vector3 TargetDirection { get { return targetDirection; } }

	/// <summary>
	/// grounded is true only when the downward ray hits a collider tagged Floor.
	/// </summary>
	public bool grounded, starPower;
	private RaycastHit groundedHit;
	/// <summary>
	/// FixedUnlatch sets these, and they decide whether one extra overshoot (fishtail) runs after a
	/// release.
	/// </summary>
	private bool firstFishtail, firstMeshFishTail;
	private bool under;
	private Coroutine starPowerRoutine;

	public bool Jumping;

	/// <summary>
	/// Per-character clones made by SetColors, so they stay null until it has run at least once.
	/// </summary>
	private Material materialCar, materialCharacter, materialItem, materialCarGlow, materialCharacterGlow, materialItemGlow;

	/// <summary>
	/// The glow clones are shared by every renderer, so StarPowerRoutine recolours car, character,
	/// item and wheels together by changing just three materials. Wheels use the car material.
	/// </summary>
	private void SetMesh(bool startPowerActive)
	{
		foreach (SkinnedMeshRenderer r in models[Singleton<SlingGameManager>.Instance.CurrentCharacterIndex].meshesCar)
			r.sharedMaterial = startPowerActive ? materialCarGlow : materialCar;
		foreach (SkinnedMeshRenderer r in models[Singleton<SlingGameManager>.Instance.CurrentCharacterIndex].meshesCharacter)
			r.sharedMaterial = startPowerActive ? materialCharacterGlow : materialCharacter;
		foreach (MeshRenderer r in models[Singleton<SlingGameManager>.Instance.CurrentCharacterIndex].meshesItem)
			r.sharedMaterial = startPowerActive ? materialItemGlow : materialItem;
		foreach (MeshRenderer r in wheelMeshes)
			r.sharedMaterial = startPowerActive ? materialCarGlow : materialCar;
	}

	/// <summary>
	/// Turning star power off also stops the wheel particles that FixedUpdate starts when a drift
	/// begins during star power.
	/// </summary>
	public void StarPower(bool active)
	{
		starPower = active;
		SetMesh(starPower);
		if (active)
		{
			starPowerRoutine = StartCoroutine(StarPowerRoutine());
			starPowerParticles1.Play();
			starPowerParticles2.Play();
			starPowerParticles3.Play();
		}
		else
		{
			if (starPowerRoutine != null)
			{
				StopCoroutine(starPowerRoutine);
				starPowerRoutine = null;
			}
			starPowerParticles1.Stop();
			starPowerParticles2.Stop();
			starPowerParticles3.Stop();
			starPowerParticlesWheelLeft.Stop();
			starPowerParticlesWheelRight.Stop();
		}
	}

	/// <summary>
	/// Each step picks a random colour blended 25% toward white and fades the glow materials to it
	/// over 0.2 seconds; at 0.1 seconds percent is 0.5, and Color.Lerp clamps the last frame's
	/// percent above 1.
	/// </summary>
	IEnumerator StarPowerRoutine()
	{
		starPowerRoutine = null;
		Color previousColor = new Color(Random.value, Random.value, Random.value, 1.0f);
		previousColor = Color.Lerp(previousColor, Color.white, 0.25f);
		while (starPower)
		{
			Color nextColor = new Color(Random.value, Random.value, Random.value, 1.0f);
			nextColor = Color.Lerp(nextColor, Color.white, 0.25f);
			float startTime = Time.time;
			float percent = 0.0f;
			while (percent < 1.0f)
			{
				percent = (Time.time - startTime) / 0.2f;
				Color currentColor = Color.Lerp(previousColor, nextColor, percent);
				materialCarGlow.color = currentColor;
				materialCharacterGlow.color = currentColor;
				materialItemGlow.color = currentColor;
				yield return null;
			}
			previousColor = nextColor;
		}
		starPowerRoutine = null;
	}

	/// <summary>
	/// Runs only in the Prepare state or while Playing and not paused; the paused flag itself is
	/// managed in FixedUpdate.
	/// </summary>
	private void Update()
    {
        if (Singleton<SlingGameManager>.Instance.GameState != SlingGameManager.GameStates.Prepare)
        {
            if (Singleton<SlingGameManager>.Instance.GameState == SlingGameManager.GameStates.Playing)
            {
                if (paused)
                    return;
            }
            else
                return;
        }

        // Speed creeps up with play time: after 100 seconds MaxSpeed is 0.4 higher.
        MaxSpeed += Time.deltaTime * 0.004f;
        
		CentreTime = Mathf.Max(0.0f, CentreTime - Time.deltaTime);

		// Drifting adds DRIFT_BOOST_ADD per second up to 3.5, and a grounded jump adds 25 times
		// that. Otherwise a positive boost decays to a floor of zero, while a negative one rises
		// by the same rate with no clamp.
		if (Drifting)
		{
			AddedBoost = Mathf.Min(AddedBoost + (Time.deltaTime * DRIFT_BOOST_ADD), 3.5f);
		}
		else
		{
			if (Jumping && grounded)
				AddedBoost = Mathf.Min(AddedBoost + (Time.deltaTime * DRIFT_BOOST_ADD * 25.0f), 3.5f);
			else
			{
				if (AddedBoost < 0.0f)
					AddedBoost += (Time.deltaTime * DRIFT_BOOST_REMOVE);
				else
					AddedBoost = Mathf.Max(0.0f, AddedBoost - (Time.deltaTime * DRIFT_BOOST_REMOVE));
			}

			// While in the air during a jump the mesh flips about its x axis, at 315 degrees per
			// second when Playing and 225 in Prepare.
			if (Jumping && !grounded)
				mesh.transform.localRotation *= Quaternion.Euler(new Vector3(((Singleton<SlingGameManager>.Instance.GameState == SlingGameManager.GameStates.Playing) ? -315 : -225) * Time.deltaTime, 0.0f, 0.0f));
		}

		UpdateTargetRotWheels();

		// Mesh easing is skipped in the air during a jump so it does not undo the flip.
		if (!Jumping || grounded)
			UpdateTargetRotMesh();
    }

    /// <summary>
    /// specialCase and specialIndex are set when a star-powered wall hit lands on road type 6, 7,
    /// 16 or 17; SetTargetDirection and the start of a drift clear specialCase.
    /// </summary>
    bool specialCase;
    private int specialIndex;
    private bool paused;
    private Vector3 pauseVelocity;
    private bool fixedUnlatchSet;
    /// <summary>
    /// Scale rotation speeds between 0.1 and 1; each fishtail overshoot shrinks them so the swings
    /// die out.
    /// </summary>
    private float fishtailFactor, meshFishtailFactor;

    /// <summary>
    /// On pause the velocity is stored and the body made kinematic; on resume it is restored. Both
    /// branches return, so no driving logic runs in those steps.
    /// </summary>
    private void FixedUpdate()
	{
		if (Singleton<SlingGameManager>.Instance.GameState != SlingGameManager.GameStates.Prepare)
        {
			if(Singleton<SlingGameManager>.Instance.GameState == SlingGameManager.GameStates.Playing)
            {
                if(paused)
                {
                    if (!(Singleton<SlingGameManager>.Instance.Paused || Singleton<SlingGameManager>.Instance.TutorialPause))
                    {
                        carRigidbody.isKinematic = false;
                        carRigidbody.velocity = pauseVelocity;
                        pauseVelocity = Vector3.zero;
                        paused = false;
                    }

                    return;
                }
                else
                {
                    if(Singleton<SlingGameManager>.Instance.Paused || Singleton<SlingGameManager>.Instance.TutorialPause)
                    {
                        pauseVelocity = carRigidbody.velocity;
                        paused = true;
                        carRigidbody.velocity = Vector3.zero;
                        carRigidbody.angularVelocity = Vector3.zero;
                        carRigidbody.isKinematic = true;

                        return;
                    }
                }
            }
			else
				return;
		}

		grounded = Physics.Raycast(transform.position, -transform.up, out groundedHit, 1.0f);
		if (grounded && !groundedHit.collider.transform.tag.Equals("Floor"))
		{
			grounded = false;
		}
		// Spin from physics is wiped every step because rotation is set directly below.
		carRigidbody.angularVelocity = Vector3.zero;

		if (Latched && !Drifting)
		{
			// Angle between the pole's start direction and the line to the pole. While the pole is
			// still ahead it stays under 90; once the car has swung past it the angle exceeds 90
			// and the drift begins.
			float releaseAngle = Vector3.Angle(Quaternion.Euler(LatchedPole.startDir.eulerAngles) * Vector3.forward, LatchedPole.transform.position - transform.position);
			if (releaseAngle > 90.0f)
			{
				//Manage Effects				
				if (starPowerRoutine != null)
				{
					starPowerParticlesWheelLeft.Play();
					starPowerParticlesWheelRight.Play();
				}
				AudioManager.PlayLoop("GameSounds/CarScreech", SoundType.SFX, 0.7f);

                fishtailFactor = 1.0f;
                meshFishtailFactor = 1.0f;

				Drifting = true;
				driftParticles.Play();

				//Fix the Trails
				specialCase = false;
				// Drift trails are attached only when more than one free trail is available.
				if (Singleton<SlingGameManager>.Instance.freeTrails.Count > 1)
				{
					Trail t = Singleton<SlingGameManager>.Instance.freeTrails.FirstOrDefault();
					t.Set(driftTrailLeft, LatchedPole.Road);
					t = Singleton<SlingGameManager>.Instance.freeTrails.FirstOrDefault();
					t.Set(driftTrailRight, LatchedPole.Road);
				}

				//Fix the Rotation Variables
				Vector3 localPoleDir = transform.InverseTransformDirection(LatchedPole.transform.position - transform.position);
				targetRotWheels = Quaternion.Euler(new Vector3(0, WHEEL_ANGLE * (localPoleDir.x > 0.0f ? 1.0f : -1.0f), 0));
				targetRotMesh = Quaternion.Euler(new Vector3(0, DRIFT_ANGLE * (localPoleDir.x > 0.0f ? 1.0f : -1.0f), 0));
			}
		}

		if (Drifting)
		{
			// A deferred Unlatch is handled here, inside the physics step, while LatchedPole is
			// still set.
			if (fixedUnlatchSet)
				FixedUnlatch();
			else
			{
				// Drift particles rise at 10 and stream backward at 16 times the car's forward
				// speed.
				var velocity = driftParticles.velocityOverLifetime;
				Vector3 localVelocity = transform.InverseTransformDirection(carRigidbody.velocity);
				velocity.x = new ParticleSystem.MinMaxCurve(localVelocity.x * 0.0f);
				velocity.y = new ParticleSystem.MinMaxCurve(10.0f);
				velocity.z = new ParticleSystem.MinMaxCurve(localVelocity.z * -16.0f);

				// Orbit steering: look at the pole, turn 90 degrees so the body lies tangent to
				// the circle round it, keep the pitch, and limit the turn to _DriftMaxRot. The
				// mesh's world rotation is restored afterward so it only moves through
				// UpdateTargetRotMesh.
				Quaternion carRotation = transform.rotation, meshRotation = mesh.transform.rotation;
				Vector3 localPoleDir = transform.InverseTransformDirection(LatchedPole.transform.position - transform.position);
				transform.LookAt(LatchedPole.transform.position);
				transform.rotation *= Quaternion.Euler(new Vector3(0.0f, 90.0f * (localPoleDir.x < 0.0f ? 1.0f : -1.0f), 0.0f));
				targetRot = Quaternion.Euler(new Vector3(carRotation.eulerAngles.x, transform.eulerAngles.y, 0.0f));
				targetRot = Quaternion.RotateTowards(carRotation, targetRot, _DriftMaxRot);

				transform.rotation = targetRot;
				mesh.transform.rotation = meshRotation;
			}
		}
		else
		{
			UpdateTargetRot();
		}

		// Example: MaxSpeed 20, AddedBoost 2, a higher CAR_MAX_SPEED, speed 21.5 and ACCELERATION
		// 1.05 give 22.575, clamped to 22 and applied along forward with vertical speed kept.
		// Speed never drops below 10% of MaxSpeed. The step is skipped in the air during a jump.
		if (!Jumping || grounded)
		{
			Vector3 currentVelocity = new Vector3(carRigidbody.velocity.x, 0.0f, carRigidbody.velocity.z);
			currentVelocity = transform.forward * Mathf.Clamp(currentVelocity.magnitude * ACCELERATION, MaxSpeed * 0.1f, Mathf.Min(MaxSpeed + AddedBoost, SlingGameManager.CAR_MAX_SPEED));
			carRigidbody.velocity = new Vector3(currentVelocity.x, carRigidbody.velocity.y, currentVelocity.z);
		}
	}

	/// <summary>
	/// Centring mode aims at the road end's yaw plus a correction against the sideways offset: with
	/// _CentreAngle 5 and offset 2 the target is 10 degrees left, clamped to plus or minus
	/// DRIFT_ANGLE. Otherwise it runs the fishtail easing.
	/// </summary>
	private void UpdateTargetRot()
	{		
		if (CentreTime > 0.0f || sparks.Sparking)
		{
            if (targetEndTransform != null)
            {
                float distance = targetEndTransform.InverseTransformPoint(transform.position).x;

                // On the special road types, when the car is past the end transform along its
                // local z, the target is turned 180 degrees from the road direction; otherwise the
                // usual centring steer applies.
                if (specialCase)
                {
                    float localZ = targetEndTransform.InverseTransformPoint(transform.position).z;
                    if (localZ > 0.0f)
                    {
                        if (localZ > 0.0f)
                        {
                            targetRot = Quaternion.Euler(new Vector3(0.0f, targetDirection.y + 180.0f, 0.0f));
                        }
                        else
                        {
                            if (specialIndex == 6 && targetEndTransform.InverseTransformPoint(transform.position).x < -2.5f)
                            {
                                targetRot = Quaternion.Euler(new Vector3(0.0f, targetDirection.y + 90.0f, 0.0f));
                            }
                            else if (specialIndex == 7 && targetEndTransform.InverseTransformPoint(transform.position).x > 2.5f)
                            {
                                targetRot = Quaternion.Euler(new Vector3(0.0f, targetDirection.y - 90.0f, 0.0f));
                            }
                            else if (specialIndex == 16 && targetEndTransform.InverseTransformPoint(transform.position).x > 2.5f)
                            {
                                targetRot = Quaternion.Euler(new Vector3(0.0f, targetDirection.y - 90.0f, 0.0f));
                            }
                            else if (specialIndex == 17 && targetEndTransform.InverseTransformPoint(transform.position).x < -2.5f)
                            {
                                targetRot = Quaternion.Euler(new Vector3(0.0f, targetDirection.y + 90.0f, 0.0f));
                            }
                            else
                            {
                                targetRot = Quaternion.Euler(new Vector3(0.0f, targetDirection.y + (Mathf.Clamp((-distance * _CentreAngle), -DRIFT_ANGLE, DRIFT_ANGLE)), 0.0f));
                            }
                        }

                        targetRotMesh = Quaternion.Euler(Vector3.zero);
                    }
                    else
                    {
                        targetRot = Quaternion.Euler(new Vector3(0.0f, targetDirection.y + (Mathf.Clamp((-distance * _CentreAngle), -DRIFT_ANGLE, DRIFT_ANGLE)), 0.0f));
                        targetRotMesh = Quaternion.Euler(Vector3.zero);
                    }
                }
                else
                {
                    targetRot = Quaternion.Euler(new Vector3(0.0f, targetDirection.y + (Mathf.Clamp((-distance * _CentreAngle), -DRIFT_ANGLE, DRIFT_ANGLE)), 0.0f));
                    targetRotMesh = Quaternion.Euler(Vector3.zero);
                }
            }

            // Centring cancels any fishtail under way and restores full rotation speed.
            fishtailFactor = 1.0f;
			meshFishtailFactor = 1.0f;
			firstFishtail = false;
			firstMeshFishTail = false;
			under = false;
			// curve1 is sampled at angle/20, clamped to 0.1 to 1, so turning slows near the
			// target: 4 degrees off samples at 0.2. While CentreTime runs the speed is doubled.
			float rotAngle = Quaternion.Angle(transform.rotation, targetRot);
			// The mesh is a child of the body, so its world rotation is saved and restored to keep
			// it from jumping with the body.
			Quaternion meshrot = mesh.transform.rotation;
			if (CentreTime > 0.0f)
			{
				transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRot, fishtailFactor * Time.fixedDeltaTime * 2.0f * speedRot * curve1.Evaluate(Mathf.Clamp(rotAngle / 20.0f, 0.1f, 1.0f)));
			}
			else
			{
				transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRot, fishtailFactor * Time.fixedDeltaTime * speedRot * curve1.Evaluate(Mathf.Clamp(rotAngle / 20.0f, 0.1f, 1.0f)));
			}
			mesh.transform.rotation = meshrot;
		}
		else
		{
			float rotAngle = Quaternion.Angle(transform.rotation, targetRot);
			Quaternion meshrot = mesh.transform.rotation;
			transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRot, fishtailFactor * Time.fixedDeltaTime * speedRot * curve1.Evaluate(Mathf.Clamp(rotAngle / 20.0f, 0.1f, 1.0f)));
			mesh.transform.rotation = meshrot;

			rotAngle = Quaternion.Angle(transform.rotation, targetRot);
			// When the target is reached but the heading is still over 1 degree off the road, a
			// new target 20% past the road direction is set and the speed factor halves, giving 1,
			// 0.5, 0.25, 0.125, then 0.1. Within 1 degree the target settles on the road.
			if (rotAngle <= 0.5f)
			{
				if (Quaternion.Angle(transform.rotation, Quaternion.Euler(targetDirection)) > 1.0f)
				{
					fishtailFactor = Mathf.Clamp(fishtailFactor * 0.5f, 0.1f, 1.0f);
					meshFishtailFactor = Mathf.Clamp(meshFishtailFactor * 0.6f, 0.1f, 1.0f);
					targetRot = Quaternion.SlerpUnclamped(transform.rotation, Quaternion.Euler(targetDirection), 1.2f);
					targetRotMesh = Quaternion.SlerpUnclamped(mesh.transform.localRotation, Quaternion.Euler(Vector3.zero), 1.2f);	
				}
				else
				{
					fishtailFactor = 1.0f;
					meshFishtailFactor = 1.0f;
					targetRot = Quaternion.Euler(targetDirection);
					targetRotMesh = Quaternion.Euler(Vector3.zero);
				}
				firstFishtail = false;
				firstMeshFishTail = false;
				under = false;
			}
		}
	}

	/// <summary>
	/// Rate multipliers in priority order: drifting 4, first fishtail on an under release 3.5,
	/// centring 2; curve1 is sampled at angle/15.
	/// </summary>
	private void UpdateTargetRotMesh()
	{
		//Set the Target Rot
		float rotAngle = Quaternion.Angle(mesh.transform.localRotation, targetRotMesh);
		float factor = curve1.Evaluate(Mathf.Clamp(rotAngle / 15.0f, 0.1f, 1.0f));//To Manage Making it Smoother when we get close

		if (Drifting)
			factor *= 4.0f;
		else if (under && firstMeshFishTail)
			factor *= 3.5f;
		else if (CentreTime > 0.0f)
			factor *= 2.0f;
		//Set the MeshRotation
		mesh.transform.localRotation = Quaternion.RotateTowards(mesh.transform.localRotation, targetRotMesh, Time.deltaTime * speedRotMesh * factor * meshFishtailFactor);

		// Once the body is within 15 degrees of the road during an under release, the mesh gets a
		// single 20% overshoot past straight, and the flag is cleared so this happens only once.
		if (firstMeshFishTail && under && Quaternion.Angle(transform.rotation, Quaternion.Euler(targetDirection)) < 15.0f)
		{
			meshFishtailFactor = Mathf.Clamp(meshFishtailFactor * 0.6f, 0.1f, 1.0f);
			targetRotMesh = Quaternion.SlerpUnclamped(mesh.transform.localRotation, Quaternion.Euler(Vector3.zero), 1.2f);
			firstMeshFishTail = false;
		}
	}

	/// <summary>
	/// When not drifting, the pivot is briefly given targetDirection as its world rotation so the
	/// matching local rotation can be read, then put back. Wheels 0 and 1 are the steered pivots,
	/// and the list needs at least four entries for the spin.
	/// </summary>
	private void UpdateTargetRotWheels()
	{
		if (!Drifting)
		{
			Quaternion local = Wheels[0].transform.parent.localRotation;
			Wheels[0].transform.parent.rotation = Quaternion.Euler(targetDirection);
			targetRotWheels = Wheels[0].transform.parent.localRotation;
			Wheels[0].transform.parent.localRotation = local;
		}

		//Set the Target Rot
		float rotAngle = Quaternion.Angle(Wheels[0].transform.parent.localRotation, targetRotWheels);
		// Normalising by WHEEL_ANGLE means a full steer samples curve1 at 1.
		float factor = curve1.Evaluate(Mathf.Clamp(rotAngle / WHEEL_ANGLE, 0.1f, 1.0f));//To Manage Making it Smoother when we get close
		
		//Set the MeshRotation
		Wheels[0].transform.parent.localRotation = Quaternion.RotateTowards(Wheels[0].transform.parent.localRotation, targetRotWheels, Time.deltaTime * speedRotWheels * factor * meshFishtailFactor);
		Wheels[1].transform.parent.localRotation = Quaternion.RotateTowards(Wheels[1].transform.parent.localRotation, targetRotWheels, Time.deltaTime * speedRotWheels * factor * meshFishtailFactor);
		
		// Every wheel spins 360 degrees per second, with opposite signs on alternate entries.
		Wheels[0].transform.localRotation *= Quaternion.Euler(new Vector3(360.0f * Time.deltaTime, 0.0f, 0.0f));
		Wheels[1].transform.localRotation *= Quaternion.Euler(new Vector3(-360.0f * Time.deltaTime, 0.0f, 0.0f));
		Wheels[2].transform.localRotation *= Quaternion.Euler(new Vector3(360.0f * Time.deltaTime, 0.0f, 0.0f));
		Wheels[3].transform.localRotation *= Quaternion.Euler(new Vector3(-360.0f * Time.deltaTime, 0.0f, 0.0f));
	}

	/// <summary>
	/// Example: with AddedBoost 1 beforehand the upward force is 3.5 times 32, or 112. Update later
	/// caps the boost at 3.5 only while it is being added to.
	/// </summary>
	public void Boost()
	{
		AddedBoost += 2.5f;
		CentreTime += 1.25f;
		carRigidbody.AddForce(Vector3.up * AddedBoost * 32.0f);
	}

	/// <summary>
	/// Returns the car to the start pose and state and then deactivates its GameObject.
	/// </summary>
	public void Reset()
	{
		StopAllCoroutines();

		mesh.transform.localPosition = new Vector3(0, -0.15f, 0);

		AudioManager.StopSound("CarScreech");
        foreach (Wheel w in Wheels)
            w.Reset();

        // Places the end of the one-second death grace window at the moment of reset.
        deathIgnore = Time.time - 1.0f;

        StarPower(false);
		Jumping = false;

		carRigidbody.drag = 0.0f;
		carRigidbody.angularDrag = 0.0f;

		AddedBoost = 0.0f;
		CentreTime = 0.0f;

		grounded = false;
		Latched = false;
		LatchedPole = null;
		Drifting = false;
		firstFishtail = false;
		firstMeshFishTail = false;
		under = false;

		transform.position = new Vector3(0, 16.54f, -13.45f);
		transform.eulerAngles = new Vector3(0, 0, 0);
		mesh.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
		carRigidbody.velocity = Vector3.zero;
		carRigidbody.angularVelocity = Vector3.zero;
		targetDirection = Vector3.forward;
		targetPosition = new Vector3(0, 16.54f, -13.45f);
		targetEndTransform = null;
		targetRot = Quaternion.Euler(targetDirection);
		targetRotMesh = Quaternion.Euler(Vector3.zero);
		targetRotWheels = Quaternion.Euler(Vector3.zero);
		driftParticles.Stop();
		// Start speed grows with the current level value times CAR_SPEED_INCREMENT and is capped
		// at CAR_MAX_SPEED.
		MaxSpeed = Mathf.Min(SlingGameManager.CAR_SPEED_START + (Singleton<SlingGameManager>.Instance.CurrentLevel.GetDecryptedInt * SlingGameManager.CAR_SPEED_INCREMENT), SlingGameManager.CAR_MAX_SPEED);

		sparks.Reset();

		deathParticles.Stop();
		deathParticles2.Stop();
		deathParticles3.Stop();

		gameObject.SetActive(false);

		// A global physics setting: this high value stops almost all bounces, and DeathRoutine
		// lowers it so the wreck can bounce.
		Physics.bounceThreshold = 200.0f; //Beware this

		foreach (ExhaustParticles exhaustParticle in models[Singleton<SlingGameManager>.Instance.CurrentCharacterIndex].exhaustParticles)
			exhaustParticle.Reset();

        paused = false;
        pauseVelocity = Vector3.zero;
        fixedUnlatchSet = false;
        fishtailFactor = 1.0f;
        meshFishtailFactor = 1.0f;
    }

	/// <summary>
	/// Called with the next road end; it drops the special-road case and resets the targets to the
	/// new direction.
	/// </summary>
	public void SetTargetDirection(Vector3 dir, Vector3 pos, Transform t)
	{
		targetDirection = dir;
		targetPosition = pos;
		targetEndTransform = t;

		if (specialCase)
		{
			specialCase = false;
			targetRot = Quaternion.Euler(targetDirection);
			targetRotMesh = Quaternion.Euler(Vector3.zero);
		}
	}

	/// <summary>
	/// The car only records the pole here; the drift begins later, when FixedUpdate sees it pass
	/// the pole.
	/// </summary>
	public void Latch(Pole p)
	{
		Latched = true;
		LatchedPole = p;
		p.Latch(carRigidbody);
	}

	/// <summary>
	/// Only a flag: FixedUnlatch runs in FixedUpdate, and only while Drifting, so until then the
	/// flag stays set.
	/// </summary>
	public void Unlatch()
	{
        fixedUnlatchSet = true;
    }

    /// <summary>
    /// yAmount is the signed yaw in degrees from the car's heading to the road end's heading,
    /// mapped to the range -180 to 180, so 350 becomes -10.
    /// </summary>
    private void FixedUnlatch()
    {
        fixedUnlatchSet = false;

        AudioManager.StopSound("CarScreech");

        if (starPowerRoutine != null)
		{
			starPowerParticlesWheelLeft.Stop();
			starPowerParticlesWheelRight.Stop();
		}

		Vector3 localPoleDir = transform.InverseTransformDirection(LatchedPole.transform.position - transform.position);

		//Get Under or Over amount so we can change smoothing
		Quaternion yAngle = Quaternion.FromToRotation(Quaternion.Euler(new Vector3(0, transform.eulerAngles.y, 0)) * Vector3.forward, Quaternion.Euler(LatchedPole.Road.End.eulerAngles) * Vector3.forward);
		Vector3 localyAngle = transform.InverseTransformDirection(yAngle.eulerAngles);
		float yAmount = localyAngle.y;
		if (yAmount > 180.0f)
			yAmount -= 360.0f;
		// A large error gives a centre release: the current rotations become the targets and the
		// car heads for the road end.
		if (Mathf.Abs(yAmount) > UNLATCH_LIMIT)
		{
			//CENTRE RELEASE
			targetRot = transform.rotation;
			targetRotMesh = mesh.transform.localRotation;
			targetRotWheels = Quaternion.Euler(Vector3.zero);
			targetDirection = LatchedPole.Road.End.eulerAngles;
		}
		else //Else normal
		{
			// It counts as under when the pole is on the left and yAmount is at most 0, or when
			// the pole is on the right and yAmount is positive.
			if (localPoleDir.x < 0.0f)
			{
				if (yAmount > 0)
				{
					under = false;
				}
				else
				{
					under = true;
				}
			}
			else
			{
				if (yAmount > 0)
				{
					under = true;
				}
				else
				{
					under = false;
				}
			}

			targetDirection = LatchedPole.Road.End.eulerAngles;
			targetPosition = LatchedPole.Road.End.position;
			targetEndTransform = LatchedPole.Road.End;

			// Under: the body is pushed 40% beyond itself, away from the mesh, the mesh target
			// exaggerates its tilt by 45%, and the body aims 35% past the road. Over: the mesh
			// target overshoots straight by 45%, the body moves 75% toward the mesh, and it aims
			// 30% past the road.
			if (under)
			{
				//For The Rotation
				Quaternion meshRot = mesh.transform.rotation;
				transform.rotation = Quaternion.SlerpUnclamped(mesh.transform.rotation, transform.rotation, 1.4f);
				mesh.transform.rotation = meshRot;

				targetRotMesh = Quaternion.SlerpUnclamped(Quaternion.Euler(Vector3.zero), mesh.transform.localRotation, 1.45f);
				targetRot = Quaternion.SlerpUnclamped(transform.rotation, Quaternion.Euler(targetDirection), 1.35f);
			}
			else
			{
				//Other rotation
				targetRotMesh = Quaternion.SlerpUnclamped(mesh.transform.localRotation, Quaternion.Euler(Vector3.zero), 1.45f);

				Quaternion currentRotation = mesh.transform.rotation;
				transform.rotation = Quaternion.SlerpUnclamped(transform.rotation, mesh.transform.rotation, 0.75f);
				mesh.transform.rotation = currentRotation;

				targetRot = Quaternion.SlerpUnclamped(transform.rotation, Quaternion.Euler(targetDirection), 1.3f);
			}

			// Pitch and roll are dropped so only yaw is steered.
			targetRot = Quaternion.Euler(new Vector3(0.0f, targetRot.eulerAngles.y, 0.0f));
		}

        // Releasing within 1 unit of the road end counts as perfect; at a streak of 10 or more
        // without star power, star power starts and the camera inverts. Any other release sets the
        // streak to 0.
        if (Singleton<SlingGameManager>.Instance.GameState == SlingGameManager.GameStates.Playing)
        {
            if (Vector3.Distance(LatchedPole.Road.End.transform.position, transform.position) < 1.0f)
            {
                Singleton<SlingGameManager>.Instance.Perfect.ShowPerfect(LatchedPole.Road);
                if (Singleton<SlingGameManager>.Instance.Perfect.Streak >= 10 && !starPower)
                {
                    StarPower(true);
                    Singleton<SlingGameManager>.Instance.GameCamera.Invert();
                }
			}
            else
            {
                Singleton<SlingGameManager>.Instance.Perfect.Streak = 0;
            }
        }
        // The pole is released before LatchedPole is cleared below, since everything above still
        // reads it.
        LatchedPole.Unlatch();

		firstFishtail = true;
		firstMeshFishTail = true;
		Drifting = false;
		Latched = false;
		LatchedPole = null;
        fishtailFactor = 1.0f;
        meshFishtailFactor = 1.0f;

		//Keep The Trail There For some time
		StartCoroutine(DelayedStop());
	}

	/// <summary>
	/// Keeps the drift particles going for 0.24 seconds, unless a new drift has begun by then.
	/// </summary>
	IEnumerator DelayedStop()
	{
		yield return new WaitForSeconds(0.24f);
		if (!Drifting)
		{
			driftParticles.Stop();
		}
	}

	float deathIgnore;

	/// <summary>
	/// Only wall hits with an impulse of at least 1 while Playing count. Star power absorbs the
	/// hit, starting a one-second grace and centring; without it the car dies unless still inside
	/// the grace window.
	/// </summary>
	private void OnCollisionEnter(Collision collision)
	{
		if (Singleton<SlingGameManager>.Instance.GameState != SlingGameManager.GameStates.Playing)
        {
			return;
		}

		if (collision.transform.tag.Equals("Wall"))
		{
            if (collision.impulse.magnitude >= 1.0f)
			{
				if (starPower)
				{
					StarPower(false);
					Singleton<SlingGameManager>.Instance.GameCamera.Revert();
					CentreTime += 1.0f;
                    deathIgnore = Time.time;
                    firstFishtail = false;
                    firstMeshFishTail = false;
                    fishtailFactor = 1.0f;
                    meshFishtailFactor = 1.0f;
                    Singleton<SlingGameManager>.Instance.Perfect.Streak = 0;

                    // If drifting, the pole is forced off and the release deferred; otherwise the
                    // car retargets to the end of the wall's parent Road.
                    if (Drifting)
					{
						LatchedPole.ForceDisable();
						Unlatch();
			
						specialCase = false;
					}
					else
					{
						Road road = collision.transform.GetComponentInParent<Road>();

						SetTargetDirection(road.End.transform.eulerAngles, road.End.transform.position, road.End);
						specialCase = (road.RoadType == 6 || road.RoadType == 7 || road.RoadType == 16 || road.RoadType == 17);
						specialIndex = road.RoadType;
					}
				}
				else
				{//DIE
                    if (Time.time - deathIgnore > 1.0f)
                    {
                        Singleton<SlingGameManager>.Instance.GameOver();
                        StartCoroutine(DeathRoutine(collision));
                    }
                }
			}
		}
	}

	/// <summary>
	/// Plays the crash: knockback, loosened wheels, 1.75 seconds of vibration, an explosion and the
	/// loss of the remaining wheels.
	/// </summary>
	IEnumerator DeathRoutine(Collision collision)
	{
		if (Latched)
		{
			LatchedPole.Unlatch();
			AudioManager.StopSound("CarScreech");
		}

		deathParticles.Play();
		driftParticles.Stop();
		sparks.Die();

		//Sound
		AudioManager.Play("GameSounds/CarCrash");

		//Fake Death
		Physics.bounceThreshold = 0.001f;
		carRigidbody.drag = 0.7f;
		carRigidbody.angularDrag = 0.3f;
		transform.rotation = mesh.transform.rotation;
		mesh.transform.localRotation = Quaternion.Euler(Vector3.zero);
		// The force point sits at the car's height so the push away from the contact is
		// horizontal.
		Vector3 forcePoint = new Vector3(collision.contacts[0].point.x, transform.position.y, collision.contacts[0].point.z);

		carRigidbody.AddForceAtPosition((transform.position - forcePoint).normalized * Random.Range(150.0f, 250.0f), forcePoint);
		carRigidbody.AddForce(Vector3.up * 150.0f);

		//Make Tires Fall Off
		var randWheels = new List<Wheel>(Wheels);
		// One wheel comes off per unit of impulse above 1.5, leaving at least two: an impulse of
		// 2.0 frees one, and 3.2 frees two.
		float force = collision.impulse.magnitude;
		while (randWheels.Count > 2 && force > 1.5f)
		{
			int index = Random.Range(0, randWheels.Count);
			randWheels[index].Free(collision.impulse.magnitude * 2.0f);
			randWheels.RemoveAt(index);
			force--;
		}

        foreach (ExhaustParticles exhaustParticle in models[Singleton<SlingGameManager>.Instance.CurrentCharacterIndex].exhaustParticles)
            exhaustParticle.Die();

        deathParticles2.Play();
        deathParticles3.Play();

		yield return new WaitForSeconds(0.5f);

		float startTime = Time.time;
		float percent = 0.0f;
		while (percent < 1.0f)
		{
			percent = (Time.time - startTime) / 1.75f;

			Vector3 vibrate = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
			// The vibration is scaled by the manager's Curve1 over the elapsed fraction, with
			// 0.035 as the largest offset.
			mesh.transform.localPosition = new Vector3(0, -0.15f, 0) + (vibrate * Singleton<SlingGameManager>.Instance.Curve1.Evaluate(percent) * 0.035f);
			yield return null;
		}

		//Explode
		AudioManager.Play("GameSounds/Explosion");

		mesh.transform.localPosition = new Vector3(0.0f, -0.15f, -0.15f);
		carRigidbody.AddForceAtPosition(Vector3.up * 350.0f, this.transform.position + (this.transform.forward * 1.0f) + (-this.transform.up * 0.25f) + (new Vector3(Random.value, Random.value, Random.value) * 0.5f), ForceMode.Force);

		//Make Rest Of Tires Fall Off
		while (randWheels.Count > 0)
		{
			int index = Random.Range(0, randWheels.Count);
			randWheels[index].Free(10f);
			randWheels.RemoveAt(index);
		}

		Singleton<SlingGameManager>.Instance.PlayAnimation("idle");

		yield return new WaitForSeconds(1.0f);

		Singleton<SlingGameManager>.Instance.PlayAnimation("idle");
	}

	/// <summary>
	/// Old clones are destroyed before new ones are made from the current character's materials, so
	/// runtime colour changes never reach the shared source assets; only materialCar is checked, as
	/// all six are made together.
	/// </summary>
	public void SetColors()
	{
		foreach (ExhaustParticles exhaustParticle in models[Singleton<SlingGameManager>.Instance.CurrentCharacterIndex].exhaustParticles)
			exhaustParticle.SetColors();

		var main = deathParticles2.main;
		main.startColor = new ParticleSystem.MinMaxGradient(Singleton<SlingGameManager>.Instance.primaryColors[Singleton<SlingGameManager>.Instance.CurrentCharacterIndex], Singleton<SlingGameManager>.Instance.secondaryColors[Singleton<SlingGameManager>.Instance.CurrentCharacterIndex]);

		if (materialCar != null)
        {
			Destroy(materialCar);
			Destroy(materialCharacter);
			Destroy(materialItem);
			Destroy(materialCarGlow);
			Destroy(materialCharacterGlow);
			Destroy(materialItemGlow);
		}
		materialCar = new Material(models[Singleton<SlingGameManager>.Instance.CurrentCharacterIndex].materialCar);
		materialCharacter = new Material(models[Singleton<SlingGameManager>.Instance.CurrentCharacterIndex].materialCharacter);
		materialItem = new Material(models[Singleton<SlingGameManager>.Instance.CurrentCharacterIndex].materialItem);
		materialCarGlow = new Material(models[Singleton<SlingGameManager>.Instance.CurrentCharacterIndex].materialCarGlow);
		materialCharacterGlow = new Material(models[Singleton<SlingGameManager>.Instance.CurrentCharacterIndex].materialCharacterGlow);
		materialItemGlow = new Material(models[Singleton<SlingGameManager>.Instance.CurrentCharacterIndex].materialItemGlow);

		SetMesh(starPower);
	}

	//Menu
	public void StartMenuRoutine()
	{
		StartCoroutine(MenuRoutine());
	}

	/// <summary>
	/// Demo loop for the Prepare state: latch the nearest pole that differs from the last one, wait
	/// for FixedUpdate to start the drift, then release once the heading is within 10 degrees of
	/// the road end.
	/// </summary>
	IEnumerator MenuRoutine()
	{
		carRigidbody.isKinematic = false;
		targetEndTransform = Singleton<SlingGameManager>.Instance.Roads[0].transform;
		targetDirection = targetEndTransform.eulerAngles;
		targetPosition = targetEndTransform.position;
		targetRot = Quaternion.Euler(targetDirection);
		targetRotMesh = Quaternion.Euler(Vector3.zero);
		targetRotWheels = Quaternion.Euler(Vector3.zero);

		MaxSpeed = SlingGameManager.CAR_SPEED_START;

		Pole lastPole = null;
		while (Singleton<SlingGameManager>.Instance.GameState == SlingGameManager.GameStates.Prepare)
		{
			while (!Latched)
			{
				// Comparing with lastPole keeps the car from latching the pole it just left.
				Pole p = Singleton<SlingGameManager>.Instance.GetClosestPole();
				if (p != null && p != lastPole)
				{
					Latch(p);
					lastPole = p;
				}

				yield return new WaitForFixedUpdate();
			}

			while (!Drifting)
			{
				yield return new WaitForFixedUpdate();
			}

			float releaseAngle = 180.0f;
			while (releaseAngle > 10.0f)
			{
				Vector3 dir = transform.InverseTransformDirection(LatchedPole.transform.position - transform.position);

				Quaternion releaseRotation = Quaternion.FromToRotation(Quaternion.Euler(new Vector3(0, transform.eulerAngles.y, 0)) * Vector3.forward, Quaternion.Euler(LatchedPole.Road.End.eulerAngles) * Vector3.forward);
				Vector3 localReleaseRotation = transform.InverseTransformDirection(releaseRotation.eulerAngles);
				// Same signed-yaw mapping as FixedUnlatch, then made absolute: 355 becomes -5,
				// then 5, which triggers the release.
				releaseAngle = localReleaseRotation.y;
				if (releaseAngle > 180.0f)
					releaseAngle -= 360.0f;
				releaseAngle = Mathf.Abs(releaseAngle);

				yield return new WaitForFixedUpdate();
			}

			Unlatch();
			yield return new WaitForFixedUpdate();
		}
	}

	/// <summary>
	/// Serializable so each character's set can be filled in from the Unity inspector.
	/// </summary>
	[System.Serializable]
	public class Models
	{
		public List<ExhaustParticles> exhaustParticles;
		public List<SkinnedMeshRenderer> meshesCar;
		public List<SkinnedMeshRenderer> meshesCharacter;
		public List<MeshRenderer> meshesItem;
		public Material materialCar;
		public Material materialCharacter;
		public Material materialItem;
		public Material materialCarGlow;
		public Material materialCharacterGlow;
		public Material materialItemGlow;
	}
}
