/*
 * Puts FlagTexture on the material of the Flag renderer.
 */
using UnityEngine;

public class ChangeFlagTexture : MonoBehaviour {
	public Renderer Flag;
	public Texture2D FlagTexture;

	void ChangeFlag () {
		Flag.material.mainTexture = FlagTexture;
	}

}
