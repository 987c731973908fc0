/*
 * Turns a minigun toward the Player-tagged object and fires bullets at it while Stop is false, the
 * player is alive and within DistanceToShooting. Firing starts only after the barrel's yaw is
 * within half a degree of the player, the line to the player is clear and one second has passed.
 * Once started, it spawns a bullet every FireRate seconds until a shot's line check is blocked. A
 * looping shooting clip plays during a burst, and the end clip plays once when the burst stops or
 * the player dies. StopShooting halts firing and re-enables the child mesh colliders.
 */
using UnityEngine;

public class TruckWithMinigun : MonoBehaviour {
	public Transform Minigun;
	public Transform ShootingPointer;
	public Transform Target;
	public Transform ShootingEffect;
	/// <summary>
	/// Starts true, and nothing in this class sets it false.
	/// </summary>
	public bool Stop = true;
	public float TurningSpeed = 1f;
	public float DistanceToShooting = 10f;
	public float FireRate = 0.25f;
	public int Power = 1500;
	public int Damage = 5;
	float TimeToStartShooting = 1f;

	/// <summary>
	/// This flag is true while the one-second aim delay runs. It is cleared when firing starts, and
	/// it stays set if aim is lost first, so the earlier deadline still applies.
	/// </summary>
	bool WaitTimeEndStartShooting;
	float TimerStartShooting;
	public bool StartingShooting;

	[System.Serializable]
	public struct MinigunSounds {
		public AudioClip Shooting;
		public AudioClip EndShooting;
	}
	public MinigunSounds Sounds;

	float FireTimer;
	bool StartShooting;
	Vector3 CurrentTarget;
	/// <summary>
	/// This flag lets the end clip play once per burst instead of on every frame after firing
	/// stops.
	/// </summary>
	bool minigun_shooting;
	void Start () {
		Target = GameObject.FindGameObjectWithTag("Player").transform;
		if(!Minigun.parent.gameObject.activeSelf) Stop = true;
	}
	void StopShooting () {
		Stop = true;
		StartShooting = false;
		MeshCollider[] cols = GetComponentsInChildren<MeshCollider>();
		for (int i=0;i<cols.Length;i++) {
			cols[i].enabled = true;
		}
	}
	void Update () {
		if (!StartShooting && minigun_shooting) {
			minigun_shooting = false;
			GetComponent<AudioSource>().loop = false;
			GetComponent<AudioSource>().clip = Sounds.EndShooting;
			GetComponent<AudioSource>().Play();
		}
		// On player death with the firing loop still running, forces the wind-down branch above on
		// the next frame.
		if (!PlayerHealth.instance.PlayerAlive && GetComponent<AudioSource>().isPlaying && GetComponent<AudioSource>().clip == Sounds.Shooting) {
			StartShooting = false;
			minigun_shooting = true;
		}
		if (!Stop && PlayerHealth.instance.PlayerAlive) {
			if (Vector3.Distance(transform.position,Target.position) <= DistanceToShooting) {
				Vector3 targetDir = Target.position - Minigun.position;
				Vector3 newDir = Vector3.RotateTowards(Minigun.forward,targetDir, TurningSpeed * Time.deltaTime, 0f);
				Minigun.rotation = Quaternion.LookRotation(newDir);
				// Only yaw is kept, so the barrel stays level.
				Minigun.eulerAngles = new Vector3(0,Minigun.eulerAngles.y,0);

				Vector3 forward = Minigun.forward;
				Vector3 targetDir2 = targetDir;
				float viewAngle = .5f;
				// After leveling, forward.y is 0, so this drops the height difference and the
				// angle check compares only horizontal directions.
				targetDir2.y = forward.y;

				// Refreshed every frame while in range, so bullets aim at the latest position; out
				// of range, the last seen position is reused.
				CurrentTarget = Target.position;
				if (!StartShooting) {
					Vector3 target_pos = new Vector3(Target.position.x,Target.position.y+1.5f,Target.position.z);
					// Linecast returns true when something lies between the muzzle and a point 1.5
					// above the player's origin.
					if (Vector3.Angle(forward, targetDir2) < viewAngle && !Physics.Linecast (ShootingPointer.position, target_pos)) {
						if (!WaitTimeEndStartShooting) {
							TimerStartShooting = Time.time + TimeToStartShooting;
							WaitTimeEndStartShooting = true;
						} else {
							if (Time.time > TimerStartShooting) {
								CurrentTarget = Target.position;
								minigun_shooting = true;
								if (GetComponent<AudioSource>().clip != Sounds.Shooting) {
									GetComponent<AudioSource>().loop = true;
									GetComponent<AudioSource>().clip = Sounds.Shooting;
									GetComponent<AudioSource>().Play();
								}
								// The first bullet leaves one FireRate after firing starts.
								FireTimer = Time.time + FireRate;
								StartShooting = true;
							}
						}
					}
				}
			}
			if (StartShooting) {
				if (WaitTimeEndStartShooting) {
					WaitTimeEndStartShooting = false;
				}
				if (Time.time > FireTimer) {
					FireTimer = Time.time + FireRate;
					Vector3 target_pos = new Vector3(Target.position.x,Target.position.y+1.5f,Target.position.z);
					// A blocked line ends the burst, but this shot still fires; restarting needs a
					// fresh aim and delay.
					if (Physics.Linecast (ShootingPointer.position, target_pos)) StartShooting = false;

					if (ShootingEffect != null) {
						Transform effect;
						effect = Instantiate(ShootingEffect,ShootingPointer.position, Quaternion.FromToRotation(-Vector3.forward,ShootingPointer.forward)) as Transform;
						effect.parent = ShootingPointer.transform;
					}

					Transform clone;
					clone = Instantiate(Resources.Load("Weapons/Bullet", typeof (Transform)), ShootingPointer.position , transform.rotation) as Transform;
					float TargetHeight = 1.2f;
					// The aim point is 1.2 above the player's feet, or 0.5 when PlayerMovemenet
					// reports crouching.
					if (PlayerMovemenet.instance.Crouching) TargetHeight = 0.5f;
					Vector3 targetDir5 = new Vector3(CurrentTarget.x,CurrentTarget.y+TargetHeight,CurrentTarget.z) - clone.position;
					// A maximum turn of 20 radians exceeds a half turn, so the bullet faces the
					// target fully in one step.
					Vector3 newDir5 = Vector3.RotateTowards(clone.forward,targetDir5, 20, 0f);
					clone.rotation = Quaternion.LookRotation(newDir5);
					
					clone.GetComponent<Bullet>().damage = Damage;
					clone.GetComponent<Bullet>().shootername = transform.tag;
					// The force is applied once at spawn; after that the Rigidbody carries the
					// bullet.
					clone.GetComponent<Rigidbody>().AddForce(clone.forward * Power);
				}
			}
		}
	}
}
