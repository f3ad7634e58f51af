/*
 * Sets up the race scene at startup: RaceSceneInit.Start plays optional music, loads the track and
 * the player's vehicle, then adds lighting, camera follow and sound sources. For a named race it
 * reads an INI race file to spawn AI cars with paths and speeds, fills RaceManager's static state
 * and only then adds the RaceManager component; with no race name the player is immobilized and
 * RaceManager is added directly. The AudioListener stays muted during all of this. The file also
 * holds a component that spins its object about the vertical axis and a static texture cache keyed
 * by name.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using System.IO;

public class RaceSceneInit : MonoBehaviour {

	public Transform skidPrefab;
	
	public GameObject multiPlayerObject;
	
	/// <summary>
	/// Gives every wheel of the controller the scene's skid trail prefab, for the player and for
	/// each AI car alike.
	/// </summary>
	private void SetupWheels(ref CarController cc) {
		foreach (Wheel W in cc.wheels) {
			W.skidTrailPrefab = skidPrefab;
		}
	}

    //fills a array of ints with all zeroes
	public static void FillAray(ref int[] atf) {
		for (int i = 0; i < atf.Length; i++) {
			atf[i] = 0;
		}	
	}

    //Initializes a directional light with some things
	private void InitializeLight() {
		GameObject lightSource = new GameObject("Directional Light", new System.Type[]{typeof(Light)});
		Light l = lightSource.GetComponent<Light>();
		l.type = LightType.Directional;
		l.shadows = LightShadows.Soft;
		l.shadowStrength = 0.65f;
		l.shadowBias = 0.1f;
		l.intensity = 0.9f;
		// Euler angles come from the current track and time of day, so lighting direction changes
		// with both.
		lightSource.transform.rotation = Quaternion.Euler(Globals.GetTrackLight(Globals.track, Globals.tod));
	}

    /// <summary>
    /// Takes the fourth comma-separated field of every line as a float, e.g. "1,2,3,12.5" gives
    /// 12.5; Convert.ToSingle parses with the current culture, and a line with fewer than four
    /// fields throws.
    /// </summary>
    private float[] speedsFromFile(string fn) {
        var theSpeeds = new List<float>();
        foreach(string theLine in File.ReadAllLines(fn)) {
            theSpeeds.Add(Convert.ToSingle(theLine.Split(',')[3]));
        }
        return theSpeeds.ToArray();
    }

	void Start() {
		Camera theMainCamera = Camera.main;
		
		// Music plays only if the track's .ogg exists and music is on; it loops and is parented to
		// the camera so it stays with the listener.
		if ((File.Exists(Globals.dataPath + "/music/" + Globals.track + ".ogg") && (MicroCarMenu.musicOn))) {
			AudioClip theMusic = Globals.LoadAudioFile(Globals.dataPath + "/music/" + Globals.track + ".ogg", true);
			GameObject musicSource = new GameObject("Music");
			musicSource.transform.parent = theMainCamera.gameObject.transform;
			musicSource.AddComponent<AudioSource>();
			musicSource.GetComponent<AudioSource>().volume = 1f;
			musicSource.GetComponent<AudioSource>().loop = true;
			musicSource.GetComponent<AudioSource>().clip = theMusic;
			musicSource.GetComponent<AudioSource>().Play();
		}
		
		//Mute AudioListener until everything else has loaded
		Camera.main.GetComponent<AudioListener>().enabled = false;
		
		Globals.LoadTrack(Globals.track);
		
		if (Globals.MULTIPLAYER) {
			
		} else {
			
			Debug.Log("Loading " + Globals.vehicle);				
			GameObject player = Globals.LoadVehicle(Globals.vehicle, false);
			
			Vector3[] starts = Globals.GetTrackStartPositions(Globals.track);
			float[] startRotations = Globals.GetTrackStartRotations(Globals.track);
			
			// The player always takes start slot 0 and its rotation; AI cars choose their slots
			// from the race file.
			player.transform.position = starts[0];
			player.transform.rotation = Quaternion.Euler(0, startRotations[0], 0);
				
			InitializeLight();
			
			theMainCamera.gameObject.AddComponent<camPos>();
			theMainCamera.gameObject.GetComponent<camPos>().follow = player.transform;
			
			player.AddComponent<CarManager>();
			
			// The first source is shared by cash and health sounds and the second carries
			// collisions, so a collision doesn't cut off a pickup sound.
			GameObject soundSource = new GameObject("Manager Sound Source", new System.Type[]{typeof(AudioSource)});
			soundSource.GetComponent<AudioSource>().maxDistance = 50f;
			soundSource.GetComponent<AudioSource>().minDistance = 50f;
			soundSource.transform.parent = Camera.main.transform;
			
			GameObject soundSource2 = new GameObject("Manager Sound Source 2", new System.Type[]{typeof(AudioSource)});
			soundSource2.GetComponent<AudioSource>().maxDistance = 50f;
			soundSource2.GetComponent<AudioSource>().minDistance = 50f;
			soundSource2.transform.parent = Camera.main.transform;
			
			
			player.GetComponent<CarManager>().collisionSource = soundSource2.GetComponent<AudioSource>();
			player.GetComponent<CarManager>().cashSource = soundSource.GetComponent<AudioSource>();
			player.GetComponent<CarManager>().healthSource = soundSource.GetComponent<AudioSource>();
			
			// FrontLeft is wheel 0's WheelCollider, so wheel order in the vehicle matters.
			player.GetComponent<CarManager>().FrontLeft = player.GetComponent<CarController>().wheels[0].gameObject.GetComponent<WheelCollider>();
			CarController controller = player.GetComponent<CarController>();
			SetupWheels(ref controller);
			controller.Immobilize(false, false);
			
			// Kept false while the static race arrays are filled, and set true just before the
			// RaceManager component is added.
			RaceManager.isReady = false;
			// A non-empty race name means a race against AI; an empty one means time trial.
			if (Globals.race.Length > 0) { //singleplayer race
				
				string race = Globals.race;
				string level = Globals.track;
				var cars = new List<Transform>();
				
				Vector3[] CheckpointLocations;
				
				cars.Add(player.transform);
				
				//singleplayer race
				INIFile.SetReadPath(Globals.dataPath + "/levels/" + level + "/races/" + race + ".txt");
				// The race file has a section named after the race with "laps" and "checkpoints",
				// the latter naming another file in the same races folder.
				RaceManager.numLaps = Convert.ToInt32(INIFile.IniReadValue(race, "laps"));
				CheckpointLocations = Globals.pathFromFile(Globals.dataPath + "/levels/" + level + "/races/" + INIFile.IniReadValue(race, "checkpoints") + ".txt");
				
				RaceManager.CheckpointLocations = CheckpointLocations;
				
				RaceManager.numberOfCheckpoints = CheckpointLocations.Length;
				

				
				int aiCount = Convert.ToInt32(INIFile.IniReadValue("ai", "Count"));
					
				for (int i = 1; i <= aiCount; i++) {
						
					// Entries run from "1" to Count, each "vehicle,path,startPos", e.g.
					// "buggy,route1,2" loads buggy, reads route1.txt and places it at start slot
					// 2; Convert.ToByte limits the slot to 0–255, and it must exist in starts.
					string[] line = INIFile.IniReadValue("ai", "" + i).Split(',');
						
					string vehicle = line[0];
					string path = line[1];
					int startPos = Convert.ToByte(line[2]);
						
					GameObject AICar = Globals.LoadVehicle(vehicle, true);
					AICar.transform.position = starts[startPos];
					AICar.transform.rotation = Quaternion.Euler(new Vector3(0, startRotations[startPos], 0));

                    var thePath = Globals.pathFromFile(Globals.dataPath + "/levels/" + level + "/races/" + path + ".txt");
                    // The same path file feeds both positions and speeds, so speeds follow its
                    // line order.
                    var theSpeeds = speedsFromFile(Globals.dataPath + "/levels/" + level + "/races/" + path + ".txt");
						
					AICar.GetComponent<CarUserControl>().aiCarPath = thePath;
                    AICar.GetComponent<CarUserControl>().aiCarSpeeds = theSpeeds;
					AICar.GetComponent<CarUserControl>().isAICar = true;
						
					CarController c = AICar.GetComponent<CarController>();
					SetupWheels(ref c);
						
					AICar.AddComponent<CarManager>();
					AICar.GetComponent<CarManager>().aiPlayer = true;
					AICar.GetComponent<CarManager>().FrontLeft = AICar.GetComponent<CarController>().wheels[0].gameObject.GetComponent<WheelCollider>();
					// Called only after aiPlayer and FrontLeft are set, since AddComponent already
					// ran the component's own Awake before they had values.
					AICar.GetComponent<CarManager>().PublicAwake();
						
					// One short-range source per AI car, parented so its sounds move with the car,
					// serves all three sound slots.
					GameObject AdditionalSound = new GameObject("AiAdditionalSound");
					AdditionalSound.AddComponent<AudioSource>();
					AdditionalSound.transform.position = AICar.transform.position;
					AdditionalSound.transform.parent = AICar.transform;
						
					AudioSource aisource = AdditionalSound.GetComponent<AudioSource>();
						
					aisource.maxDistance = 30f;
					aisource.minDistance = 25f;
						
					AICar.GetComponent<CarManager>().collisionSource = aisource;
					AICar.GetComponent<CarManager>().cashSource = aisource;
					AICar.GetComponent<CarManager>().healthSource = aisource;			
						
					AICar.GetComponent<CarController>().Immobilize(false, false);
						
					cars.Add(AICar.transform);
						
				}
				
				// Cars are in spawn order with the player at index 0; Init runs once NumberOfCars
				// is known, and the blip loop below uses the same indexes.
				RaceManager.NumberOfCars = cars.Count;
				RaceManager.Init();
				RaceManager.vehicleTransforms = cars.ToArray();
				
				for (int i = 0; i < cars.Count; i++) {
					// The blip path uses the GameObject's name, so the loaded vehicle's name must
					// match its folder under vehicles.
					string vehicleName = cars[i].gameObject.name;
					RaceManager.vehicleBlips[i] = DDSLoader.LoadDDS(Globals.dataPath + "/vehicles/" + vehicleName + "/blip.dds");
				}
				
				// Every car starts with zero completed laps and zero checkpoint state.
				FillAray(ref RaceManager.CompletedLaps);
				FillAray(ref RaceManager.CheckpointStates);
				
				RaceManager.isReady = true;
				
				Screen.showCursor = false;
					
				// Added last so RaceManager starts with every static field already filled and
				// isReady true.
				Camera.main.gameObject.AddComponent<RaceManager>();
				
				
			} else { //time trial
				Debug.Log("Else case wtf & " + Globals.race.Length);
				// In time trial the player is held with Immobilize's first flag true.
				controller.Immobilize(true, false);
			
				Camera.main.gameObject.AddComponent<RaceManager>();	
			}
			
			if (Globals.gravshift) {
				Camera.main.gameObject.AddComponent<GravShift>();
			}
			
		}
		
		// Sound comes back only after all objects and sources exist.
		Camera.main.GetComponent<AudioListener>().enabled = true;
	}

}

public class RotateObject : MonoBehaviour {
    public float multiplier = 1f;

        // Update is called once per frame
    void Update () {
            // Turns 65 degrees per second times multiplier, independent of frame rate; multiplier
            // 2 gives 130 degrees per second.
            transform.Rotate (Vector3.up * (65 * multiplier) * Time.deltaTime);
    }
}

/// <summary>
/// Two parallel static lists, where texnames[i] names textures[i]; they persist for the whole app
/// run, so each name is loaded at most once.
/// </summary>
public class TextureCache : MonoBehaviour {
	
	public static List<Texture2D> textures = new List<Texture2D>();
	public static List<string> texnames = new List<string>();
	
	/// <summary>
	/// Looks the name up linearly; on a miss it loads the DDS at that path and stores it, so the
	/// same file under a differently spelled path loads again.
	/// </summary>
	public static Texture2D Get(string name) {
		if (texnames.Contains(name)) {
			return textures[texnames.IndexOf(name)];
		} else {
			Texture2D cachedTexture = DDSLoader.LoadDDS(name);
			textures.Add(cachedTexture);
			texnames.Add(name);
			return cachedTexture;
		}
	}
	
}
