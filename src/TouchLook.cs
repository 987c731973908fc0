/*
 * Publishes a static instance and, on Start, sets its own Stop and clears Stop on
 * MouseLook.instance. CheckRightLeftDragging eases TurningTarget.Target's local position toward
 * MoveToRight or MoveToLeft by the sign of horizontal touch movement inside rect, and back toward
 * zero when no touch moves there.
 */
using UnityEngine;

public class TouchLook : MonoBehaviour

{
	public static TouchLook instance;
	public bool Stop;

	public enum Rotation_Axes
	{
		MouseXAndY,
		MouseX,
		MouseY
	}
	
	public Rotation_Axes Axes;
	public enum Touch_Area
	{
		FullScreen,
		LeftHalf,
		RightHalf
	}

	public Touch_Area TouchArea = Touch_Area.RightHalf;

	
	[System.Serializable]
	public class Turn_Target
	{
		public Transform Target;
		public bool isDragging = false;
		public float MovingSpeed;
		public Vector3 MoveToRight;
		public Vector3 MoveToLeft;
	}

	public Turn_Target TurningTarget;
	private bool invertX = false;
	private bool invertY = false;
	public float sensitivityX = 20;
	public float sensitivityY = 20;
	public Transform Target;
	private Rect rect;//the section of the screen on which the toch area withh works

	private float _drag;

void Awake()
{
	instance = this;
}
	void Start()
	{
		Stop = true;
		// Relies on MouseLook.instance being set already; each Awake in a loaded scene runs before
		// any Start.
		MouseLook.instance.Stop = false;
	}

	void CheckRightLeftDragging ()
	{
		if (TurningTarget.Target == null) {
			return; 
		}
		if (Input.touches.Length > 0) {
			foreach (Touch touch in Input.touches) {
				if (touch.phase == TouchPhase.Moved&&rect.Contains(touch.position)) {
					// _drag is cleared after each use, so only the sign of this touch's x movement
					// counts: delta 10, deltaTime 0.02 gives 0.4, moving right.
					_drag += touch.deltaPosition.x * Time.deltaTime * 2;
					TurningTarget.isDragging = true;
					if (_drag > 0) {
						TurningTarget.Target.localPosition = Vector3.Lerp (TurningTarget.Target.localPosition, TurningTarget.MoveToRight, TurningTarget.MovingSpeed);
					}
					if (_drag <  -0) {
						TurningTarget.Target.localPosition = Vector3.Lerp (TurningTarget.Target.localPosition, TurningTarget.MoveToLeft, TurningTarget.MovingSpeed);
					}
					_drag = 0;
				}  else {
					// Each touch not moving inside rect pulls the target back one Lerp step, even
					// while another touch drags.
					TurningTarget.isDragging = false;
					_drag = 0;
					TurningTarget.Target.localPosition = Vector3.Lerp (TurningTarget.Target.localPosition, new Vector3 (0, 0, 0), TurningTarget.MovingSpeed);
				}
			}
		} else {
			TurningTarget.isDragging = false;
			_drag = 0;
			TurningTarget.Target.localPosition = Vector3.Lerp (TurningTarget.Target.localPosition, new Vector3 (0, 0, 0), TurningTarget.MovingSpeed);
		}
	}


	void Update()
	{

		
	}
}
