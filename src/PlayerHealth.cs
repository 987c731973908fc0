/*
 * Keeps the player's health, shows a tenth of it as text, and tints a blood overlay by the
 * percentage of starting health left. Start records the inspector Health as starting_health, which
 * serves as the healing cap and as the base of the percentage. When health drops to zero, the
 * player sound stops, PlayerAlive turns false for the other scripts that read it through instance,
 * and one second later the cursor is released, time is frozen and StagesManager is told the stage
 * is lost.
 */
using UnityEngine.UI;
using UnityEngine;

public class PlayerHealth : MonoBehaviour {
	public static PlayerHealth instance;
	public Text GUI_Health;
	public Transform BloodScreen;
	public Transform BloodScreenEffect;
	[HideInInspector]
	public int starting_health;
	public bool PlayerAlive = true;
	public int Health = 100;
	void Awake()
	{
		instance = this;
	}
	void Start()
	{
		starting_health = Health;
		PlayerReAlive();
	}
	public void IncreaseHealth(int value)
	{
		Health += value;
		// Healing never goes above the health the player started with.
		if (Health > starting_health) Health = starting_health;
		// Integer division truncates: 95 health shows as 9, whereas GetDamage rounds the same
		// value to 10.
		int convert_health = Health*10/100;
		GUI_Health.text = convert_health.ToString();
		// Example: 40 of 100 health gives 40, which falls in the 35 to 45 band and sets alpha 0.2.
		Blood_Screen_Effect(Health*100f/starting_health);
	}
	public void GetDamage(int damage)
	{
		Health -= damage;
		// The hit flash plays only on non-fatal damage; a fatal hit goes straight to the death
		// path.
		if (Health > 0) {
			BloodScreen.GetComponent<Image>().enabled = true;
			BloodScreen.GetComponent<Animation>().Play();
		}
		else {
			Health = 0;
			PlayerDied();
		}
		// A tenth of health as a float, so 5 health gives 0.5 and is rounded up to 1.
		float convert_health = Health*10/100f;
		if (convert_health > 0 && convert_health < 1) convert_health = 1;
		else convert_health = (float)Mathf.Round(convert_health);
		GUI_Health.text = convert_health.ToString();
		Blood_Screen_Effect(Health*100f/starting_health);
	}
	void Blood_Screen_Effect(float value)
	{
		// value is health as a percentage of the starting health. At 0 no branch matches and the
		// previous tint stays.
		if (value > 50f) BloodScreenEffect.GetComponent<RawImage>().color = new Vector4(1, 1, 1, 0);
		else if (value <= 50f && value > 45f) BloodScreenEffect.GetComponent<RawImage>().color = new Vector4(1, 1, 1, 0.1f);
		else if (value <= 45f && value > 35f) BloodScreenEffect.GetComponent<RawImage>().color = new Vector4(1, 1, 1, 0.2f);
		else if (value <= 35f && value > 20f) BloodScreenEffect.GetComponent<RawImage>().color = new Vector4(1, 1, 1, 0.4f);
		else if (value <= 20f && value > 0f) BloodScreenEffect.GetComponent<RawImage>().color = new Vector4(1, 1, 1, 0.6f);	
	}
	void PlayerDied()
	{
		GetComponent<AudioSource>().Stop();
		PlayerAlive = false;
		// Invoke finds the method by its name string, so renaming OpenLoseWindow breaks the
		// delayed call.
		Invoke("OpenLoseWindow",1f);
	}
	public void OpenLoseWindow()
	{
		Screen.lockCursor = false;
		Time.timeScale = 0f;
		StagesManager.instance.LoseStage();
	}
	void PlayerReAlive()
	{
		PlayerAlive = true;
		Health = starting_health;
		int convert_health = Health*10/100;
		GUI_Health.text = convert_health.ToString();
		Blood_Screen_Effect(Health*100f/starting_health);
	}
}
