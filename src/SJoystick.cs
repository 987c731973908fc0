using UnityEngine;
using UnityEngine.UI;
using System;

public class SJoystick : MonoBehaviour
{
	/// <summary>
	/// When true, dragging outside the back area snaps the handle home; otherwise the handle stays
	/// at the last touch inside.
	/// </summary>
	public bool StopIfOutOfJoustick;
	public bool isDragging;

	public enum Align
	{
		RightCenter,
		LeftCenter,
		LeftBottom,
		RightBottom,
		RightTop,
		LeftTop
	}



	public Align Alignment;

	public int radius = 70;
	public int JoystickSize = 3;

	// Startup parameters
	private Vector2 startingScreenCenter;
	private Vector2 startingPosition;
	private float deadZoneRadius;

	//define the joystick bounds
	private Vector2 touchAreaXandY = new Vector2 (0, 0);
	/// <summary>
	/// Viewport-style bounds: x, y 0 and width 0.5, height 1 describe the left half of the screen.
	/// </summary>
	private Vector2 touchAreaWandH = new Vector2 (0.5f, 1);

	//define the rect of the joystick bounds on the screen, I mean the area on which the touch occur
	private Rect rect;

	//the touch position 
	private Vector2 tTouch;
	//the GUI Textures of the Joystick
	private GUITexture Jhandle;
	private GUITexture Jback;

	//variable To transform the GUI
	private float x;
	private float y;
	private float Jback_X;
	private float Jback_Y;


	/// <summary>
	/// Scaling must come before alignment, since alignment reads the sizes GUIScale sets.
	/// </summary>
	void Start ()
	{
		GUIScale ();//scale the joystick
		JoystickAlignment ();//align the joystick
	}

