using UnityEngine;

/// <summary>
/// Per-weapon settings copied into the player movement and shooting singletons when this weapon is
/// shown.
/// </summary>
public class WeaponDetails : MonoBehaviour 
{
	////////////////////////////

	//	 ▀█▀  █ ▄▀▄
	//	  █   ▄ ▀▄▀

	////////////////////////////
	public enum TypeOfWeapon {knife, Gun, MachineGun, Sniper, RPG, Grenade, Detonator};

	public TypeOfWeapon WeaponType;

	//Always send this weapon animations settings to visor script.
	//Default = false
	public bool AlwaysSendSettingsAnimations;

	/// <summary>
	/// Reticle object; SendAnimationsSettings sets the pointer texture from
	/// ShootingOptions.PointerTexture instead.
	/// </summary>
	public GameObject GUIPointer;

	public Texture2D WeaponIcon;

	public Renderer SiolderLogo;

	/// <summary>
	/// These animation sets are pushed to PlayerMovemenet.instance by SendAnimationsSettings.
	/// </summary>
	public PlayerMovemenet.Stand_Animation StandAnimation;

	public PlayerMovemenet.Walk_Animation WalkAnimation;

	public PlayerMovemenet.Run_Animation RunAnimation;

	public bool AllowCrouch = true;

	public PlayerMovemenet.Jump_Animation JumpAnimation;

	public PlayerMovemenet.Fall_Animation FallAnimation;

	/// <summary>
	/// Assigned by reference-or-value to PlayerShooting as the active options, depending on how the
	/// type is declared.
	/// </summary>
	public PlayerShooting.Shooting_Options ShootingOptions;

	public PlayerShooting.Zooming_Options ZoomingOptions;

	public PlayerShooting.Weapon_Hide WeaponHide;

	public PlayerShooting.Weapon_Sounds WeaponSounds;

	////////////////////////////

	//	█ █ █▀▀ █▀▄▀█ ▄▀▄ █▀▄
	//	▀▄▀ ██▄ █ ▀ █ █▀█ █▄▀

	////////////////////////////

	void Start()
	{
		
	}

	////////////////////////////

	public int currentBullets;

	////////////////////////////

	//	▄▀▀ █ █ █▀▄ █▀▄ █▀▀ █▄ █ ▀█▀  █▄ █ █▀▀
	//	▀▄▄ █▄█ █▀▄ █▀▄ █ ▀█ ▄█▄  █ ▀█ ██▄

	////////////////////////////

	//The weapon current bullets are the max!
	public void CurrentBulletToMaxCount()
	{
		// Refills the magazine only; the store count is left alone.
		currentBullets = ShootingOptions.MaxBullets;
	}

	////////////////////////////

	//	█▀▀ █ █ █▀█ █ █ █▀▄ ▀ █▄ █   ▄▀▀  ▄▀▄ █▄ █ ▄▀▀ ▀█▀ █ ▄▀▄ █▄ █ ▄▀▀
	//	▀▀█ █▀█ █ █ ▀▄█ █ █ █ █ █ ▀█   ▀▄▄▄ ▀▄▀ █ ▀█ ▀▄▄▄  █  █ █▀█ █ ▀█ ▀▄▄▄

	////////////////////////////

	//Show this weapon is the visor message from weapon chooser
	public void ShowThisWeapon()
	{
		//set the bullets counter on the GUI
		PlayerShooting.instance.GUIBullets.text = currentBullets.ToString() + "/" + ShootingOptions.BulletsStores.ToString();

		//for missle launcher
		if(WeaponType == TypeOfWeapon.RPG && currentBullets == 0)
			ShootingOptions.Missle_HideWhenShoot.SetActive(false);

		// Unlike the RPG branch, a missing hide object is tolerated here.
		if(WeaponType == TypeOfWeapon.Grenade && currentBullets == 0)
			if(ShootingOptions.Missle_HideWhenShoot != null)
				ShootingOptions.Missle_HideWhenShoot.SetActive(false);

		// ChosedFaselNumber is 1-based; zero would index -1 and throw.
		if(SiolderLogo != null)
			SiolderLogo.material.mainTexture = PlayerShooting.instance.SoilderLogo[MainMenuManager.ChosedFaselNumber - 1];

		//send animations but in case of the weapon need to always send settings to player
		//this is a case of knife. Knife not only a weapon that always active.
		//The objects below knife needs a regular seetings for the animation in the other objects.
		//Like the camo Soilder
		SendAnimationsSettings();
	}

	////////////////////////////

