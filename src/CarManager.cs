using UnityEngine;

public class CarManager : MonoBehaviour {
	float maxHealth = 100;
	public float healthPoints = 100;
	public float moneyGained;
	public AudioClip cashSound;
	public AudioSource cashSource;
	public AudioSource collisionSource;
	public AudioClip lightHit;
	public AudioClip hardHit;
	public Texture2D topBarTexture;
	public Texture2D healthTexture;
	public AudioClip healthSound;
	public AudioSource healthSource;
	public WheelCollider FrontLeft;
	
	
	public Vector3 curPos;
	bool gotPos = false;
	public bool aiPlayer;
	float repairTime = 5f;
	float repairCounter;
	bool doRepair;
	
	//Info popup in the game
	float GUIBlinkCount = 0.0f;
	float GUIBlinkSpeed = 30f;
	float GUIBlinkFlip = 30f;
	bool GUIBlink = true;
	bool CriticalDamage = false;
	
	private Texture2D warn;
	private Texture2D dead;
	public Texture2D speedbg;
	public Texture2D finishTex;
	public Texture2D healthTextureOff;
	public Texture2D guiCenter;
	public Texture2D guiBG;
	public Texture2D greenFlag;
	public Texture2D whiteFlag;
	public Texture2D checkFlag;
	public Texture2D drawFlag;
	
	
	Texture2D infotex;
	
	Vector3 startPos;
	float downTime;
	bool down;
	
	
	public void PublicAwake ()
	{
		//Load textures
		healthTexture	= TextureCache.Get(Globals.dataPath + "/hud/HealthBar.dds");
		healthTextureOff = TextureCache.Get(Globals.dataPath + "/hud/HealthBarOff.dds");
		warn			= TextureCache.Get(Globals.dataPath + "/hud/Warning.dds");
		dead			= TextureCache.Get(Globals.dataPath + "/hud/Penalty.dds"); 
		guiCenter 		= TextureCache.Get(Globals.dataPath + "/hud/Info_Center.dds");
		guiBG 			= TextureCache.Get(Globals.dataPath + "/hud/Info_Background.dds");
		greenFlag 		= TextureCache.Get(Globals.dataPath + "/hud/Flag_Green.dds");
		whiteFlag 		= TextureCache.Get(Globals.dataPath + "/hud/Flag_White.dds");
		checkFlag 		= TextureCache.Get(Globals.dataPath + "/hud/Flag_Checker.dds");
		drawFlag		= greenFlag;
		topBarTexture	= TextureCache.Get(Globals.dataPath + "/hud/TopBar.dds");
		finishTex		= TextureCache.Get(Globals.dataPath + "/hud/Complete.dds");
		
		//Load sounds
		cashSound = Globals.LoadAudioFile(Globals.dataPath + "/audio/money.wav", true);
		healthSound = Globals.LoadAudioFile(Globals.dataPath + "/audio/repair.wav", true);
		lightHit = Globals.LoadAudioFile(Globals.dataPath + "/audio/crash_light.wav", true);
		hardHit = Globals.LoadAudioFile(Globals.dataPath + "/audio/crash_hard.wav", true);
		
		
		
		startPos = transform.position;
	}
	
