/*
 * Scrolls one material's texture vertically by 0.01 offset per second.
 */
using UnityEngine;

public class Sea_animation : MonoBehaviour
{
	public int MaterialIndex;
	void Start ()
	{

	}
	
	void Update ()
	{
		GetComponent<Renderer> ().materials [MaterialIndex].mainTextureOffset += new Vector2 (0, 0.01f * Time.deltaTime);
	}
}
