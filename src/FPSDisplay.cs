using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	//variables
	private float deltaTime = 0.0f;
	//Update is called once per frame
	void Update()
	{
		//get the delta time to be updated
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}
	void OnGUI()
	{
		//Width and Height variables are used to restore the calculated screen resolution
		//which is then used to be dynamically running with it
		int width = Screen.width, height = Screen.height;
		GUIStyle style = new GUIStyle();
		// A 150-pixel-high band starting 70 pixels from the top, sized for the 70-point font.
		Rect rect = new Rect(0, 70, width, 150);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = 70;
		style.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);
		//calculate frames
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		//create string
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		GUI.Label(rect, text, style);
	}

}
