using UnityEngine;

/// <summary>
/// Plays ambient clips looped, once, on a fixed interval or at random intervals.
/// </summary>
public class BackgroundSoundManager : MonoBehaviour 
{
	/// <summary>
	/// Loop takes priority over RandomTime, which takes priority over OnceTime; with none of them
	/// set the clip repeats every EveryTime seconds.
	/// </summary>
	[System.Serializable]
	public struct BackgoroundSounds
	{
		//Loop on it
		public bool Loop;

		//Play it once
		public bool OnceTime;

		//Play it random time
		public bool RandomTime;

		//Random time from
		public float FromTime;

		//Random time to
		public float EveryTime;

		//Play the sounds after this time
		public float PlayAtTime;

		//Play the sounds in rancom valume
		public bool RandomValume;

		//max valume for this sound
		public float MaxValume;

		//the sounds
		public AudioClip Sound;


	}

	/// <summary>
	/// Start writes PlayAtTime and MaxValume back into these entries, so their inspector values are
	/// overwritten.
	/// </summary>
	public BackgoroundSounds[] Sounds;

	void Start()
	{
		// An empty array does nothing.
		for(int i = 0; i < Sounds.Length; i++)
		{
			//play this sound using loop manager
			if(Sounds[i].Loop)
			{
				//calculate random value
				if(Sounds[i].RandomValume)
					Sounds[i].MaxValume = Random.Range(0.1f, Sounds[i].MaxValume);

				//send this sound to sound manager
				SoundManager.instance.CreateNewSound(transform.position, Sounds[i].Sound, Sounds[i].MaxValume, true, false, 0);

			//play it here by random time
			}else if (Sounds[i].RandomTime)
			{
				//calculate random times
				float timetoplay = Random.Range(Sounds[i].FromTime, Sounds[i].EveryTime);

				//set time to play the sound
				Sounds[i].PlayAtTime = Time.time + timetoplay;
			//play once
			}else if(Sounds[i].OnceTime)
			{
				//calculate random value
				if(Sounds[i].RandomValume)
					Sounds[i].MaxValume = Random.Range(0.1f, Sounds[i].MaxValume);

				//send this sound to sound manager
				SoundManager.instance.CreateNewSound(transform.position, Sounds[i].Sound, Sounds[i].MaxValume, false, true, Sounds[i].EveryTime);

			}else
			{
				//set time to play the sound every X time.
				Sounds[i].PlayAtTime = Time.time + Sounds[i].EveryTime;
			}
		}
	}

	/// <summary>
	/// Loop and OnceTime entries are played only in Start; here just the timed ones fire.
	/// </summary>
	void Update()
	{
		// Random volume rolls anew within 0.1–MaxValume for each play; MaxValume itself is kept.
		for(int i = 0; i < Sounds.Length; i++)
		{

			//play it here if the time comes
			if(!Sounds[i].Loop && !Sounds[i].OnceTime)
			if(Time.time >= Sounds[i].PlayAtTime)
			{
				//calculate random value
				float valume = Sounds[i].MaxValume;
				if(Sounds[i].RandomValume)
					valume = Random.Range(0.1f, Sounds[i].MaxValume);

				//send this sound to sound manager
				SoundManager.instance.CreateNewSound(transform.position, Sounds[i].Sound, valume, false, true, 0);

				//calculate random times
				if(Sounds[i].RandomTime)
				{
					// The interval is picked from FromTime to EveryTime; if FromTime is greater,
					// Random.Range still returns a value between the two.
					float timetoplay = Random.Range(Sounds[i].FromTime, Sounds[i].EveryTime);

					//set time to play the sound
					Sounds[i].PlayAtTime = Time.time + timetoplay;
				//play thing every fixed time
				}else
				{
					//set time to play the sound every X time.
					Sounds[i].PlayAtTime = Time.time + Sounds[i].EveryTime;
				}
			}
		}
	}

	
}