	void Awake () {
		PublicAwake();
	}
	
	
	void OnGUI(){
		if (!aiPlayer) {
			//Complete Race Text
			if (RaceManager.isReady && RaceManager.raceComplte(0)) {
				drawFlag = checkFlag;
				Screen.showCursor = true;
				GUI.skin.label.fontSize = 12;
				GUI.DrawTexture(new Rect(Screen.width/2-128, Screen.height/2-128, 256, 256), finishTex);
				GUI.Label(new Rect(Screen.width/2-128+9,Screen.height/2-128+38,238,180), RaceManager.racersFinishedAsString + "\n\nExtra money:" + moneyGained);
				if (GUI.Button(new Rect(Screen.width/2-128+42, Screen.height/2-128+222, 175, 29), string.Empty, GUIStyle.none)) {
					// reward, extra and winByMoney are computed but the saved total is built
					// separately below.
					int reward = RaceManager.reward;
					int extra = (int)moneyGained;
					int winByMoney = reward + extra;
					
					//get position to tell if user finished in 1,2,3rd palce
					int place = RaceManager.playerFinishPos;
					
					//Load User's money
					int money = PlayerPrefs.GetInt("money");
					
					//Now add money from picking up items in race
					money += System.Convert.ToInt32( moneyGained );
					// Place 1 to 3 earns the race reward; cash pickups are added regardless of
					// place.
					if (place < 4) {
						//play won award if user finished in top 3
						money += RaceManager.reward;
					}
					
					PlayerPrefs.SetInt("money",money);
					
					//Goto race selection screen
					Application.LoadLevel(0);
				}
			}
			
			GUI.DrawTexture(new Rect(0,0,Screen.width,15), topBarTexture, ScaleMode.StretchToFill, false);
			GUI.DrawTexture(new Rect(1,1.5f,75,8), healthTextureOff, ScaleMode.StretchToFill, true);
			//Apply damage done to car using scaler
			GUI.DrawTexture(new Rect(1,1.5f,((float)healthPoints/100) * 75f,8), healthTexture, ScaleMode.StretchToFill, true);
			GUI.DrawTexture(new Rect(Screen.width - 9,1.5f,8,8), drawFlag, ScaleMode.StretchToFill, true);
			//Repeat background to not stretch on varying screen resolutions
			for(int left_width = 0; left_width < Screen.width; left_width += guiBG.width)
				GUI.DrawTexture(new Rect(left_width,Screen.height-guiBG.height,guiBG.width,guiBG.height), guiBG, ScaleMode.StretchToFill, true);
			
			//Middle Menu
			Rect guiRect = new Rect(Screen.width/2-(guiCenter.width/2),Screen.height-guiCenter.height,guiCenter.width,guiCenter.height);
			GUI.DrawTexture(guiRect, guiCenter, ScaleMode.StretchToFill, true);
			
			GUI.skin.label.fontSize = 14;
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			
			//Change text for displaying speed
			float speed = rigidbody.velocity.magnitude; 
			// Doubles the velocity magnitude before rounding, so 10 units per second shows as 20.
			speed *= 2.0f;
			speed = Mathf.RoundToInt(speed);
			
			GUI.Label(new Rect(guiRect.x + 154, guiRect.y + 79,36,26), string.Empty + speed);
			
			if (RaceManager.isReady) {
				//Change lap marker to white if finale lap
				if (RaceManager.finalLap(0)) {
					drawFlag = whiteFlag;
				}
				GUI.Label(new Rect(guiRect.x + 238, guiRect.y + 79,36,26), string.Empty + RaceManager.getLapsString(0));
				GUI.Label(new Rect(guiRect.x + 323, guiRect.y + 79,36, 26), string.Empty + RaceManager.GetPosition(0));
			}
			
			if (CriticalDamage) {
				if (GUIBlink) {
					//Show repair message
					if (healthPoints > 0)
						GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), warn, ScaleMode.ScaleToFit);
					else
						GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), dead, ScaleMode.ScaleToFit);
				}
				// At speed 30 and flip 30 the warning toggles about once per second of frames
				// drawn.
				GUIBlinkCount += GUIBlinkSpeed * Time.deltaTime;
				if (GUIBlinkCount >= GUIBlinkFlip) {
					GUIBlinkCount = 0.0f;
					GUIBlink = !GUIBlink;
				}
			}
		}
	}
	/// <summary>
	/// Keeps pitch and heading but zeroes roll, righting a car on its side without turning it.
	/// </summary>
	void ResetCar() {
		transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 0);
		down = false;
		downTime = 0;
	}
	
	void Update () {
		if (down)
			downTime += Time.deltaTime;
		
		if (!FrontLeft.isGrounded){
			if (rigidbody.velocity.magnitude < 0.75f) {
				down = true;
				// downTime grows while down is set; landing or ResetCar clears it.
				if (downTime > 1.5f) {
					ResetCar();
				}
			}
		} else {
			down = false;
			downTime = 0;
		}
		
		//Safe Check if character goes out of bounds
		if (transform.position.y < startPos.y - 25) {
			//Move car back to last checkpoint
			if (RaceManager.isReady) {
				// Offset -1 (the checkpoint behind the car, the lap's last one before the first) is
				// the respawn point and offset 0 the facing reference; the 180 degree turn after it
				// flips the resulting rotation.
				transform.position = RaceManager.GetCheckpointLocation(0, -1);				
				//Reset rotation to correspond with next checkpoint
				transform.rotation = Quaternion.LookRotation(RaceManager.GetCheckpointLocation(0, -1) - RaceManager.GetCheckpointLocation(0, 0));	
				transform.Rotate (new Vector3(0,180,0));
			} else
				//Or make usure user doesn't go under bound
				transform.position = Vector3.zero;
		}
		
		if (doRepair) {
			repairCounter += Time.deltaTime;
			// After 5 seconds at zero health the car is repaired to full and released, even
			// without a pickup.
			if (repairCounter >= repairTime) {
				repairCounter = 0;
				doRepair = false;
				healthPoints = 100;
				CriticalDamage = false;
				GetComponent<CarController>().Immobilize(true, false);
			}
		}
		
		
		//Keep track of players position, used in respawn location if 'dropped'
		if (FrontLeft.isGrounded) {
			curPos = transform.position;
			gotPos = true;
		}
	}
	
	void OnTriggerEnter(Collider other) {
		// Pickups count only when no race is set up, or when a race is set up and the countdown
		// has ended.
		if ( (!RaceManager.countDown && RaceManager.isReady) || !RaceManager.isReady) {
			if (other.gameObject.CompareTag("Dollar")) {
				moneyGained += 100f;  
				cashSource.audio.PlayOneShot(cashSound);
				other.gameObject.AddComponent<Fade>();
				other.gameObject.AddComponent<Grow>();
			}
			//Give player health kit if they are in hard hit and pick up power-up
			if (other.gameObject.CompareTag("Health")) {
				// A repair kit is consumed only below 90 health; at 90 or above it stays in place.
				if (healthPoints < 90) {
					healthPoints = 100;
					CriticalDamage = false;
                    healthSource.audio.PlayOneShot(healthSound);
					other.gameObject.AddComponent<Fade>();
					other.gameObject.AddComponent<Grow>();
					GetComponent<CarController>().Immobilize(true, false);
				}
			}
		}
		
		if (other.gameObject.CompareTag("Dropped")) {
			ResetCar();
		}
	}
	
	
	void OnCollisionEnter(Collision collision){
		if (collision.gameObject.name == "Bound") {
			// Only hits on the object named Bound above 12 units of relative speed do damage: 6 to
			// 9 points, plus 2 above 18.
			if (collision.relativeVelocity.magnitude > 12) {
				healthPoints -= Random.Range(6,10);
					
				//Play sound depending on how hard the crash was
				if (collision.relativeVelocity.magnitude > 18.0f) {
					collisionSource.PlayOneShot(hardHit);
					healthPoints -= 2;
				} else {
					collisionSource.PlayOneShot(lightHit);
				}
				
				// At 25 or less the warning overlay starts blinking; it clears only on repair.
				if (healthPoints <= 25) {
					CriticalDamage = true;
				}
				
				// Health can go below zero; the zero check stays true on later hits, which set
				// doRepair again without restarting repairCounter.
				if (healthPoints <= 0) {
					//User is dead, only way out of this is to get the repair power up.
					GetComponent<CarController>().Immobilize(false, false);
					doRepair = true;
				}
			}
		}
	}
}
