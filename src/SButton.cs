/*
 * Turns a GUITexture into an on-screen button pressed by touch or the left mouse button. Start
 * scales and places the texture, then copies its pixel inset into rect, which every later hit test
 * uses. Update routes input to the down and up handlers. A press inside rect sends OnButtonDown
 * with this object's name to Target and shows downState, and a release sends OnButtonUp if a press
 * was recorded. With AllowDown set, each press flips the texture and a release keeps it, so the
 * look toggles.
 */
using UnityEngine;

public class SButton : MonoBehaviour
{
	public Transform Target;//script holder
	public Texture2D upState;// button normal look
	public Texture2D downState;//button down look

	/// <summary>
	/// Screen width divided by this gives the square button side in pixels by integer division, for
	/// example 800 / 8 = 100; zero throws.
	/// </summary>
	public int ButtonSize = 8;
	public bool AllowDown;

	[HideInInspector]
	public bool ButtonPressed;//to know if the button pressed
	[HideInInspector]
	public Rect rect;//the scaled rect of the button

	//variable To scale the GUI Texture
	private float x;
	private float y;
	
	//the GUI
	private GUITexture Jbutton;
	//Init
	void Start ()
	{
		Jbutton = GetComponent<GUITexture> ();

		GUIScale ();

		// rect is filled once, after GUIScale, so hit tests use the scaled inset; later inset
		// changes do not move it.
		rect.x = Jbutton.pixelInset.x;
		rect.y = Jbutton.pixelInset.y;
		rect.width = Jbutton.pixelInset.width;
		rect.height = Jbutton.pixelInset.height;
	}
	void Update ()
	{
		if (Input.touchSupported) PhoneControl ();
		else MouseControl ();
	}
	void PhoneControl ()
	{
		foreach (Touch touch in Input.touches) {
			if (touch.phase == TouchPhase.Began) {
				Touch_Mouse_Down (touch.position);
			}
			if (touch.phase == TouchPhase.Moved)
				Touch_Mouse_Moved (touch.position);
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				Touch_Mouse_Up (touch.position);
		}
	}
	void MouseControl ()
	{
		if (Input.GetMouseButtonDown (0)) {
			Touch_Mouse_Down (Input.mousePosition);
		}
		if (Input.GetMouseButton (0)) {
			Touch_Mouse_Moved (Input.mousePosition);
		}
		if (Input.GetMouseButtonUp (0)) {
			Touch_Mouse_Up (Input.mousePosition);
		}
	}
	void Touch_Mouse_Down (Vector2 input)
	{
		if (rect.Contains (input)&&!ButtonPressed) {
		
			Target.SendMessage ("OnButtonDown", transform.name, SendMessageOptions.DontRequireReceiver);	       
			
			if (AllowDown) {	
				if (Jbutton.GetComponent<GUITexture>().texture == downState) {
					Jbutton.GetComponent<GUITexture>().texture = upState;
				} else {
					Jbutton.GetComponent<GUITexture>().texture = downState;
				}
			} else {
				Jbutton.GetComponent<GUITexture>().texture = downState;
			}
			
			ButtonPressed = true;
		}
	}
	private void Touch_Mouse_Moved (Vector2 input)
	{
	}
	/// <summary>
	/// Runs for any ended touch or mouse release wherever it lands, so OnButtonUp is sent only if a
	/// press was recorded.
	/// </summary>
	void Touch_Mouse_Up (Vector2 input)
	{
		if (ButtonPressed) {
			Target.SendMessage ("OnButtonUp", transform.name, SendMessageOptions.DontRequireReceiver);
		}
		if (!AllowDown) {
			Jbutton.GetComponent<GUITexture> ().texture = upState;
		}
		ButtonPressed = false;
	}


	//Scaling the GUI according to the Screen resolution
	private void GUIScale ()
	{
		//define the GUI by the screen width
		Jbutton.pixelInset = new Rect (Jbutton.pixelInset.x, Jbutton.pixelInset.y, Screen.width / ButtonSize, Screen.width / ButtonSize);
		//scale the GUI according to its center in the document
		float x = Screen.width * transform.position.x - GetComponent<GUITexture>().pixelInset.x;
		float y = Screen.height * transform.position.y - GetComponent<GUITexture>().pixelInset.y;
		GetComponent<GUITexture>().pixelInset = new Rect (x, y, GetComponent<GUITexture>().pixelInset.width, GetComponent<GUITexture>().pixelInset.height);
		// Zeroing the position leaves the inset alone to place the texture, since the inset
		// computed above already includes the viewport position.
		transform.position = new Vector2 (0, 0);

	}

	bool isButtonDown ()
	{
		return ButtonPressed;
	}



}
