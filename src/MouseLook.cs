/*
 * Turns the view from mouse input each frame while Stop is false and PlayerHealth reports the
 * player alive: pitch goes on this object and, in MouseXAndY mode, yaw goes on Target. Unless
 * PlayerShooting reports zooming, horizontal mouse motion also slides TurningTarget toward
 * MoveToRight or MoveToLeft, and it eases back to its local origin when the mouse is still. Other
 * scripts reach the component through the static instance set in Awake.
 */
using UnityEngine;

public class MouseLook : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake, so when several copies exist, the last one to wake is the one held here.
	/// </summary>
	public static MouseLook instance;

	public bool Stop;
	public float sensitivityX = 15F;
	public float sensitivityY = 15F;
	public float minimumX = -360F;
	public float maximumX = 360F;
	public float minimumY = -60F;
	public float maximumY = 60F;
	public Transform Target;

	public RotationAxes axes = RotationAxes.MouseXAndY;
	public bool LimitX;
	public bool LimitY;
	public float rotationY;
	/// <summary>
	/// rotationY accumulates pitch across frames, while in MouseXAndY mode rotationX is rebuilt
	/// each frame from Target's current yaw.
	/// </summary>
	public float rotationX;

	[System.Serializable]
	public class Turn_Target
	{
		public Transform Target;
		public bool isDragging;
		public float MovingSpeed;
		public Vector3 MoveToRight;
		public Vector3 MoveToLeft;
	}
	public Turn_Target TurningTarget;
	/// <summary>
	/// Only the sign of this value matters, and it is zeroed after every use, so it never carries
	/// motion from earlier frames.
	/// </summary>
	float _drag = 0f;
	void Awake() {
		instance = this;
	}
	void Start() {
		if(GetComponent<Rigidbody>()) GetComponent<Rigidbody>().freezeRotation = true;
	}
	void CheckRightLeftDragging () {
		if (TurningTarget.Target == null) return;
		// Example: Mouse X 0.3 at deltaTime 0.02 gives _drag 0.012, which is positive, so the
		// target heads toward MoveToRight.
		_drag += Input.GetAxis ("Mouse X") * Time.deltaTime * 2;
		// Axis values of 0.05 or less count as no drag, so small jitter lets the target return to
		// its origin.
		if (Mathf.Abs (Input.GetAxis ("Mouse X")) > 0.05) {
			TurningTarget.isDragging = true;
			if (_drag > 0f) {
				TurningTarget.Target.localPosition = Vector3.Lerp(TurningTarget.Target.localPosition, TurningTarget.MoveToRight, TurningTarget.MovingSpeed*Time.deltaTime);
			}
			else if (_drag < -0f)
			{
				TurningTarget.Target.localPosition = Vector3.Lerp(TurningTarget.Target.localPosition, TurningTarget.MoveToLeft, TurningTarget.MovingSpeed*Time.deltaTime);
			}
			_drag = 0;
		}
		else {
			TurningTarget.isDragging = false;
			_drag = 0;
			// The lerp factor MovingSpeed*deltaTime closes that fraction of the gap each frame;
			// for example, speed 5 at 0.02 s closes 10%.
			TurningTarget.Target.localPosition = Vector3.Lerp(TurningTarget.Target.localPosition, new Vector3 (0f,0f,0f), TurningTarget.MovingSpeed*Time.deltaTime);
		}
	}
	void Update () {
		if (!Stop && PlayerHealth.instance.PlayerAlive) {
			if (!PlayerShooting.instance.Zooming) {
				CheckRightLeftDragging();
			}
			if (axes == RotationAxes.MouseXAndY) {
				rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
				// localEulerAngles.y comes back in the 0 to 360 range, so with the default limits
				// of -360 and 360 the LimitX clamp never changes the value.
				rotationX = Target.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;
				if (LimitY) rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
				if (LimitX) rotationX = Mathf.Clamp (rotationX, minimumX, maximumX);
				
				// The sign is flipped because a positive X rotation tips the view down, while
				// positive Mouse Y should look up.
				transform.localEulerAngles = new Vector3(-rotationY, 0, 0);
				Target.localEulerAngles = new Vector3(0, rotationX, 0);
			}
			else if (axes == RotationAxes.MouseX) {
				// In this mode the yaw is accumulated in rotationX and applied to this transform,
				// not to Target.
				rotationX += Input.GetAxis("Mouse X") * sensitivityX;
				if (LimitX) rotationX = Mathf.Clamp (rotationX, minimumX, maximumX);
				transform.localEulerAngles = new Vector3(0, rotationX, 0);
			}
			else if (axes == RotationAxes.MouseY) {
				rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
				if (LimitY) rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
				transform.localEulerAngles = new Vector3(-rotationY, 0, 0);
			}
		}
	}

	public enum RotationAxes {
		MouseXAndY = 0,
		MouseX = 1,
		MouseY = 2,
	}
}
