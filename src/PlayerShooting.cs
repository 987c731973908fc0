/*
 * Reads mouse, keyboard or on-screen button input each frame and turns it into weapon switching,
 * zooming, reloading and firing for the player. Weapons are child slots under Weapons, and only
 * slot numbers listed in WeaponAllowToUse can be picked. Update runs in a fixed order: input,
 * switching, reload, zoom, then shooting. Shooting dispatches on the current weapon's
 * WeaponDetails.WeaponType into per-type methods that end in StartShooting, which raycasts from
 * the camera or spawns a projectile and updates the ammo text. Reloads and knife or grenade hits
 * complete through animation events, and the shared flags Reloading, SwitchingWeapon, Zooming and
 * KeyDown gate what each frame may do.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerShooting : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so when more than one instance exists the last one to wake is the one other
    /// scripts reach.
    /// </summary>
    public static PlayerShooting instance;

    /// <summary>
    /// When true, Update does nothing at all: no input, switching, zoom or firing.
    /// </summary>
    public bool Stop;
    /// <summary>
    /// Only blocks the call to Shooting in Update; switching, zoom and reload keep working.
    /// </summary>
    public bool StopShooting;
    /// <summary>
    /// Set on the first frame of a fire press, cleared on release and when a reload starts.
    /// </summary>
    public bool Attacking;
    public bool Zooming;
    /// <summary>
    /// Set by Reload and cleared only by the "done" reload animation event; while it is true,
    /// switching, zoom changes and firing are all refused.
    /// </summary>
    public bool Reloading;
    /// <summary>
    /// Raised by SwitchToTheWeapon and cleared 0.5 seconds later by SwitchingDone; while it is
    /// true, Update blocks reload, zoom and shooting.
    /// </summary>
    public bool SwitchingWeapon;

    /// <summary>
    /// Origin and direction of every raycast, and the camera whose field of view zooming changes.
    /// </summary>
    public Transform PlayerCamera;
    public Transform Character;
    /// <summary>
    /// Parent of the weapon slots: child index N is slot N. Its local pose is what zoom, recoil and
    /// jitter move.
    /// </summary>
    public Transform Weapons;
    public RawImage GUIPointer;
    public RawImage GUIWeaponIcon;
    /// <summary>
    /// Shows "current/stores", for example "29/2", after each shot, reload or pickup.
    /// </summary>
    public Text GUIBullets;

    /// <summary>
    /// Read but not assigned by this class. Every ammo count and type check goes through its
    /// WeaponDetails.
    /// </summary>
    public Transform CurrentWeapon;
    /// <summary>
    /// Slot numbers the player may select. Their order sets the on-screen next and previous
    /// sequence, and WeaponsAllowUserToUseInThisStage appends to it.
    /// </summary>
    public int[] WeaponAllowToUse;
    /// <summary>
    /// Indexed by weapon number in IncreaseBulletsCount when the pickup is not for the current
    /// slot.
    /// </summary>
    public Transform[] WeaponsCarried;
    public Texture2D[] SoilderLogo;

    /// <summary>
    /// Prefabs chosen by the hit collider's tag in CreateABulletEffect.
    /// </summary>
    public ImpactsEffectsTypes ImpactEffects;

    /// <summary>
    /// Normal mouse look sensitivity, restored by Sensitivety(false) when zoom ends.
    /// </summary>
    public float XSensetive;
    public float YSensetive;

    [HideInInspector]
    public Shooting_Options ShootingOptions;
    [HideInInspector]
    public Zooming_Options ZoomingOptions;
    [HideInInspector]
    public Weapon_Hide WeaponHide;
    [HideInInspector]
    public Weapon_Sounds WeaponSounds;

    [System.Serializable]
    public struct ImpactsEffectsTypes
    {
        public Transform Effect_Concrete;
        public Transform Effect_Dirt;
        public Transform Effect_Sand;
        public Transform Effect_Metal;
        public Transform Effect_Wood;
        public Transform Effect_SoftBody;
        public Transform Effect_Blood;
    }

    [System.Serializable]
    public struct Shooting_Options
    {
        public bool ShootOnMouseDown;
        public Transform ShootingPointer;
        public Texture2D PointerTexture;
        public GameObject Missle_HideWhenShoot;
        public float FireRate;
        public int ThrowingDistance;
        public int Damage;
        public int DamageRadius;
        public int MaxBullets;
        public int BulletsStores;
        public Transform MuzzleEffect;
        public Transform DamageEffect;
        public Vector3 Position;
        public Quaternion Rotation;
        public float PositionSpeed;
        public float RotaionSpeed;
    }

    [System.Serializable]
    public struct Zooming_Options
    {
        public GUITexture ScopeZoom;
        public float ZoomDistanceOrginal;
        public float ZoomDistance;
        public float XSensetive;
        public float YSensetive;
        public Renderer[] HideTheseObjects;
        public Vector3 Position;
        public Quaternion Rotation;
        public float PositionSpeed;
        public float RotaionSpeed;
    }

    [System.Serializable]
    public struct Weapon_Hide
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public float PositionSpeed;
        public float RotaionSpeed;
    }

    [System.Serializable]
    public struct Weapon_Sounds
    {
        public AudioClip Show;
        public AudioClip Shoot;
        public AudioClip Zoom;
        public AudioClip NoBullets;
        public AudioClip Reload_remove_store;
        public AudioClip Reload_put_store;
        public AudioClip Reload_pull_handle;
    }

    /// <summary>
    /// Time.time after which MachineGun and Guns may fire again. For example, a FireRate of 0.1
    /// fired at 5.0 allows the next shot only once Time.time exceeds 5.1.
    /// </summary>
    private float FireTimer;
    /// <summary>
    /// Starts at slot 0 in Start.
    /// </summary>
    private int weaponIndex;
    private bool ButtonShooting;
    private bool ButtonReloading;
    private bool ButtonZooming;
    /// <summary>
    /// Latch that makes a held fire input count as one press: single-shot types fire only on the
    /// frame it flips to true.
    /// </summary>
    private bool KeyDown;
    /// <summary>
    /// A hit on a collider with this tag does triple damage.
    /// </summary>
    private string HeadTag = "Head";
    /// <summary>
    /// Hits on this tag still get the damage message but spawn no impact effect.
    /// </summary>
    private string BulletTag_Pass = "InvisibleBlock";
    /// <summary>
    /// Last slot switched to. Starting at -1 lets the first switch to slot 0 pass
    /// SwitchToTheWeapon's "already selected" check.
    /// </summary>
    private int oldWeaponNumber = -1;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        weaponIndex = 0;
    }

    private void PCControllersButtons()
    {
        // Held buttons give continuous fire and zoom, while R is true for only one frame. This
        // runs only when joystick control is off, so otherwise the on-screen button handlers own
        // these flags.
        ButtonShooting = Input.GetMouseButton(0);
        ButtonReloading = Input.GetKeyDown(KeyCode.R);
        ButtonZooming = Input.GetMouseButton(1);
    }

    /// <summary>
    /// Linear search that returns true if the slot appears anywhere in the list. With {0,2,4}, an
    /// index of 2 gives true and 3 gives false.
    /// </summary>
    bool CheckIfWeaponAllowedToUse(int index)
    {
        bool Allow = false;
        for(int W = 0; W < WeaponAllowToUse.Length; W++)
        {
            if(index == WeaponAllowToUse[W])
            {
                Allow = true;
                break;                
            }
        }
        return Allow;
    }

    /// <summary>
    /// weaponIndex is a slot number, the child index under Weapons. The on-screen buttons in
    /// OnButtonUp step through its position in WeaponAllowToUse and store the slot back.
    /// </summary>
    private void SwitchWeaponPCButtons()
    {
        // Scrolling up steps through slots 0 to 5 and wraps at 6, then skips forward past slots
        // that are not allowed. With allowed {0,3} and index 0, it tries 1 and 2, then switches to
        // 3.
        if (Input.GetAxis("Mouse ScrollWheel") > 0)
        {            
            weaponIndex++;
            if (weaponIndex >= 6)
            {
                weaponIndex = 0;
            }
            if (CheckIfWeaponAllowedToUse(weaponIndex))
            {
                SwitchToTheWeapon(weaponIndex);
            }
            else
            {
                while (!CheckIfWeaponAllowedToUse(weaponIndex))
                {
                    weaponIndex++;
                    if(weaponIndex >=6)
                    {
                        weaponIndex = 0;
                    }
                }
                SwitchToTheWeapon(weaponIndex);
            }
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0)
        {            
            // Scrolling down mirrors that with a wrap to 5. With allowed {0,3} and index 0, it
            // wraps to 5, tries 4, then switches to 3.
            weaponIndex--;
            if (weaponIndex < 0)
            {
                weaponIndex = 5;
            }
            if (CheckIfWeaponAllowedToUse(weaponIndex))
            {                
                SwitchToTheWeapon(weaponIndex);
            }
            else
            {
                while (!CheckIfWeaponAllowedToUse(weaponIndex))
                {
                    weaponIndex--;
                    if (weaponIndex < 0)
                    {
                        weaponIndex = 5;
                    }
                }
                SwitchToTheWeapon(weaponIndex);
            }
        }
        // Only the first matching key in this chain acts in a frame. Key 7 maps to slot 6, which
        // the scroll wheel's 0 to 5 wrap never reaches.
        if (Input.GetKeyDown(KeyCode.Alpha1) && CheckIfWeaponAllowedToUse(0))
        {
            SwitchToTheWeapon(0);
            weaponIndex = 0;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2) && CheckIfWeaponAllowedToUse(1))
        {
            SwitchToTheWeapon(1);
            weaponIndex = 1;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3) && CheckIfWeaponAllowedToUse(2))
        {
            SwitchToTheWeapon(2);
            weaponIndex = 2;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4) && CheckIfWeaponAllowedToUse(3))
        {
            SwitchToTheWeapon(3);
            weaponIndex = 3;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5) && CheckIfWeaponAllowedToUse(4))
        {
            SwitchToTheWeapon(4);
            weaponIndex = 4;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha6) && CheckIfWeaponAllowedToUse(5))
        {
            SwitchToTheWeapon(5);
            weaponIndex = 5;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha7) && CheckIfWeaponAllowedToUse(6))
        {
            SwitchToTheWeapon(6);
            weaponIndex = 6;
        }
    }

    /// <summary>
    /// Zoom toggles on each press, unlike the held mouse button. Shoot and reload stay true until
    /// the matching OnButtonUp.
    /// </summary>
    void OnButtonDown(string ButtonName)
    {
        if (ButtonName == "SButton_Shoot")
        {
            ButtonShooting = true;
        }
        else if (ButtonName == "SButton_Zoom")
        {
            ButtonZooming = !ButtonZooming;
        }
        else if (ButtonName == "SButton_Reload")
        {
            ButtonReloading = true;
        }
    }

    void OnButtonUp(string ButtonName)
    {
        // Releases are ignored while the player is dead, so the flags keep their last values.
        if (PlayerHealth.instance.PlayerAlive == true)
        {
            if (ButtonName == "SButton_Shoot")
            {
                ButtonShooting = false;
            }
            else if (ButtonName == "SButton_Reload")
            {
                ButtonReloading = false;
            }
            else if (ButtonName == "SButton_PreviousWeapon" && Reloading == false)
            {
                // The slot's position in WeaponAllowToUse is stepped back. For example, with
                // allowed {0,2,4} and slot 0, "previous" wraps to position 2 and switches to slot 4.
                weaponIndex = System.Array.IndexOf(WeaponAllowToUse, weaponIndex);
                weaponIndex--;
                if (weaponIndex < 0)
                {
                    weaponIndex = (WeaponAllowToUse.Length - 1);
                }
                SwitchToTheWeapon(WeaponAllowToUse[weaponIndex]);
                weaponIndex = WeaponAllowToUse[weaponIndex];
            }
            else if (ButtonName == "SButton_NextWeapon" && Reloading == false)
            {
                // Example: allowed {0,2,4} at slot 4 gives position 2, then 3, which wraps to
                // position 0 and slot 0. If the current slot is not in the list, IndexOf gives -1,
                // so "next" lands on position 0.
                weaponIndex = System.Array.IndexOf(WeaponAllowToUse, weaponIndex);
                weaponIndex++;
                if (weaponIndex > (WeaponAllowToUse.Length - 1))
                {
                    weaponIndex = 0;
                }
                SwitchToTheWeapon(WeaponAllowToUse[weaponIndex]);
                weaponIndex = WeaponAllowToUse[weaponIndex];
            }
        }
    }

    private void Update()
    {
        // Reload is checked before zoom so that Reload's ZoomOff(true) happens first, and the zoom
        // branch is then refused because Reloading is already true.
        if (Stop == false && PlayerHealth.instance.PlayerAlive == true)
        {
            if (!PlayerMovemenet.instance.ActiveJoystickControl) PCControllersButtons();
            // Switching is refused while reloading, so the keys and scroll leave weaponIndex alone.
            if (Reloading == false) SwitchWeaponPCButtons();
            // Reload button
            if (ButtonReloading == true && Reloading == false && SwitchingWeapon == false)
            {
                Reload();
            }
            // Zooming
            if (ButtonZooming == true && Reloading == false && SwitchingWeapon == false)
            {
                // Runs every frame the zoom input is held. ZoomOn does its one-time setup only
                // when Zooming is still false.
                ZoomOn();
            }
            else if(Zooming == true && Reloading == false)
            {
                // Repeats each frame after zoom is released until ZoomOff clears Zooming. In
                // non-scope mode that happens once the FOV is back.
                ZoomOff(false);
            }
            // Shooting
            if (StopShooting == false && SwitchingWeapon == false)
            {
                // Still runs during a reload; Shooting and ShootingMode refuse to fire while
                // Reloading is set.
                Shooting();
            }
        }
    }

    void Reload()
    {
        // A reload needs at least one spare magazine and a magazine below MaxBullets. The
        // animation only starts it: the ammo change happens at its "putin" event.
        if (SwitchingWeapon == false && CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.BulletsStores > 0 && CurrentWeapon.GetComponent<WeaponDetails>().currentBullets < CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.MaxBullets)
        {
            Reloading = true;
            Attacking = false;
            CurrentWeapon.GetComponent<Animation>().Play();
            ZoomOff(true);            
        }
    }

    /// <summary>
    /// Knife damage and grenade spawning happen at the animation frame that sends the event, not on
    /// the click itself.
    /// </summary>
    public void Animation_Event(string status)
    {
        if (status == "knife_kill")
        {
            StartShooting();
        }
        else if(status == "knife_done")
        {            

        }
        else if (status == "grenade_throwing")
        {
            StartShooting();
        }
        else if (status == "grenade_throwing_done")
        {
            // After a throw the player is moved to slot 0, unless slot 0 is already the last slot
            // switched to.
            weaponIndex = 0;
            SwitchToTheWeapon(0);
        }
    }

    /// <summary>
    /// Events arrive in the order "pullout", "putin", "handle", "done", and Reloading stays true
    /// until "done".
    /// </summary>
    public void Reload_animation_Event(string status)
    {
        if (status == "pullout")
        {
            SoundManager.instance.CreateNewSound(transform.position, WeaponSounds.Reload_remove_store,1.0f,false,true,0.0f);
        }
        else if (status == "putin")
        {
            SoundManager.instance.CreateNewSound(transform.position, WeaponSounds.Reload_put_store,1.0f, false, true, 0.0f);
            // A magazine is consumed and the clip refilled to MaxBullets, discarding leftover
            // rounds: 7/3 with a MaxBullets of 30 becomes 30/2.
            CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.BulletsStores--;
            CurrentWeapon.GetComponent<WeaponDetails>().currentBullets = CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.MaxBullets;
            GUIBullets.text = CurrentWeapon.GetComponent<WeaponDetails>().currentBullets + "/" + CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.BulletsStores;
        }
        else if (status == "handle")
        {
            SoundManager.instance.CreateNewSound(transform.position, WeaponSounds.Reload_pull_handle, 1.0f, false, true, 0.0f);            
        }
        else if (status == "done")
        {
            Reloading = false;
        }
    }

    public void WeaponsAllowUserToUseInThisStage(int weaponNumber, bool SwitchToWeapon)
    {
        // Grows the array by one, keeping existing entries and appending the new slot: {0,1} plus
        // 3 gives {0,1,3}. Duplicates are not checked, so a number can appear twice.
        int[] newA = WeaponAllowToUse;
        WeaponAllowToUse = new int[WeaponAllowToUse.Length+1];
        for(int w=0;w<newA.Length;w++)
        {
            WeaponAllowToUse[w] = newA[w];
        }
        WeaponAllowToUse[WeaponAllowToUse.Length - 1] = weaponNumber;
        if (SwitchToWeapon)
        {
            // Fills the new weapon's magazine before it is shown.
            Weapons.GetChild(weaponNumber).GetComponent<WeaponDetails>().CurrentBulletToMaxCount();
            SwitchToTheWeapon(weaponNumber);
            // weaponIndex follows the slot now held: the new one, unless a reload refused the
            // switch.
            weaponIndex = oldWeaponNumber;
        }
    }

    /// <summary>
    /// Refused while reloading or when the slot is already the last one switched to. Otherwise it
    /// enables the chosen child, hides all others and applies grenade and knife setup. Those type
    /// and ammo tests read CurrentWeapon rather than the child just enabled.
    /// </summary>
    public void SwitchToTheWeapon(int weaponNumber)
    {
        if (Reloading == false && oldWeaponNumber != weaponNumber)
        {
            ZoomOff(true);
            SwitchingWeapon = true;
            oldWeaponNumber = weaponNumber;
            for (int W=0;W<Weapons.childCount;W++)
            {
                if (weaponNumber == W)
                {
                    Weapons.GetChild(W).gameObject.SetActive(true);
                    Weapons.GetChild(W).GetComponent<WeaponDetails>().ShowThisWeapon();
                    if (WeaponSounds.Show != null)
                    {
                        SoundManager.instance.CreateNewSound(transform.position, WeaponSounds.Show, 1.0f, false, true, 0.0f);
                    }
                    if (CurrentWeapon.GetComponent<WeaponDetails>().WeaponType == WeaponDetails.TypeOfWeapon.Grenade)
                    {
                        // A grenade slot with nothing left at all is switched off at once.
                        // Example: stores 2 and current 0 become stores 1 and current 1, shown as
                        // "1/1", before "ready" plays.
                        if (CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.BulletsStores > 0 || CurrentWeapon.GetComponent<WeaponDetails>().currentBullets > 0)
                        {
                            if (CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.BulletsStores > 0 && CurrentWeapon.GetComponent<WeaponDetails>().currentBullets == 0)
                            {
                                CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.BulletsStores--;
                                CurrentWeapon.GetComponent<WeaponDetails>().currentBullets = 1;
                                GUIBullets.text = CurrentWeapon.GetComponent<WeaponDetails>().currentBullets + "/" + CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.BulletsStores;
                            }
                            CurrentWeapon.GetComponent<Animation>().Play("ready");
                        }
                        else
                        {
                            Weapons.GetChild(W).gameObject.SetActive(false);
                        }
                    }
                    if(CurrentWeapon.GetComponent<WeaponDetails>().WeaponType == WeaponDetails.TypeOfWeapon.knife)
                    {
                        // A knife keeps one notional bullet so ShootingMode's "current > 0" test
                        // lets it attack.
                        GUIBullets.text = string.Empty;
                        CurrentWeapon.GetComponent<WeaponDetails>().currentBullets = 1;
                    }
                }
                else
                {
                    Weapons.GetChild(W).gameObject.SetActive(false);
                    Weapons.GetChild(W).GetComponent<WeaponDetails>().HideThisWeapon();
                }
            }
        }
        // Scheduled even when the switch was refused, so SwitchingWeapon clears 0.5 seconds after
        // any call.
        Invoke("SwitchingDone", 0.5f);
    }

    void SwitchingDone()
    {
        SwitchingWeapon = false;
    }

    /// <summary>
    /// Scope mode sets the FOV, overlay and hidden renderers once. Without a scope, the FOV drops
    /// 1.5 each frame while above ZoomDistance: from 60 toward 40 it takes 14 frames and stops at
    /// 39.
    /// </summary>
    void ZoomOn()
    {
        if (Zooming == false)
        {
            Sensitivety(true);
            GetComponent<AudioSource>().Stop();
            PlayerMovemenet.instance.currentAnimation = "zoom"; // Stop any animation to make the look more real.
            if (WeaponSounds.Zoom != null)
            {
                SoundManager.instance.CreateNewSound(transform.position, WeaponSounds.Zoom,1.0f, false, true, 0.0f);
            }
            // Check if the player have scope or not.
            if (ZoomingOptions.ScopeZoom != null)
            {
                ZoomingOptions.ScopeZoom.pixelInset = new Rect(0, 0, Screen.width, Screen.height);                
                PlayerCamera.GetComponent<Camera>().fieldOfView = ZoomingOptions.ZoomDistance;
                ZoomingOptions.ScopeZoom.gameObject.SetActive(true);
                GUIPointer.gameObject.SetActive(false);                               
                for(int H=0;H< ZoomingOptions.HideTheseObjects.Length;H++)
                {
                    ZoomingOptions.HideTheseObjects[H].GetComponent<Renderer>().enabled = false;
                }
            }                        
        }
        // Runs every frame while zoom is held, keeping the character's animation stopped.
        if (Character.GetComponent<Animation>().isPlaying)
        {
            Character.GetComponent<Animation>().Stop();
        }

        Zooming = true;
        if (ZoomingOptions.ScopeZoom == null)
        {
            if (PlayerCamera.GetComponent<Camera>().fieldOfView > ZoomingOptions.ZoomDistance)
            {
                PlayerCamera.GetComponent<Camera>().fieldOfView -= 1.5f;
            }
            // Set weapon position & rotaion to zoom position.
            Weapons.localRotation = Quaternion.Lerp(Weapons.localRotation, ZoomingOptions.Rotation, ZoomingOptions.RotaionSpeed);
            Weapons.localPosition = Vector3.Lerp(Weapons.localPosition, ZoomingOptions.Position, ZoomingOptions.PositionSpeed);            
        }
    }

    /// <summary>
    /// Restarts a stand, walk or run animation if the character is idle. A scope restores
    /// everything at once. A non-immediate call steps the FOV back 1.5 per frame, clearing Zooming
    /// only on the frame after it reaches the original. An immediate call snaps the FOV and weapon
    /// pose.
    /// </summary>
    void ZoomOff(bool immediately)
    {
        if (Character.GetComponent<Animation>().isPlaying == false)
        {
            if (PlayerMovemenet.instance.currentAnimation == "stand" || PlayerMovemenet.instance.currentAnimation == "walk" || PlayerMovemenet.instance.currentAnimation == "run")
            {
                Character.GetComponent<Animation>().Play(PlayerMovemenet.instance.currentAnimation);
            }
        }
        if (ZoomingOptions.ScopeZoom != null)
        {
            PlayerCamera.GetComponent<Camera>().fieldOfView = ZoomingOptions.ZoomDistanceOrginal;
            ZoomingOptions.ScopeZoom.gameObject.SetActive(false);
            GUIPointer.gameObject.SetActive(true);            
            Sensitivety(false);
            Zooming = false;
            for(int H=0;H< ZoomingOptions.HideTheseObjects.Length;H++)
            {
                ZoomingOptions.HideTheseObjects[H].GetComponent<Renderer>().enabled = true;
            }
        }
        else if (immediately == false)
        {
            if (PlayerCamera.GetComponent<Camera>().fieldOfView < ZoomingOptions.ZoomDistanceOrginal)
            {
                // Example: from 39 back to 60 takes 14 steps to land on 60, and the next frame
                // takes the else branch.
                PlayerCamera.GetComponent<Camera>().fieldOfView += 1.5f;
            }
            else
            {
                Zooming = false;
                Sensitivety(false);
            }
            // Back the weapon position & rotaion To Original Position.
            Weapons.localRotation = Quaternion.Lerp(Weapons.localRotation, PlayerMovemenet.instance.StandAnimation.Rotation, ZoomingOptions.RotaionSpeed);
            Weapons.localPosition = Vector3.Lerp(Weapons.localPosition, PlayerMovemenet.instance.StandAnimation.Position, ZoomingOptions.PositionSpeed);       
        }
        else
        {
            Sensitivety(false);
            Zooming = false;
            PlayerCamera.GetComponent<Camera>().fieldOfView = ZoomingOptions.ZoomDistanceOrginal;
            Weapons.localRotation = PlayerMovemenet.instance.StandAnimation.Rotation;
            Weapons.localPosition = PlayerMovemenet.instance.StandAnimation.Position;
        }
    }

    /// <summary>
    /// Swaps MouseLook between the zoom sensitivities and the normal ones stored on this component.
    /// </summary>
    void Sensitivety(bool decrease)
    {
        if (decrease == true)
        {
            MouseLook.instance.sensitivityX = ZoomingOptions.XSensetive;
            MouseLook.instance.sensitivityY = ZoomingOptions.YSensetive;
        }
        else
        {
            MouseLook.instance.sensitivityX = XSensetive;
            MouseLook.instance.sensitivityY = YSensetive;
        }
    }

    void Shooting()
    {
        // "stay" is sent every frame the fire input is held, and "up" once after release because
        // the KeyDown latch is reset there.
        if (ButtonShooting == true && Reloading == false)
        {
            ShootingMode("stay");
        }
        else if (Reloading == false && KeyDown == true)
        {            
            ShootingMode("up");
        }
        // Extra reload path while the reload input is down and the magazine is empty; Reload still
        // requires a spare magazine.
        if (ButtonReloading == true && CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.MaxBullets > 0 && Reloading == false && CurrentWeapon.GetComponent<WeaponDetails>().currentBullets <= 0)
        {            
            Reload();
        }
    }

    void ShootingMode(string status)
    {
        // Runs once per press: single-shot types fire here. With an empty magazine, only the
        // NoBullets sound plays.
        if (status == "stay" && KeyDown == false)
        {
            Attacking = true;
            KeyDown = true;
            if (CurrentWeapon.GetComponent<WeaponDetails>().currentBullets > 0)
            {
                // RPG is shooting faster than this so i made shooting mode in its own func.
                if (CurrentWeapon.GetComponent<WeaponDetails>().WeaponType == WeaponDetails.TypeOfWeapon.RPG)
                {
                    RPG();
                }
                if (CurrentWeapon.GetComponent<WeaponDetails>().WeaponType == WeaponDetails.TypeOfWeapon.Sniper)
                {
                    Sniper();
                }
                if (CurrentWeapon.GetComponent<WeaponDetails>().WeaponType == WeaponDetails.TypeOfWeapon.knife)
                {
                    KnifeAttack();
                }
                if (CurrentWeapon.GetComponent<WeaponDetails>().WeaponType == WeaponDetails.TypeOfWeapon.Grenade)
                {
                    GrenadeThrowing(CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.ThrowingDistance);
                }
                if (CurrentWeapon.GetComponent<WeaponDetails>().WeaponType == WeaponDetails.TypeOfWeapon.Detonator)
                {
                    Detonator();
                }
            }
            else if (WeaponSounds.NoBullets != null)
            {
                SoundManager.instance.CreateNewSound(transform.position, WeaponSounds.NoBullets,1.0f, false, true, 0.0f);
            }
        }
        else if (status == "up" && KeyDown == true)
        {
            KeyDown = false;
            Attacking = false;
            if (CurrentWeapon.GetComponent<WeaponDetails>().currentBullets > 0 && CurrentWeapon.GetComponent<WeaponDetails>().WeaponType == WeaponDetails.TypeOfWeapon.Grenade)
            {
                                
            }
        }
        // Shooting while keeping MouseDown!
        if (CurrentWeapon.GetComponent<WeaponDetails>().currentBullets > 0)
        {
            if (status == "stay")
            {
                if (CurrentWeapon.GetComponent<WeaponDetails>().WeaponType == WeaponDetails.TypeOfWeapon.MachineGun)
                {
                    MachineGun();
                }
                if (CurrentWeapon.GetComponent<WeaponDetails>().WeaponType == WeaponDetails.TypeOfWeapon.Gun)
                {
                    Guns();
                }
            }
        }
        else
        {
            Reload();
        }        
    }

    /// <summary>
    /// Matches by comparing weaponIndex with the pickup's number. Any other number is used directly
    /// as an index into WeaponsCarried. The text always shows the current weapon afterwards.
    /// </summary>
    public void IncreaseBulletsCount(int weaponnumber, int StoreCount, int BulletsCount)
    {
        if (weaponIndex == weaponnumber)
        {
            CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.BulletsStores += StoreCount;
            CurrentWeapon.GetComponent<WeaponDetails>().currentBullets += BulletsCount;
        }
        else
        {
            WeaponsCarried[weaponnumber].GetComponent<WeaponDetails>().ShootingOptions.BulletsStores += StoreCount;
            WeaponsCarried[weaponnumber].GetComponent<WeaponDetails>().currentBullets += BulletsCount;
        }
        GUIBullets.text = CurrentWeapon.GetComponent<WeaponDetails>().currentBullets + "/" + CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.BulletsStores;
    }

    /// <summary>
    /// Each held frame jitters the weapon randomly within ±0.2 in x and y around the shooting pose,
    /// or ±0.1 when zoomed, then fires once FireTimer has passed.
    /// </summary>
    void MachineGun()
    {        
        // localPosition.
        Vector3 localPos = ShootingOptions.Position; ;
        Quaternion localRot = ShootingOptions.Rotation;
        float Range = 0.2f;
        // Zooming.
        if (Zooming == true)
        {
            localPos = ZoomingOptions.Position;
            localRot = ZoomingOptions.Rotation;
            Range = 0.1f;
        }
        Vector3 shakePosition = new Vector3(UnityEngine.Random.Range((localPos.x - Range), (localPos.x + Range)), UnityEngine.Random.Range((localPos.y - Range), (localPos.y + Range)), localPos.z);
        Weapons.localPosition = Vector3.Lerp(Weapons.localPosition, shakePosition, ShootingOptions.PositionSpeed);
        // Normal.
        Weapons.localRotation = Quaternion.Lerp(Weapons.localRotation, localRot, ShootingOptions.RotaionSpeed);
        // Shooting Func.
        if (Time.time > FireTimer)
        {
            FireTimer = Time.time + ShootingOptions.FireRate;
            StartShooting();
        }
    }

    /// <summary>
    /// Eases the weapon back toward rest each frame, and on each shot snaps it (t = 1) to the kick
    /// pose. The rotation fraction is scaled by deltaTime, the position fraction is not.
    /// </summary>
    void Guns()
    {
        // Back the weapon position & rotaion To Original Position.
        if (Zooming == true)
        {
            Weapons.localRotation = Quaternion.Lerp(Weapons.localRotation, ZoomingOptions.Rotation, 0.1f * Time.deltaTime);
            Weapons.localPosition = Vector3.Lerp(Weapons.localPosition, ZoomingOptions.Position, 0.1f);            
        }
        else
        {
            Weapons.localRotation = Quaternion.Lerp(Weapons.localRotation, PlayerMovemenet.instance.StandAnimation.Rotation, 0.1f * Time.deltaTime);
            Weapons.localPosition = Vector3.Lerp(Weapons.localPosition, PlayerMovemenet.instance.StandAnimation.Position, 0.1f);            
        }
        if (Time.time > FireTimer)
        {
            if (Zooming == true)
            {                
                Vector3 ZoomPos = ZoomingOptions.Position;
                // The zoomed kick pose is 0.03 up and 0.1 back from the zoom position.
                Vector3 newZPos = new Vector3(ZoomPos.x, ZoomPos.y + 0.03f, ZoomPos.z - 0.1F);
                Weapons.localPosition = Vector3.Lerp(Weapons.localPosition, newZPos, 1.0f);
            }
            else
            {                
                Weapons.localPosition = Vector3.Lerp(Weapons.localPosition, ShootingOptions.Position, 1.0f);
                Weapons.localRotation = Quaternion.Lerp(Weapons.localRotation, ShootingOptions.Rotation, 1.0f);
            }
            FireTimer = Time.time + ShootingOptions.FireRate;
            StartShooting();
        }
    }

    /// <summary>
    /// Fires once per press through ShootingMode's first block, with no fire-rate timer.
    /// </summary>
    void Sniper()
    {
        StartShooting();
    }

    /// <summary>
    /// Same rest-then-kick pose as Guns, but fires once per press without FireTimer.
    /// </summary>
    void RPG()
    {
        // Back the weapon position & rotaion To Original Position.
        if (Zooming == true)
        {
            Weapons.localRotation = Quaternion.Lerp(Weapons.localRotation, ZoomingOptions.Rotation, 0.1f * Time.deltaTime);
            Weapons.localPosition = Vector3.Lerp(Weapons.localPosition, ZoomingOptions.Position, 0.1f);  
        }
        else
        {
            Weapons.localRotation = Quaternion.Lerp(Weapons.localRotation, PlayerMovemenet.instance.StandAnimation.Rotation, 0.1f * Time.deltaTime);
            Weapons.localPosition = Vector3.Lerp(Weapons.localPosition, PlayerMovemenet.instance.StandAnimation.Position, 0.1f);            
        }
        if (Zooming == true)
        {
            Vector3 ZoomPos = ZoomingOptions.Position;
            Vector3 newZPos = new Vector3(ZoomPos.x, ZoomPos.y + 0.03f, ZoomPos.z - 0.1F);
            Weapons.localPosition = Vector3.Lerp(Weapons.localPosition, newZPos, 1.0f);
        }
        else
        {            
            Weapons.localPosition = Vector3.Lerp(Weapons.localPosition, ShootingOptions.Position, 1.0f);
            Weapons.localRotation = Quaternion.Lerp(Weapons.localRotation, ShootingOptions.Rotation, 1.0f);
        }
        StartShooting();
    }

    void KnifeAttack()
    {
        // Only plays the animation; damage comes when its "knife_kill" event calls StartShooting.
        CurrentWeapon.GetComponent<Animation>().Play("shoot");        
    }

    void GrenadeThrowing(float power)
    {
        // A ThrowingDistance of zero or less plays nothing, so no throw event follows.
        if (power > 0)
        {
            CurrentWeapon.GetComponent<Animation>().Play("shoot");
        }
    }

    void Detonator()
    {        
    }

    /// <summary>
    /// Stops the character's non-stand animation, then resolves the hit by weapon type: a 2.5-unit
    /// ray for the knife, a projectile for grenade and RPG, and an unlimited ray otherwise. It then
    /// spawns the muzzle effect, spends ammo, plays the sound and reports the count.
    /// </summary>
    void StartShooting()
    {
        // Stop Animation to show player shooting smothly.
        if (Character.GetComponent<Animation>().IsPlaying("stand") == false)
        {
            PlayerMovemenet.instance.currentAnimation = "stand";
            Character.GetComponent<Animation>().Stop();
        }        
        // if its missle, hide the missle so player can see the launchig rocket or missle
        if (CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.Missle_HideWhenShoot != null)
        {
            CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.Missle_HideWhenShoot.SetActive(false);
        }
        // Make a raycast start from Cmara to detect wall, monster, player, barrel, etc...
        Vector3 direction = PlayerCamera.TransformDirection(Vector3.forward);
        // knife antack (With Raycast Distance!).
        if (CurrentWeapon.GetComponent<WeaponDetails>().WeaponType == WeaponDetails.TypeOfWeapon.knife)
        {
            RaycastHit hit;
            if (Physics.Raycast(PlayerCamera.position, direction, out hit, 2.5f))
            {
                // A hit on a collider sharing this object's tag returns from the whole method, so
                // no effect, ammo use, sound or report happens.
                if (hit.collider.tag == transform.tag) // Dah ana
                {
                    return;
                }
                int bulletsdamage = ShootingOptions.Damage;
                // Head shot multiplies the damage by 3.
                if (hit.collider.tag == HeadTag)
                {
                    bulletsdamage = bulletsdamage * 3;
                }                
                if (hit.collider != null && hit.collider.tag != BulletTag_Pass)
                {
                    CreateABulletEffect(hit.collider.tag, hit.point, Quaternion.LookRotation(hit.normal, Vector2.up));
                }
                // With DontRequireReceiver, colliders without a GetDamage method are ignored.
                hit.collider.SendMessage("GetDamage", bulletsdamage, SendMessageOptions.DontRequireReceiver);
            }
        }
        // Grenade.
        else if (CurrentWeapon.GetComponent<WeaponDetails>().WeaponType == WeaponDetails.TypeOfWeapon.Grenade)
        {
            Transform Grenade = Instantiate(Resources.Load<Transform>("Weapons/Grenade"), CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.ShootingPointer.position, transform.rotation) as Transform;
            // A maxRadiansDelta of 20 exceeds a half turn, so the grenade is turned fully to the
            // camera direction with no change in length.
            Vector3 shotDir = Vector3.RotateTowards(Grenade.forward, direction, 20.0f, 0.0F);
            Grenade.rotation = Quaternion.LookRotation(shotDir);
            Grenade.GetComponent<GrenadeManager>().Damage = CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.Damage;
            Grenade.GetComponent<GrenadeManager>().DamageRange = CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.DamageRadius;
            Grenade.GetComponent<GrenadeManager>().shooterTag = transform.tag;
            // Forward force equals ThrowingDistance, plus a fixed upward force of 50.
            Grenade.GetComponent<Rigidbody>().AddForce(Grenade.forward * CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.ThrowingDistance);
            Grenade.GetComponent<Rigidbody>().AddForce(transform.up * 50);
            CurrentWeapon.GetComponent<WeaponDetails>().currentBullets--;
            // Loads the next grenade straight away: 1/3 becomes 0/3 after the throw, then 1/2.
            if (CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.BulletsStores > 0 && CurrentWeapon.GetComponent<WeaponDetails>().currentBullets < CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.MaxBullets)
            {
                CurrentWeapon.GetComponent<WeaponDetails>().currentBullets = 1;
                CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.BulletsStores--;
            }
            GUIBullets.text = CurrentWeapon.GetComponent<WeaponDetails>().currentBullets + "/" + CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.BulletsStores;
        }
        // RPG, Atomic.
        else if (CurrentWeapon.GetComponent<WeaponDetails>().WeaponType == WeaponDetails.TypeOfWeapon.RPG)
        {
            Transform Missle = Instantiate(Resources.Load<Transform>("Weapons/RPG_Missile"), CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.ShootingPointer.position, transform.rotation) as Transform;
            Vector3 shotDir = Vector3.RotateTowards(Missle.forward, direction, 20.0f, 0.0F);
            Missle.rotation = Quaternion.LookRotation(shotDir);
            Missle.GetComponent<Bullet>().damage = CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.Damage;
            Missle.GetComponent<Bullet>().damageRange = CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.DamageRadius;
            Missle.GetComponent<Bullet>().shootername = transform.tag;
            // power of Shooting :)
            Missle.GetComponent<Rigidbody>().AddForce(Missle.forward * CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.ThrowingDistance);
        }
        // Hit! Any other weapons with raycast (with infinetly distance).
        else
        {
            RaycastHit hit;
            // With no hit the method continues, and the check after this block sees a null
            // collider, so no impact effect is made.
            if (Physics.Raycast(PlayerCamera.position, direction, out hit, Mathf.Infinity))
            {
                if (hit.collider.tag == transform.tag) // Dah ana
                {
                    return;
                }
                int bulletsdamage = ShootingOptions.Damage;
                // Head shot multiplies the damage by 3.
                if (hit.collider.tag == HeadTag)
                {
                    bulletsdamage = bulletsdamage * 3;
                }
                hit.collider.SendMessage("GetDamage", bulletsdamage, SendMessageOptions.DontRequireReceiver);
            }
            if (hit.collider != null && hit.collider.tag != BulletTag_Pass)
            {
                CreateABulletEffect(hit.collider.tag, hit.point, Quaternion.LookRotation(hit.normal, Vector2.up));
            }
        }
        // Crate Effect Where the Player Shoot and Make a Sound effect. (Except Detonator)
        if (ShootingOptions.MuzzleEffect != null)
        {
            Transform Muzzle = Instantiate(ShootingOptions.MuzzleEffect, ShootingOptions.ShootingPointer.position, Quaternion.FromToRotation(-Vector3.forward, direction)) as Transform;
            // Parented to the pointer so the flash follows the weapon. The rotation turns -forward
            // onto the shot direction.
            Muzzle.parent = ShootingOptions.ShootingPointer.transform;
        }
        // Grenades count ammo above and knives never spend it; other types lose one round here,
        // for example 30/2 to 29/2. This only happens when GUIBullets is set.
        if (GUIBullets != null && CurrentWeapon.GetComponent<WeaponDetails>().WeaponType != WeaponDetails.TypeOfWeapon.Grenade && CurrentWeapon.GetComponent<WeaponDetails>().WeaponType != WeaponDetails.TypeOfWeapon.knife)
        {
            CurrentWeapon.GetComponent<WeaponDetails>().currentBullets--;
            GUIBullets.text = CurrentWeapon.GetComponent<WeaponDetails>().currentBullets + "/" + CurrentWeapon.GetComponent<WeaponDetails>().ShootingOptions.BulletsStores;
        }
        // Make Sound.
        if (WeaponSounds.Shoot != null)
        {
            SoundManager.instance.CreateNewSound(transform.position, WeaponSounds.Shoot,1.0f, false, true, 0.0f);
        }
        // Show Current stage/total Number for wepon.
        StagesManager.instance.CurrentBulletsLeft(CurrentWeapon.GetComponent<WeaponDetails>().currentBullets);        
    }

    /// <summary>
    /// Picks an impact prefab by tag. Unmatched tags spawn nothing, and spawned effects are not
    /// destroyed here.
    /// </summary>
    public void CreateABulletEffect(string tag, Vector3 pos, Quaternion rot)
    {
        Transform HitParticle;
        if (tag == "Concret" || tag == "Untagged")
        {
            HitParticle = Instantiate(ImpactEffects.Effect_Concrete, pos, rot) as Transform;
        }
        if (tag == "Generic")
        {
            HitParticle = Instantiate(ImpactEffects.Effect_SoftBody, pos, rot) as Transform;
        }
        if (tag == "Glass")
        {
            HitParticle = Instantiate(ImpactEffects.Effect_SoftBody, pos, rot) as Transform;
        }
        if (tag == "Dirt")
        {
            HitParticle = Instantiate(ImpactEffects.Effect_Dirt, pos, rot) as Transform;
        }
        if (tag == "Metal")
        {
            HitParticle = Instantiate(ImpactEffects.Effect_Metal, pos, rot) as Transform;
        }
        if (tag == "Wood")
        {
            HitParticle = Instantiate(ImpactEffects.Effect_Wood, pos, rot) as Transform;
        }
        if (tag == "Sand")
        {
            HitParticle = Instantiate(ImpactEffects.Effect_Sand, pos, rot) as Transform;
        }
        if (tag == "Character" || tag == "Enemy" || tag == "Head")
        {
            HitParticle = Instantiate(ImpactEffects.Effect_Blood, pos, rot) as Transform;
        }
    }
}
