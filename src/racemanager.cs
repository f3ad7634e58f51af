/*
 * Tracks race progress for every car in shared static state: laps, the next checkpoint, checkpoint
 * times and finish order. Init sizes the per-car arrays from NumberOfCars. The car transforms and
 * checkpoint locations must be filled in before isReady is set, because Update then works through
 * them. Once isReady is set, Update runs a four-second start countdown, then frees all cars. Every
 * frame it calls UpdateVehicle for each car, which advances that car's checkpoint and lap and
 * records when it finishes. GetPosition ranks a car from the same arrays, and OnGUI draws the
 * start lights and the pause screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaceManager : MonoBehaviour {
    public static int numLaps = 5;
    public static int NumberOfCars;
    public static int numberOfCheckpoints = 0;
    public static bool isReady = false;
    public static int reward = 0;
    /// <summary>
    /// Per car, the index of the next checkpoint it must reach. It is reset to 0 when a lap
    /// completes.
    /// </summary>
    public static int[] CheckpointStates; 
    public static int[] CompletedLaps;
    /// <summary>
    /// Per car, the Time.time of its last intermediate checkpoint. GetPosition uses it to break
    /// ties.
    /// </summary>
    public static float[] hitTime;  
    public static bool[] raceCompleted;
    public static int playerFinishPos = 0;
    public static List<int> playerFinishOrder = new List<int>();
    public static Vector3[] CheckpointLocations; 
    public static Transform[] vehicleTransforms; 
    public static Texture2D[] vehicleBlips;
    public static bool countDown = true;
    public static Texture2D startCountImage1, startCountImage2, startCountImage3, startCountImage4;
    public static bool showRaceFinishedText = false;
    public static string finishedRaceText = string.Empty;
    public static float finishedRaceDisplayTime = 0f;
    public static string racersFinishedAsString;
    public static Texture2D pauseTex;
    /// <summary>
    /// Seconds since the countdown began. Update adds to it and OnGUI reads it to pick the start
    /// lights.
    /// </summary>
    private float startTimer;
    public GameObject camsound;
    public bool pause;
    void Start() {
	    pauseTex = TextureCache.Get(Globals.dataPath + "/hud/Pause.dds");
	    // camsound is only created here under the same condition that OnGUI uses before moving it.
	    if (isReady && countDown) {
		    var soundGO = new GameObject("sound for race start", typeof(AudioSource));
		    soundGO.audio.volume = 0.5f;
		    soundGO.audio.maxDistance = 1000f;
		    soundGO.audio.minDistance = 1000f;
		    soundGO.transform.position = Camera.main.transform.position;
		    soundGO.audio.PlayOneShot(Globals.LoadAudioFile("audio/racestart.wav", true));
		    camsound = soundGO;
	    }
    }
    
    public static bool finalLap (int player){
	    // With numLaps 5, this is true once 4 laps are completed.
	    if (CompletedLaps[player] == numLaps-1)
		    return true;
	    else
		    return false;
    }
    
    public static int GetCheckpointState(int player){return CheckpointStates[player];
    }
    
    /// <summary>
    /// The rank starts at 1 and goes up by one for each other car that is ahead. A car is ahead if
    /// it has more laps, or the same laps and a higher checkpoint index, or the same of both and an
    /// earlier hitTime. For example, if two cars both have 2 laps and checkpoint 3, and one reached
    /// it at 10s while this car reached it at 12s, this car is 2nd.
    /// </summary>
    public static int GetPosition(int vehicle){
	    int myCheckPointState = CheckpointStates[vehicle];
	    int position = 1;
	    for(int i=0;i< CheckpointStates.Length;i++){
		    if(i==vehicle)
			    continue;
		    if(CompletedLaps[i] < CompletedLaps[vehicle])
			    continue;
		    if(CompletedLaps[i] > CompletedLaps[vehicle])
			    position=position+1;
		    else
		    {
			    if(CheckpointStates[i] > myCheckPointState)
				    position = position+1;
					if(CheckpointStates[i] == myCheckPointState){
						float theirHitTime =hitTime[i];
						float myHitTime = hitTime[vehicle];
						if(theirHitTime<myHitTime)
							position=position+1;
				}
		    }
	    }
	    return position;
    }
	
    void OnGUI(){
	    if (isReady && countDown) {
		    camsound.transform.position = Camera.main.transform.position;
		    Rect rect = new Rect(Screen.width/2 - startCountImage1.width/ 2, Screen.height/2 - startCountImage1.height /2, startCountImage1.width, startCountImage1.height);
		    // The light images are drawn on top of each other. At 2.5s only images 4 and 3 are
		    // drawn, with 3 on top; below 1s all four are drawn, with image 1 last.
		    if (startTimer < 4)
			    GUI.DrawTexture(rect, startCountImage4);
		    if (startTimer < 3)
			    GUI.DrawTexture(rect, startCountImage3); 
		    if (startTimer < 2)
			    GUI.DrawTexture(rect, startCountImage2);
		    if (startTimer < 1)
			    GUI.DrawTexture(rect, startCountImage1);
	    }
	    if (pause) {
		    GUI.DrawTexture (new Rect (0,0,Screen.width,Screen.height),pauseTex,ScaleMode.ScaleToFit);
	    }
    }
   
    public static void Init (){
	    // This undoes the zero time scale that pausing sets, so the new race is not frozen.
	    Time.timeScale = 1;
	    countDown = true;
	    startCountImage1 = TextureCache.Get(Globals.dataPath + "/hud/startlights.dds");
	    startCountImage2 = TextureCache.Get(Globals.dataPath + "/hud/startlights_1.dds");
	    startCountImage3 = TextureCache.Get(Globals.dataPath + "/hud/startlights_2.dds");
	    startCountImage4 = TextureCache.Get(Globals.dataPath + "/hud/startlights_3.dds");
	    playerFinishOrder.Clear();
	    // Every per-car array is sized from NumberOfCars, so that must be set first.
	    // vehicleTransforms starts with empty entries.
	    CheckpointStates = new int[NumberOfCars];	
	    vehicleBlips = new Texture2D[NumberOfCars]; 
	    CompletedLaps = new int[NumberOfCars];		
	    vehicleTransforms = new Transform[NumberOfCars];
	    hitTime = new float[NumberOfCars];
	    raceCompleted = new bool[NumberOfCars];		
	    for (int i= 0 ; i < NumberOfCars; i++)
		    raceCompleted[i] = false;
    }

    public static Vector3 GetCheckpointLocation( int vehID, int offset = 0){
	    // The offset looks ahead from the car's current target checkpoint, for example 1 for the
	    // one after it; the index wraps round the loop, so -1 before the first is the last.
	    return CheckpointLocations[(CheckpointStates[vehID] + offset + CheckpointLocations.Length) % CheckpointLocations.Length];
    }
    
    public static string getLapsString(int vehID){
	    // The lap shown is completed laps plus one, capped at numLaps. For example, with numLaps
	    // 5, 2 completed laps shows "3/5" and 5 completed laps shows "5/5".
	    int current =1;
	    if ( CompletedLaps[vehID] > numLaps)
		    current = numLaps;
	    else
		    current = CompletedLaps[vehID];
	    current = current + 1;
	    if (current > numLaps)
		    current = numLaps;
	    return string.Empty + current + "/" + numLaps;
    }
    
    public static bool raceComplte(int vehId){
	    return raceCompleted[vehId];
    }
    
    public static void UpdateVehicle (ref Transform vehPos, int vehicleID){
	    int curCheckPoint = CheckpointStates[vehicleID];
	    // A car counts as reaching its target checkpoint once it is within 10 units of it.
	    if(Vector3.Distance(vehPos.position, CheckpointLocations[curCheckPoint]) < 10f){
		    // Reaching the checkpoint at index numberOfCheckpoints-1 completes a lap. For example,
		    // with 8 checkpoints this happens on index 7. The count must match the length of
		    // CheckpointLocations.
		    if(curCheckPoint+1 == numberOfCheckpoints){
			    ++CompletedLaps[vehicleID];
			    Debug.Log("Vehicle " + vehicleID + " completed a lap");
			    // The equality check means a car that goes past numLaps is not recorded as
			    // finishing a second time.
			    if(CompletedLaps[vehicleID]==numLaps){		// race complete
				    // The position is worked out from the number of finishers before this car is
				    // added.
				    int Pos = playerFinishOrder.Count + 1;
				    Debug.Log("Opponent " + vehicleID + " completed race in position " + Pos);
				    finishedRaceText = "Opponent " + vehicleID + " completed race in position " +Pos;
				    showRaceFinishedText = true;
				    playerFinishOrder.Add(vehicleID);
				    // Index 0 is treated as the player. A reward line is added only for positions
				    // 1 to 3.
				    if (vehicleID == 0) {
					    Pos = playerFinishOrder.IndexOf(vehicleID) + 1;
					    racersFinishedAsString = "You finished in position " + Pos;
					    if (Pos < 4)
						    racersFinishedAsString = racersFinishedAsString + "\nYou collect a reward of:\n" + reward;
					    playerFinishPos = Pos;
				    }
				    raceCompleted[vehicleID] = true;
				    // The finished car goes to its CarController's Immobilize, with the flags
				    // reversed from the call in MakeAllMobile.
				    vehicleTransforms[vehicleID].gameObject.GetComponent<CarController>().Immobilize(false, true);
			    }
			    CheckpointStates[vehicleID] = 0;
		    }
		    else{
			    ++CheckpointStates[vehicleID];
			    // Only intermediate checkpoints record a time. A lap completion resets the
			    // checkpoint index without updating it.
			    hitTime[vehicleID] = Time.time;
		    }
	    }
    }
    
    public static void MakeAllMobile (){
		Debug.Log ("Making all vehicles mobile. RaceManager.cs @ ln 186");
	    // Every entry of vehicleTransforms must hold a car with a CarController by this point.
	    foreach (Transform tfm in vehicleTransforms) {
		    tfm.gameObject.GetComponent<CarController>().Immobilize(true, false);
	    }
    }
    
    void Update() {
	    if (isReady && countDown) {
		    startTimer += Time.deltaTime;
		    // This fires once, because clearing countDown stops both the timer and the drawing of
		    // the start lights.
		    if (startTimer >=4) {
			    countDown = false;
			    MakeAllMobile();
		    }
	    }

	    // Q returns to scene 0 only while the game is paused. It is checked before Escape changes
	    // the pause state.
	    if (Input.GetKeyUp (KeyCode.Q) && pause) {
		    Application.LoadLevel(0);
	    }
	    if (Input.GetKeyUp (KeyCode.Escape)) {
		    pause = !pause;
		    if (pause) {
			    // A zero time scale makes deltaTime zero, so the countdown timer also stops while
			    // the game is paused.
			    Time.timeScale = 0;
			    Camera.main.GetComponent<AudioListener>().enabled = false;
		    } else {
			    Time.timeScale = 1;
			    Camera.main.GetComponent<AudioListener>().enabled = true;
		    }
	    }

	    if (isReady) {
		    if (Input.GetKeyUp(KeyCode.C))
			    Screen.showCursor = !Screen.showCursor;
		    if (Input.GetKeyUp(KeyCode.L))
			    Debug.Log("Player @ " + vehicleTransforms[0].position.x + "," + vehicleTransforms[0].position.y + "," + vehicleTransforms[0].position.z);
		    // Every car's progress is checked every frame, including while the game is paused.
		    for (int i= 0 ; i < vehicleTransforms.Length; i++)
			    UpdateVehicle(ref vehicleTransforms[i],i);
	    }
    }
}