	//	█ ▀▄▀ ▄▀▄ █▀▄ ██▀
	//	█ █ █ █▀█ █▀▄ █▄▄

	////////////////////////////

	public void HideThisWeapon(){}

	////////////////////////////

	//	█ █ █▀█ █▀▄ ▄▀▄ ▀█▀ █▀▀
	//	▀▄▀ █▀▀ █▄▀ ▀▄▀  █  ██▄

	////////////////////////////

	void Update()
	{
		// Pushes every frame only while this weapon is the one shown, so an always-active weapon
		// such as the knife does not override another weapon's settings.
		if(AlwaysSendSettingsAnimations && PlayerShooting.instance.CurrentWeapon == transform)
		{
			SendAnimationsSettings();
		}
	}

	////////////////////////////

	#region Animation Listening

	//listen to the animation
	void ListenToAniamtionEvents(string animation)
	{
		#region knife Animation
		//The player made shock and ready to stab
		if(animation == "knife_kill")
		{
			// Relays animation events by name; the event strings must match the clip events
			// exactly.
			PlayerShooting.instance.Animation_Event("knife_kill");
		
		//after stabbing and help until the soilder move your hand
		}else if(animation == "knife_done")
		{
			PlayerShooting.instance.Animation_Event("knife_done");
		}
		#endregion

		#region Grenade Animation
		//The player ready to throw the grenade
		if(animation == "grenade_throwing")
		{
			PlayerShooting.instance.Animation_Event("grenade_throwing");
		
		//done recovering after throwing the grenade
		}else if(animation == "grenade_throwing_done")
		{
			PlayerShooting.instance.Animation_Event("grenade_throwing_done");
		}
		#endregion

		#region Reload Animation
		//reload_store_pullout
		if(animation == "reload_store_pullout")
		{
			// Reload events are mapped to short phase names that PlayerShooting expects.
			PlayerShooting.instance.Reload_animation_Event("pullout");

		//reload_store_putin
		}else if(animation == "reload_store_putin")
		{
			PlayerShooting.instance.Reload_animation_Event("putin");

		//reload_pull_handel
		}else if(animation == "reload_pull_handel")
		{
			PlayerShooting.instance.Reload_animation_Event("handle");

		//reload_done
		}else if(animation == "reload_done")
		{
			PlayerShooting.instance.Reload_animation_Event("done");
		}
		#endregion
	}
	#endregion

	////////////////////////////

	#region Animation and shooting Settings

	//send animation settings to player
	void SendAnimationsSettings()
	{
		//player stand Animation
		PlayerMovemenet.instance.AllowCrouch = AllowCrouch;
		// Animation sets replace the player's current ones wholesale.
		PlayerMovemenet.instance.StandAnimation = StandAnimation;
		PlayerMovemenet.instance.WalkAnimation = WalkAnimation;
		PlayerMovemenet.instance.RunAnimation = RunAnimation;
		PlayerMovemenet.instance.JumpAnimation = JumpAnimation;
		PlayerMovemenet.instance.FallAnimation = FallAnimation;
		
		////////////////////////////
		//	Shooting options
		
		PlayerShooting.instance.ShootingOptions = ShootingOptions;
		PlayerShooting.instance.ZoomingOptions = ZoomingOptions;
		PlayerShooting.instance.WeaponHide = WeaponHide;
		PlayerShooting.instance.GUIPointer.texture = ShootingOptions.PointerTexture;
		// Marks this transform as the active weapon even in always-send mode.
		PlayerShooting.instance.CurrentWeapon = transform;
		
		//player sensitive
		MouseLook.instance.sensitivityX = PlayerShooting.instance.XSensetive;
		// Sensitivity is reapplied on every switch, from the shooting settings.
		MouseLook.instance.sensitivityY = PlayerShooting.instance.YSensetive;

		//if always send animation is enabled donot change the weapon animation, change only the animation settings and quit
		if(!AlwaysSendSettingsAnimations)
		{
			//animation weapon sound
			PlayerShooting.instance.WeaponSounds = WeaponSounds;
			
			//GUI Weapon Icon
			PlayerShooting.instance.GUIWeaponIcon.texture = WeaponIcon;

			// Only a real weapon switch triggers the switch animation and the hidden-pose reset.
			PlayerMovemenet.instance.currentAnimation = "switchweapon";

			// The weapons root starts from this weapon's hide pose before it comes into view.
			PlayerMovemenet.instance.Weapons.localPosition = WeaponHide.Position;

			PlayerMovemenet.instance.Weapons.localRotation = WeaponHide.Rotation;
		}
	}
	#endregion
}
