/*
 * Runs the front-end menu. Start loads saved points, unlocks and settings, menu textures and
 * sounds, and scans the vehicles and levels folders, then opens the main screen. OnGUI draws and
 * handles the screen chosen by menuid, moving from vehicle select to track select and then writing
 * the choices into Globals and RaceManager statics before loading scene 1. A console toggled by
 * the back-quote key takes text commands through ParseConsole.
 */
using System.Collections.Generic;
using System;
using System.IO;

public class MicroCarMenu : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Picks both the screen logic in OnGUI and the background in menuImages, so it relies on the
	/// order in which Start adds those images.
	/// </summary>
	private int menuid;
	private List<UnityEngine.Texture2D> menuImages=new List<UnityEngine.Texture2D>();
	private UnityEngine.Texture2D tickImage;
	private UnityEngine.AudioClip clickClip;
	private UnityEngine.AudioClip click2Clip;
	private UnityEngine.AudioClip errorClip;
	/// <summary>
	/// Until Start sets this, OnGUI draws only the console.
	/// </summary>
	private bool initialized;
	/// <summary>
	/// Recomputed by CheckVehicle on every OnGUI pass. While it is true, the Buy box and lock show
	/// and both continue buttons refuse with the error sound.
	/// </summary>
	private bool error;
	private int currentTrack;
	/// <summary>
	/// Counts reset-button clicks since the options screen was last entered from the main menu.
	/// </summary>
	private int resetClicks;
	private List<Globals.TrackInfo> tracks = new List<Globals.TrackInfo>();
	private List<Globals.VehicleInfo> vehicles = new List<Globals.VehicleInfo>();
	private int currentVehicle;
	/// <summary>
	/// Index into the current track's races array. It is reset to 0 whenever the track changes so
	/// it stays in range.
	/// </summary>
	private int currentRace;
    /// <summary>
    /// Screen mode at startup. The menu forces 800x600 and track confirmation restores these values
    /// before the race scene.
    /// </summary>
    public static int originalResX=800;
    public static int originalResY=600;
    public static bool originalResFS=false;
    private bool windowed=false;
    private string consoleString="Micro Car Racing\n-----------------\n";
    private string consoleInput=string.Empty;
    public UnityEngine.Vector2 scrollPosition=UnityEngine.Vector2.zero;
    private UnityEngine.Texture2D locktex;
    private bool showConsole=false;
    /// <summary>
    /// In-memory copy of the money pref, shown on the vehicle screen and updated by purchases and
    /// the money cheat.
    /// </summary>
    private int money=0;
    /// <summary>
    /// Set alongside money on a purchase and zeroed by the reset.
    /// </summary>
    public int currentPointCount=1;
    /// <summary>
    /// Internal names of bought vehicles, saved under the unlocks key through PlayerPrefsExtended.
    /// </summary>
    private List<string> unlockedCars=new List<string>();
    private string versionString="v1.0.6.0";
    /// <summary>
    /// Static, so the value outlives this component. Start reads both flags from prefs, and a
    /// missing key counts as on.
    /// </summary>
    public static bool musicOn;
    public static bool hudmapOn;

    /// <summary>
    /// Reads one races/&lt;name&gt;.txt file for each comma-separated name. An empty list yields
    /// no races.
    /// </summary>
    Globals.RaceInfo[] GetRaceInfo(string trackName, string racenamesString)
    {
        // A Races value of "a,,b" gives two names, because the empty entry is dropped. An empty
        // value gives a zero-length array, never null.
        string[] racenames=racenamesString.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
		List<Globals.RaceInfo> tempraceinfo=new List<Globals.RaceInfo>();

        for (int curRace=0;curRace<racenames.Length;curRace++)
        {
			string elementName=racenames[curRace];
            Globals.RaceInfo tempraceinfo2=new Globals.RaceInfo();
            tempraceinfo2.internalName=elementName;
            // The shared INIFile path is swapped to each race file and then put back, so it points
            // at the caller's file again when this method returns.
            string oldPath=INIFile.path;
            INIFile.SetReadPath("levels/"+trackName+"/races/"+elementName+".txt");
			
			tempraceinfo2.raceType=string.Empty;
			tempraceinfo2.raceName=INIFile.IniReadValue(elementName,"name");
			// Each race file must hold numeric reward and laps values that fit in 16 bits. A
			// missing key reads as an empty string, which Convert.ToInt16 rejects with an
			// exception that ends the whole track scan.
			tempraceinfo2.reward=Convert.ToInt16(INIFile.IniReadValue(elementName,"reward"));
            tempraceinfo2.nLaps=Convert.ToInt16(INIFile.IniReadValue(elementName,"laps"));
			tempraceinfo.Add(tempraceinfo2);

            INIFile.SetReadPath(oldPath);
        }
		return tempraceinfo.ToArray();
    }

	void GetTrackInfo()
	{
        consoleString+="Getting track info\n";
        // Only folders under levels that hold a .lev file named after the folder count as tracks.
        // For example, levels/oval/oval.lev makes "oval" the internal name used for race paths and
        // Globals.track.
        string[] levels=Directory.GetDirectories("levels");
		foreach (string level in levels)
		{
			DirectoryInfo info=new DirectoryInfo(level);
			if (File.Exists(level+"/"+info.Name+".lev"))
			{
				Globals.TrackInfo trackInfo=new Globals.TrackInfo();
				trackInfo.internalName=info.Name;
				
				INIFile.SetReadPath(level+"/"+info.Name+".lev");
				trackInfo.name=INIFile.IniReadValue("Info","Name");
				trackInfo.description=INIFile.IniReadValue("Info","Description");
				// The race list comes from the Races key in the Info section, and each name is
				// resolved to a file under this track's races folder.
				trackInfo.races=GetRaceInfo(trackInfo.internalName,INIFile.IniReadValue("Info","Races"));
                trackInfo.pointsCost=0;
                if (trackInfo.races==null) {
					List<Globals.RaceInfo> emptyrace=new List<Globals.RaceInfo>();
					trackInfo.races=emptyrace.ToArray();
				}
                trackInfo.preview=TextureCache.Get(level+"/preview.dds");
				tracks.Add(trackInfo);
			}
		}
	}
	
    void GetVehicleInfo()
    {
        consoleString+="Getting vehicle info\n";
        // Each folder under vehicles that holds an info.txt becomes one entry, in the order
        // Directory.GetDirectories returns. That order sets the cycling order on the vehicle
        // screen.
        string[] dirs=Directory.GetDirectories("vehicles");
        foreach (string dir in dirs)
        {
            if (File.Exists(dir+"/info.txt"))
            {
                Globals.VehicleInfo carinfo=new Globals.VehicleInfo();
                DirectoryInfo info=new DirectoryInfo(dir);
                carinfo.internalName=info.Name;
                // Every line must contain '=', because Split(...)[1] throws otherwise. Text after
                // a second '=' is dropped, so "a=b=c" gives key a and value b.
                foreach (string line in File.ReadAllLines(dir+"/info.txt"))
                {
                    string value=line.Split('=')[1];
                    string key=line.Split('=')[0];

                    if (key=="vehicle_name")
                    {
                        carinfo.name=value;
                    }

                    if (key=="vehicle_description")
                    {
                        // Literal backslash-n pairs in the file become real line breaks in the
                        // description box.
                        carinfo.description=value.Replace("\\n","\n");
                    }

                    if (key=="unlock_score")
                    {
                        // Without unlock_score, pointsCost stays 0, which CheckVehicle treats as
                        // free.
                        carinfo.pointsCost=Convert.ToInt32(value);
                    }
                }
                carinfo.preview=TextureCache.Get(dir+"/preview.dds");
                vehicles.Add(carinfo);
            }
        }
    }

	void Start()
	{
		// Runs before every path below that is built on Globals.dataPath.
		Globals.GetDataPath();

        // A missing or non-numeric PhysicsMode makes Convert.ToInt32 throw. The catch only logs,
        // leaving Globals.physicsMode as it was.
        try
        {
            INIFile.SetReadPath(Globals.dataPath+"/game.ini");
            Globals.physicsMode=Convert.ToInt32(INIFile.IniReadValue("Game","PhysicsMode"));
        }
        catch (System.Exception)
        {
            UnityEngine.Debug.Log("Could not load physics setting .Defaulting to simulation!");
        }

        consoleString+="Getting player info\n";
        UnityEngine.Screen.showCursor=true;
        if (UnityEngine.PlayerPrefs.HasKey("money")) {
            money=UnityEngine.PlayerPrefs.GetInt("money");
        }
        else
        {
            // On first run this stores 0 so the key exists for later reads and purchases.
            UnityEngine.PlayerPrefs.SetInt("money",0);
        }

        if (UnityEngine.PlayerPrefs.HasKey("unlocks")) {
            string[] unlocks=PlayerPrefsExtended.GetStringArray("unlocks");
            foreach (string s in unlocks)
            {
                unlockedCars.Add(s);
            }
        }
        else
        {
           UnityEngine.PlayerPrefs.SetString("unlocks",string.Empty);
        }

        // A return of -1 means the key is missing, so both settings default to on. Any stored
        // value other than 1 turns them off, and the options screen stores only 0 or 1.
        int _hudmapOn=UnityEngine.PlayerPrefs.GetInt("hudmap", -1);
        if (_hudmapOn==-1 || _hudmapOn==1)
        {
            hudmapOn=true;
        }
        else
        {
            hudmapOn=false;
        }

        int _musicOn=UnityEngine.PlayerPrefs.GetInt("music", -1);
        if (_musicOn==-1 || _musicOn==1)
        {
            musicOn=true;
        }
        else
        {
            musicOn=false;
        }

        // Records the player's mode before forcing 800x600, the size every hard-coded menu
        // rectangle is laid out for.
        originalResX=UnityEngine.Screen.width;
        originalResY=UnityEngine.Screen.height;
        originalResFS=UnityEngine.Screen.fullScreen;

        UnityEngine.Screen.SetResolution(800,600,originalResFS);

		consoleString+="Loading menu images\n";
		tickImage=TextureCache.Get(Globals.dataPath+"/frontend/check.dds");
        // These Adds define the menuid values: 0 loading, 1 vehicle select, 2 course select, 3
        // main, 4 credits, 5 options.
        menuImages.Add(TextureCache.Get(Globals.dataPath+"/frontend/loading.dds"));
		menuImages.Add(TextureCache.Get(Globals.dataPath+"/frontend/vehicle.dds"));
		menuImages.Add(TextureCache.Get(Globals.dataPath+"/frontend/course.dds"));
		menuImages.Add(TextureCache.Get(Globals.dataPath+"/frontend/main.dds"));
		menuImages.Add(TextureCache.Get(Globals.dataPath+"/frontend/credits.dds"));
		menuImages.Add(TextureCache.Get(Globals.dataPath+"/frontend/options.dds"));
		locktex=TextureCache.Get(Globals.dataPath+"/frontend/lock.dds");
		consoleString+="Loading menu sounds\n";
		clickClip=Globals.LoadAudioFile(Globals.dataPath+"/frontend/click.wav",true);
		click2Clip=Globals.LoadAudioFile(Globals.dataPath+"/frontend/click2.wav",true);
		errorClip=Globals.LoadAudioFile(Globals.dataPath+"/frontend/error.wav",true);
        // OnGUI indexes vehicles and tracks without count checks, so each folder needs at least
        // one valid entry before those screens open.
        GetVehicleInfo();
		GetTrackInfo();
        if (UnityEngine.Application.platform==UnityEngine.RuntimePlatform.Android)
        {
        }
        else
        {
            if (musicOn)
            {
                // Menu music is started only here, once per menu load. It uses a new object placed
                // at the main camera and loops until the scene changes.
                UnityEngine.GameObject musicHolder=new UnityEngine.GameObject("Music",typeof(UnityEngine.AudioSource));
                musicHolder.transform.position=UnityEngine.Camera.main.transform.position;
                musicHolder.GetComponent<UnityEngine.AudioSource>().clip=Globals.LoadAudioFile("music/menu.ogg",true);
                musicHolder.GetComponent<UnityEngine.AudioSource>().loop=true;
                musicHolder.GetComponent<UnityEngine.AudioSource>().Play();
            }
        }

	    if (menuImages.Count==0)
	    {
		    UnityEngine.Application.Quit();
	    }
	    initialized=true;
        // The menu opens on the main screen.
        this.menuid=3;
	}

    /// <summary>
    /// Sets error when the selected vehicle is neither in unlockedCars nor free. A pointsCost of 0
    /// means free, so a vehicle without unlock_score never shows the lock.
    /// </summary>
    void CheckVehicle()
    {
        error=false;

        if (unlockedCars.Contains(vehicles[currentVehicle].internalName))
        {
            return;
        }

        if (vehicles[currentVehicle].pointsCost!=0)
        {
            error=true;
        }
    }

    void Update()
    {
        // GetKeyUp fires once per key release, so one press flips the console exactly once.
        if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.BackQuote)) {
            showConsole=!showConsole;
        }
    }

    void ShowCheatActivatedText(bool activated)
    {
        if (activated)
        {
            consoleString+="Cheat activated\n";
        }
        else
        {
            consoleString+="Cheat deactivated\n";
        }
    }

    void ShowCheatActivatedText()
    {
        consoleString+="Cheat activated\n";
    }

    /// <summary>
    /// Input is lowercased before matching, so commands ignore case, while the unknown-input
    /// message echoes the original text. The %mydocs% token is replaced after lowercasing, so the
    /// documents path keeps its own case.
    /// </summary>
    void ParseConsole(string input)
    {
        string line=input.ToLower();
        line=line.Replace("%mydocs%",Environment.GetFolderPath(Environment.SpecialFolder.Personal));

        if (line=="editorXXXdisabledEDITOR")
        {
            UnityEngine.Application.LoadLevel(2);
            return;
        }
        else if (line=="version")
        {
            consoleString+=versionString+"\n";
        }
        else if (line=="lowgrav")
        {
            // Only the y component changes. lowgrav sets it to -4 and resetgrav sets it to -16,
            // keeping x and z.
            UnityEngine.Physics.gravity=new UnityEngine.Vector3(UnityEngine.Physics.gravity.x,-4,UnityEngine.Physics.gravity.z);
            ShowCheatActivatedText();
        }
        else if (line=="resetgrav")
        {
            UnityEngine.Physics.gravity=new UnityEngine.Vector3(UnityEngine.Physics.gravity.x,-16,UnityEngine.Physics.gravity.z);
            ShowCheatActivatedText();
        }
        else if (line=="gravshift")
        {
            Globals.gravshift=!Globals.gravshift;
            ShowCheatActivatedText(Globals.gravshift);
        }
        else if (line=="yolo-freemoney")
        {
            // The cheat saves the new balance to prefs at once, so it persists like a real reward.
            money+=1000;
            UnityEngine.PlayerPrefs.SetInt("money",money);
            ShowCheatActivatedText();
        }
        else if (line=="hideconsole")
        {
            showConsole=false;
        }
        else if (line=="cls")
        {
            consoleString=string.Empty;
        }
        else if (line.StartsWith("print "))
        {
            // Only the first word after print is echoed: "print hello world" shows ">hello".
            string tmp=line.Split(' ')[1];
            consoleString+=">"+tmp+"\n";
        }
        else if (line.StartsWith("genbound ") && line.Split(' ').Length>2)
        {
            string f_input=line.Split(' ')[1];
            string f_output=line.Split(' ')[2];
            // The input path is relative to Globals.dataPath, while the output path is used as
            // given. A missing input file writes nothing and prints nothing.
            if (File.Exists(Globals.dataPath+"/"+f_input))
            {
                try {
                    UnityEngine.GameObject test=tmdl_load.LoadTML(Globals.dataPath+"/"+f_input,false,true);
                    UnityEngine.Mesh themesh=test.GetComponent<UnityEngine.MeshFilter>().sharedMesh;

                    UnityEngine.Bounds boundingbox=themesh.bounds;

                    // Writes the mesh's local-space bounds as one comma-separated line: center x,
                    // y, z, then size x, y, z.
                    File.WriteAllText(f_output,string.Empty+boundingbox.center.x+","+boundingbox.center.y+","+boundingbox.center.z+","+boundingbox.size.x+","+boundingbox.size.y+","+boundingbox.size.z);

                    consoleString+="Written!\n";
                }
                catch ( Exception theproblem )
                {
                    // Load, component lookup and write failures all end here and show only the
                    // exception message.
                    consoleString+="EXCEPTION!:"+theproblem.Message+"\n";
                }

            }
        }
        else {
            consoleString+="Unknown input : "+input+"\n";
        }
    }

	/// <summary>
	/// Unity calls this several times per frame for different events, and each GUI.Button call both
	/// draws its button and reports a click in the same pass. Screen changes therefore take effect
	/// on the next pass.
	/// </summary>
	void OnGUI()
	{
		if (initialized)
		{
            UnityEngine.GUI.skin.label.fontSize=12;

            // Runs before any drawing so error matches currentVehicle, including the value checked
            // by the track screen's continue button.
            CheckVehicle();
			UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(0,0,800,600),menuImages[menuid],UnityEngine.ScaleMode.StretchToFill,false);
			if (menuid==1)
			{
				UnityEngine.GUI.skin.label.alignment=UnityEngine.TextAnchor.UpperLeft;
				UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(97,81,408,256),vehicles[currentVehicle].preview,UnityEngine.ScaleMode.StretchToFill,true);
				UnityEngine.GUI.Label(new UnityEngine.Rect(0,580,128,20),"Points:"+this.money);
                if (error)
                {
                    UnityEngine.GUI.Box(new UnityEngine.Rect(97,71,408,20),"Cost: "+vehicles[currentVehicle].pointsCost);

                    if (UnityEngine.GUI.Button(new UnityEngine.Rect(97,316,408,20),"Buy"))
                    {
                        // The purchase checks and debits the saved balance rather than the money
                        // field. For example, with 1500 saved and a cost of 1000, the unlock list
                        // gains the vehicle and 500 is stored, then mirrored into money and
                        // currentPointCount.
                        int EXISTMONEYXXX=UnityEngine.PlayerPrefs.GetInt("money");
                        int ITEMCOSTXXX=vehicles[currentVehicle].pointsCost;
                        if (ITEMCOSTXXX>EXISTMONEYXXX)
                        {
                            audio.PlayOneShot(errorClip);
                        }
                        else
                        {
                            unlockedCars.Add(vehicles[currentVehicle].internalName);

                            int newMoneyXXX=UnityEngine.PlayerPrefs.GetInt("money");
                            newMoneyXXX-=vehicles[currentVehicle].pointsCost;
                            UnityEngine.PlayerPrefs.SetInt("money", newMoneyXXX);
                            PlayerPrefsExtended.SetStringArray("unlocks",unlockedCars.ToArray());
                            currentPointCount=newMoneyXXX;
                            money=newMoneyXXX;
                        }
                    }
					// The lock is drawn over the preview whenever error is true. On the pass where
					// Buy succeeds, error is still true, so the lock disappears from the next
					// pass.
					UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(97,81,408,256),locktex,UnityEngine.ScaleMode.StretchToFill,true);
                }
				
				UnityEngine.GUI.Box(new UnityEngine.Rect(99,333,408,184),vehicles[currentVehicle].name+"\n"+vehicles[currentVehicle].description);

				// Invisible buttons sit over arrow artwork in the background image. The left arrow
				// wraps from the first vehicle to the last.
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(15,172,66,79),string.Empty,UnityEngine.GUIStyle.none))
				{
					if (currentVehicle>0)
					{
						currentVehicle-=1;
					}
					else
					{
						currentVehicle=vehicles.Count-1;
					}
					audio.PlayOneShot(click2Clip);
                    CheckVehicle();
                }
				// The right arrow wraps from the last vehicle back to index 0.
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(522,172,68,78),string.Empty,UnityEngine.GUIStyle.none))
				{
					if (currentVehicle+1==vehicles.Count)
					{
						currentVehicle=0;
					}
					else
					{
						currentVehicle+=1;
					}
                    CheckVehicle();
					audio.PlayOneShot(click2Clip);
				}

				//Back
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(505,552,135,37),string.Empty,UnityEngine.GUIStyle.none))
				{
					audio.PlayOneShot(clickClip);
					menuid=3;
				}

				// Continue records the vehicle's internal name in Globals.vehicle and moves to the
				// track screen, menuid 2, only when the vehicle is unlocked.
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(655,552,135,37),string.Empty,UnityEngine.GUIStyle.none))
				{
                    if (!error)
                    {
					    Globals.vehicle=vehicles[currentVehicle].internalName;
					    audio.PlayOneShot(clickClip);
					    menuid+=1;
                    }
                    else
                    {
					    audio.PlayOneShot(errorClip);
                    }
				}
	
			}
			
			
			
			
			//Track Select
			else if (menuid==2)
			{
				UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(97,81,408,256),tracks[currentTrack].preview,UnityEngine.ScaleMode.StretchToFill,true);
				UnityEngine.GUI.Box(new UnityEngine.Rect(99,333,408,48),tracks[currentTrack].name+"\n"+tracks[currentTrack].description);
				// A track with no races shows no header or list, and confirming it leaves
				// Globals.race empty.
				if (tracks[currentTrack].races.Length>0)
				{
					
					UnityEngine.GUI.Label(new UnityEngine.Rect(207,69,296,20),tracks[currentTrack].races[currentRace].raceName+" (Points:"+tracks[currentTrack].races[currentRace].reward+",Laps:"+tracks[currentTrack].races[currentRace].nLaps+")");
					
					// Content height is 32 pixels per race. Five races make 160 pixels in a
					// 136-pixel view, so the list scrolls.
					this.scrollPosition=UnityEngine.GUI.BeginScrollView(new UnityEngine.Rect(99,384,408,136),this.scrollPosition,new UnityEngine.Rect(0,0,408,tracks[currentTrack].races.Length*32));
					int i=0;
					foreach (Globals.RaceInfo curRace in tracks[currentTrack].races)
					{
						if (UnityEngine.GUI.Button(new UnityEngine.Rect(0,i*32,390,32),curRace.raceName))
						{
							// Clicking a race row selects it and writes its internal name and
							// reward straight away. The header label updates on the next pass.
							currentRace=i;
							Globals.race=tracks[currentTrack].races[i].internalName;
                            RaceManager.reward=tracks[currentTrack].races[i].reward;
							
						}
						i+=1;
						
					}
					UnityEngine.GUI.EndScrollView();
				}
				
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(15,172,66,79),string.Empty,UnityEngine.GUIStyle.none))
				{
					if (currentTrack>0)
					{
						currentTrack-=1;
					}
					else
					{
						currentTrack=tracks.Count-1;
					}
					currentRace=0;
					audio.PlayOneShot(click2Clip);
				}
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(522,172,68,78),string.Empty,UnityEngine.GUIStyle.none))
				{
					if (currentTrack+1==tracks.Count)
					{
						currentTrack=0;
					}
					else
					{
						currentTrack+=1;
					}
					// Globals.race is rewritten from the internal name when the track is
					// confirmed, so the value set here only lasts until then.
					if (tracks[currentTrack].races.Length>0)
					{
						currentRace=0;
						Globals.race=tracks[currentTrack].races[currentRace].raceName;
					}
					else
					{
						Globals.race=string.Empty;
					}
					audio.PlayOneShot(click2Clip);
				}
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(655,552,135,37),string.Empty,UnityEngine.GUIStyle.none))
				{
                    // error still reflects the chosen vehicle, because CheckVehicle runs at the
                    // top of every pass.
                    if (!error)
                    {
					audio.PlayOneShot(clickClip);
					Globals.track=tracks[currentTrack].internalName;
					menuid=0;
					// Copies reward, internal name and lap count of the selected race into the
					// statics the race scene reads.
					if (tracks[currentTrack].races.Length>0)
					{
                        RaceManager.reward=tracks[currentTrack].races[currentRace].reward;
						Globals.race=tracks[currentTrack].races[currentRace].internalName;
                        RaceManager.numLaps=tracks[currentTrack].races[currentRace].nLaps;
					}
					else
					{
						Globals.race=string.Empty;
					}
					// The player's original screen mode is put back as the race scene is loaded.
					UnityEngine.Application.LoadLevel(1);
                    UnityEngine.Screen.SetResolution(originalResX,originalResY,originalResFS);
                    }
                    else
                    {
					    audio.PlayOneShot(errorClip);
                    }
				}

				// Back returns to vehicle select, menuid 1.
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(505,552,135,37),string.Empty,UnityEngine.GUIStyle.none))
				{
					menuid-=1;
					audio.PlayOneShot(clickClip);
				}
			}
			
			
			
			
			//Main menu
			else if (menuid==3)
			{
				// The main menu's four invisible buttons lead to vehicle select, credits and
				// options, or quit. Entering options clears resetClicks, so the two-click reset
				// must happen within one visit.
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(205,552,136,38),string.Empty,UnityEngine.GUIStyle.none))
				{
					menuid=1;
					audio.PlayOneShot(clickClip);
				}
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(505,552,136,38),string.Empty,UnityEngine.GUIStyle.none))
				{
					menuid=5;
					resetClicks=0;
					audio.PlayOneShot(clickClip);
				}
				
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(355,552,136,38),string.Empty,UnityEngine.GUIStyle.none))
				{
					menuid=4;
					audio.PlayOneShot(clickClip);
				}
				
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(655,552,136,38),string.Empty,UnityEngine.GUIStyle.none))
				{
                    UnityEngine.Application.Quit();
					audio.PlayOneShot(clickClip);
				}
			}
			
			
			
			//Game Options
			else if (menuid==5)
			{
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(13,552,135,37),string.Empty,UnityEngine.GUIStyle.none))
				{
					// The reset needs two clicks on one visit to the screen. The second click
					// wipes money and unlocks and quits.
					if (resetClicks==1)
					{
						UnityEngine.PlayerPrefs.SetInt("money",0);
                        UnityEngine.PlayerPrefs.SetString("unlocks",string.Empty);
						audio.PlayOneShot(errorClip);
						currentPointCount=0;
						UnityEngine.Application.Quit();
						resetClicks=0;
					}
					resetClicks+=1;
				}
				
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(654,553,135,36),string.Empty,UnityEngine.GUIStyle.none))
				{
					menuid=3;
					audio.PlayOneShot(clickClip);
				}
				
				UnityEngine.GUI.Box(new UnityEngine.Rect(710,0,90,32),versionString);
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(230,136,135,37),string.Empty,UnityEngine.GUIStyle.none))
				{
					// The five buttons, top to bottom, pick quality levels 0, 2, 3, 4 and 5. Level
					// 1 is not offered.
					UnityEngine.QualitySettings.SetQualityLevel(0);
					audio.PlayOneShot(clickClip);
				}
				
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(230,187,135,37),string.Empty,UnityEngine.GUIStyle.none))
				{
					UnityEngine.QualitySettings.SetQualityLevel(2);
					audio.PlayOneShot(clickClip);
				}
				
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(230,242,135,37),string.Empty,UnityEngine.GUIStyle.none))
				{
					UnityEngine.QualitySettings.SetQualityLevel(3);
					audio.PlayOneShot(clickClip);
				}
				
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(230,293,135,37),string.Empty,UnityEngine.GUIStyle.none))
				{
					UnityEngine.QualitySettings.SetQualityLevel(4);
					audio.PlayOneShot(clickClip);
				}

                if (UnityEngine.GUI.Button(new UnityEngine.Rect(230,347,135,37),string.Empty,UnityEngine.GUIStyle.none))
                {
                    UnityEngine.QualitySettings.SetQualityLevel(5);
                    audio.PlayOneShot(clickClip);
                }

                // Each tick image is drawn first, and an invisible button of the same rectangle is
                // laid over it to catch clicks.
                UnityEngine.Rect rectMusic=new UnityEngine.Rect(130,274,19,19);
                UnityEngine.Rect rectHUDMap=new UnityEngine.Rect(131,335,19,19);

                if (musicOn)
                {
                   UnityEngine.GUI.DrawTexture(rectMusic,tickImage,UnityEngine.ScaleMode.StretchToFill);
                }
				
                if (hudmapOn)
                {
                   UnityEngine.GUI.DrawTexture(rectHUDMap,tickImage,UnityEngine.ScaleMode.StretchToFill);
                }

                // The music toggle stores only 1 or 0, matching what Start reads. Music already
                // playing is not stopped here, and Start reads the flag on the next menu load.
                if (UnityEngine.GUI.Button(rectMusic,string.Empty,UnityEngine.GUIStyle.none))
                {
                    if (musicOn==true)
                    {
                        musicOn=false;
                    }
                    else
                    {
                        musicOn=true;
                    }

                    if (!musicOn)
                    {
                        UnityEngine.PlayerPrefs.SetInt("music",0);
                    }

                    if (musicOn)
                    {
                        UnityEngine.PlayerPrefs.SetInt("music",1);
                    }

                    audio.PlayOneShot(clickClip);
                }

                // The HUD map toggle stores 1 or 0 in the hudmap key, matching what Start reads.
                if (UnityEngine.GUI.Button(rectHUDMap,string.Empty,UnityEngine.GUIStyle.none))
                {
                    if (hudmapOn==true)
                    {
                        hudmapOn=false;
                    }
                    else
                    {
                        hudmapOn=true;
                    }

                    if (!hudmapOn)
                    {
                        UnityEngine.PlayerPrefs.SetInt("hudmap",0);
                    }

                    if (hudmapOn)
                    {
                        UnityEngine.PlayerPrefs.SetInt("hudmap",1);
                    }

                    audio.PlayOneShot(clickClip);
                }


			}
			
			
			
			else if (menuid==4)
			{
				// Credits switch label alignment to centered, and the back button restores
				// upper-left for the other screens.
				UnityEngine.GUI.skin.label.alignment=UnityEngine.TextAnchor.MiddleCenter;
                UnityEngine.GUI.skin.label.fontSize=12;
				UnityEngine.GUI.Label(new UnityEngine.Rect(0,59,652,541),"[PROJECT LEAD]\nlead_dev01\n\n[PROGRAMMING]\nlead_dev01\nbuilder_x\n\n[TRACK DESIGN]\nbuilder_x\nlead_dev01\n\n[VEHICLE DESIGN]\nbuilder_x\nlead_dev01\n\n[MODELING]\nbuilder_x\nlead_dev01\nmodeler_q\n\n[GRAPHICS DESIGN]\nbuilder_x\nartist_k\nlead_dev01\nartist_m\n\n[MUSIC]\ncomposer_a (menu)\ncomposer_b (race)\n\n[MAC TESTING]\ntester_mac1\ntester_mac2\n\n[FEEDBACK & TESTING]\ntester_p");
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(654,553,135,36),string.Empty,UnityEngine.GUIStyle.none))
				{
					menuid=3;
					audio.PlayOneShot(clickClip);
					UnityEngine.GUI.skin.label.alignment=UnityEngine.TextAnchor.UpperLeft;
				}
			}
		}
		// The console is drawn after the menu so it sits on top. Box alignment is switched only
		// for the console box and set back to centered afterwards.
		if (showConsole)
		{
            UnityEngine.GUI.skin.box.alignment=UnityEngine.TextAnchor.UpperLeft;
			UnityEngine.GUI.Box(new UnityEngine.Rect(0,0,800,300),consoleString);
			consoleInput=UnityEngine.GUI.TextField(new UnityEngine.Rect(0,300,800,24),consoleInput);
			// Return can show up in more than one event per key press. Clearing the input after
			// the first parse makes later events see an empty string and skip, so a command runs
			// once.
			if (UnityEngine.Event.current.keyCode==UnityEngine.KeyCode.Return)
			{
				if (consoleInput.Length>0)
				{
                    ParseConsole(consoleInput);
					consoleInput=string.Empty;
				}
			}
            UnityEngine.GUI.skin.box.alignment=UnityEngine.TextAnchor.MiddleCenter;
		}

	}
}