	void Update ()
	{
		//update the rect pixel inset in with the pixel inset of the joystick
		rect = new Rect (Jback.pixelInset.x, Jback.pixelInset.y, Jback.pixelInset.width, Jback.pixelInset.height);
		if (Input.touchSupported) MobileControl ();
		else MouseControl ();
	}
	void MobileControl ()
	{
		if (Input.touchCount > 0) {
			foreach (Touch touch in Input.touches) {
				if (rect.Contains (touch.position)) {
					if (touch.phase == TouchPhase.Began) {
						Touch_Mouse_Down (touch.position);
					} else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
						Touch_Mouse_Drag (touch.position);
					} else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
						
						Touch_Mouse_Up ();
					}
				}
			}
		} else {
			// With no touches at all the handle is sent home.
			Touch_Mouse_Up ();
		}
	}
	void MouseControl ()
	{
		if (Input.GetMouseButtonDown (0)) {
			Touch_Mouse_Down (Input.mousePosition);
		}
		if (Input.GetMouseButton (0)) {
			Touch_Mouse_Drag (Input.mousePosition);
		}
		if (Input.GetMouseButtonUp (0)) {
			
			Touch_Mouse_Up ();
		}
	}
	void Touch_Mouse_Down (Vector2 input)
	{
		if (rect.Contains (input)) {
			tTouch = input;
			isDragging = false;
		}
	}
	void Touch_Mouse_Drag (Vector2 input)
	{

		if (rect.Contains (input)) {
			tTouch = input;
			isDragging = true;
		} else if (StopIfOutOfJoustick) {
			isDragging = false;
			tTouch = Vector2.zero;
			Jhandle.GetComponent<GUITexture>().pixelInset = new Rect (startingPosition.x, startingPosition.y, Jhandle.GetComponent<GUITexture>().pixelInset.width, Jhandle.GetComponent<GUITexture>().pixelInset.height);
		}
		
		if (isDragging) {

			//positioning the joystick handle 
			var v = tTouch - startingScreenCenter;
			// Clamps the offset to a circle of radius pixels, keeping its direction; an offset of
			// (140, 0) with radius 70 becomes (70, 0).
			if (v.magnitude > radius) {
				var angle = Mathf.Atan2 (v.y, v.x);
				v.x = Mathf.Cos (angle) * radius;
				v.y = Mathf.Sin (angle) * radius;
			}
			var x = v.x + startingPosition.x;
			var y = v.y + startingPosition.y;
			Jhandle.GetComponent<GUITexture>().pixelInset = new Rect (x, y, Jhandle.GetComponent<GUITexture>().pixelInset.width, Jhandle.GetComponent<GUITexture>().pixelInset.height);
		}
	}
	void Touch_Mouse_Up ()
	{
		tTouch = Vector2.zero;
		        
		isDragging = false;
		
		var x = startingPosition.x;
		var y = startingPosition.y;
		
		Jhandle.GetComponent<GUITexture>().pixelInset = new Rect (x, y, Jhandle.GetComponent<GUITexture>().pixelInset.width, Jhandle.GetComponent<GUITexture>().pixelInset.height);
	
	}

	//Scaling the GUI according to the Screen resolution
	private void GUIScale ()
	{
		Jhandle = GetComponent<GUITexture>();
		// Needs the back texture on the first child; the handle texture is on this object.
		Jback = transform.GetChild (0).GetComponent<GUITexture>();

		//Scale the GUI according to its center in the document
		float x = Screen.width * Jback.transform.position.x - Jback.GetComponent<GUITexture>().pixelInset.x;
		float y = Screen.height * Jback.transform.position.y - Jback.GetComponent<GUITexture>().pixelInset.y;

		//define the GUI size according to the screen width (if you wan't to define the GUI according to screen height
		// you hould switch the Screen.width in the next 2 lines with Screen.height)

		float width = Screen.width / JoystickSize;
		// Both sides use the screen width so the back stays square; with JoystickSize 3 on a 900
		// px screen it is 300 by 300.
		float height = Screen.width / JoystickSize;

		//define scale for the first GUI (the background)
		Jback.GetComponent<GUITexture>().pixelInset = new Rect (x, y, width, height);
		// The background position is zeroed before xx and yy read it, so those lines use 0 as the
		// position.
		Jback.transform.position = new Vector2 (0, 0);

		//Scaling the second GUI according to the first GUI
		float xx = Jback.pixelInset.width * Jback.transform.position.x - Jback.GetComponent<GUITexture>().pixelInset.x;
		float yy = Jback.pixelInset.height * Jback.transform.position.y - Jback.GetComponent<GUITexture>().pixelInset.y;

		//define the second GUI size according to the first GUI width
		float widthhandle = Screen.width / (JoystickSize * 2);
		// The handle is half the back's size, e.g. 150 px when the back is 300 px.
		float heighthandle = Screen.width / (JoystickSize * 2);

		//define scale for the second GUI (the handle)
		Jhandle.GetComponent<GUITexture>().pixelInset = new Rect (xx, yy, widthhandle, heighthandle);
		Jhandle.transform.position = new Vector2 (0, 0);
	}
	//This function denine the joystick position on the screen
	void JoystickAlignment ()
	{
		if (Alignment == Align.RightCenter) {
			Jback_X = Screen.width - Jback.pixelInset.width;
			Jback_Y = Screen.height / 2 - Jback.pixelInset.height / 2;
		} 
		if (Alignment == Align.LeftCenter) {
			Jback_X = 0;
			Jback_Y = Screen.height / 2 - Jback.pixelInset.height / 2;
		} 
		if (Alignment == Align.RightBottom) {
			Jback_X = Screen.width - Jback.pixelInset.width;
			Jback_Y = 0;
		} 
		if (Alignment == Align.LeftBottom) {
			Jback_X = 0;
			Jback_Y = 0;
		} 
		if (Alignment == Align.RightTop) {
			Jback_X = Screen.width - Jback.pixelInset.width;
			Jback_Y = Screen.height - Jback.pixelInset.height;
		} 
		if (Alignment == Align.LeftTop) {
			Jback_X = 0;
			Jback_Y = Screen.height - Jback.pixelInset.height;
		}
			
		// Keeps the size from GUIScale and only moves the back to the chosen corner or edge.
		Jback.pixelInset = new Rect (Jback_X, Jback_Y, Jback.GetComponent<GUITexture>().pixelInset.width, Jback.GetComponent<GUITexture>().pixelInset.height);	

		float xx = Jback_X + (Jback.GetComponent<GUITexture>().pixelInset.width - Jhandle.GetComponent<GUITexture>().pixelInset.width) / 2;
		// Centres the handle inside the back: a 300 px back and 150 px handle at x 0 puts the
		// handle at 75.
		float yy = Jback_Y + (Jback.GetComponent<GUITexture>().pixelInset.height - Jhandle.GetComponent<GUITexture>().pixelInset.height) / 2;

		Jhandle.GetComponent<GUITexture>().pixelInset = new Rect (xx, yy, GetComponent<GUITexture>().pixelInset.width, GetComponent<GUITexture>().pixelInset.height);	

		// startingPosition is the handle's rest corner; every release and GetAxis measure from it.
		startingPosition = new Vector2 (GetComponent<GUITexture>().pixelInset.x, GetComponent<GUITexture>().pixelInset.y);
		startingScreenCenter = new Vector2 (GetComponent<GUITexture>().pixelInset.x + GetComponent<GUITexture>().pixelInset.width * 0.5f, GetComponent<GUITexture>().pixelInset.y + GetComponent<GUITexture>().pixelInset.height * 0.5f);


	}
	//function that return the position of the joystick
	public Vector2 GetAxis ()
	{
		var joystickAxis = (new Vector2 (GetComponent<GUITexture>().pixelInset.x, GetComponent<GUITexture>().pixelInset.y) - startingPosition);
		// Offset divided by radius, so each component lies in -1 to 1 while the handle stays
		// within its circle; deadZoneRadius is never set here, so it stays 0.
		return (joystickAxis.magnitude < deadZoneRadius) ? Vector2.zero : joystickAxis / radius;
	}

}
