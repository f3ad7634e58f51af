/*
 * Holds the game's shared static settings and builds scenes from data files on disk. Every loader
 * builds its paths from dataPath, so GetDataPath has to run before any load. Track data comes from
 * a .lev file read through INIFile, which keeps one shared read path; each reader sets that path
 * before it reads any values. LoadVehicle assembles a car from a folder of text files (parameters,
 * wheels, collision) plus model and sound files. LoadTrack places sprites, ambient sounds, models,
 * boundary colliders, an optional HUD map and powerups, and counts each placed item in
 * trackProgress.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;

public class Globals : MonoBehaviour 
{
    public static string track = string.Empty;
    /// <summary>
    /// Default race key; no shown code reads it.
    /// </summary>
    public static string race = "circuit0";
    public static string vehicle = string.Empty;
    /// <summary>
    /// Default time-of-day key. GetTrackLight takes its own tod argument, so callers that want this
    /// value must pass it in.
    /// </summary>
    public static string tod = "day";
    /// <summary>
    /// Root folder for every data lookup below. It stays empty until GetDataPath runs, and until
    /// then the relative paths built from it start with "/".
    /// </summary>
    public static string dataPath = string.Empty;

    public static bool gravshift = false;

    public static bool firstStart = true;

    public static int physicsMode = 1;

    /// <summary>
    /// Count of items placed so far by LoadTrack. It is reset to zero at the start of each
    /// LoadTrack call and increased once per sprite, ambient sound, model, boundary and powerup.
    /// </summary>
    public static int trackProgress = 0;

    public static bool MULTIPLAYER;
    #region externalfuncs
    /// <summary>
    /// Parses the first three comma-separated fields as x, y and z with no adjustment, so "1,2,3"
    /// gives (1,2,3). Any extra fields are ignored, and fewer than three fields throws an
    /// IndexOutOfRangeException. Convert.ToSingle follows the current culture's number format, so
    /// the decimal separator in the data must match it.
    /// </summary>
    public static Vector3 Vector3FromStringReal(string settings)
    {
        string data = settings;

        float xvalue = Convert.ToSingle(data.Split(",".ToCharArray())[0]);
        float yvalue = Convert.ToSingle(data.Split(",".ToCharArray())[1]);
        float zvalue = Convert.ToSingle(data.Split(",".ToCharArray())[2]);

        Vector3 inversev3 = new Vector3(xvalue, yvalue, zvalue);
        return inversev3;
    }
    /// <summary>
    /// Same parsing as Vector3FromStringReal, but 0.75 is added to y. For example, "1,2,3" gives
    /// (1, 2.75, 3). Every hub position, collision box centre and powerup trigger size that goes
    /// through this method is raised or enlarged by that amount.
    /// </summary>
    public static Vector3 Vector3FromString(string settings)
    {
        string data = settings;

        float xvalue = Convert.ToSingle(data.Split(",".ToCharArray())[0]);
        float yvalue = Convert.ToSingle(data.Split(",".ToCharArray())[1]);
        float zvalue = Convert.ToSingle(data.Split(",".ToCharArray())[2]);

        Vector3 inversev3 = new Vector3(xvalue, yvalue + 0.75f, zvalue);
        return inversev3;
    }
    /// <summary>
    /// Builds a new material on each call. Both friction values are 0.1 and bounciness is zero.
    /// With the Minimum combine mode, a contact uses the lower of the two colliders' values, so
    /// anything touching this material gets friction of at most 0.1 and no bounce.
    /// </summary>
    public static PhysicMaterial getTrackMat()
    {
        PhysicMaterial physMat = new PhysicMaterial();
        physMat.dynamicFriction = 0.1f;
        physMat.staticFriction = 0.1f;
        physMat.bounciness = 0;
        physMat.frictionCombine = PhysicMaterialCombine.Minimum;
        physMat.bounceCombine = PhysicMaterialCombine.Minimum;
        physMat.frictionDirection2 = new Vector3(0, 0, 0);
        physMat.dynamicFriction2 = 0;
        physMat.staticFriction2 = 0;
        return physMat;
    }

    /// <summary>
    /// Drops a sphere at each point of a path so it can be seen in the scene. The spheres are named
    /// from PathDebug1 upward, in array order.
    /// </summary>
    public static void DebugVec3Path(Vector3[] path)
    {
        int i = 1;
        foreach (Vector3 point in path)
        {
            GameObject myFin = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            myFin.name = "PathDebug" + i;
            myFin.transform.position = point;
            i++;
        }
    }

    /// <summary>
    /// Points INIFile at trackname/trackname.lev under dataPath and reads the Lighting key named by
    /// tod. The value is parsed as an unadjusted vector, so a missing key ends in a parse
    /// exception.
    /// </summary>
    public static Vector3 GetTrackLight(string trackname, string tod)
    {
        INIFile.SetReadPath(dataPath + "/levels/" + trackname + "/" + trackname + ".lev");
        return Globals.Vector3FromStringReal(INIFile.IniReadValue("Lighting", tod));
    }

    /// <summary>
    /// Reads StartPositions/Count, then the keys "1" through Count, and keeps the first three
    /// fields of each entry as a position. A count of 0 returns an empty array. Count is parsed
    /// with ToInt16, so values above 32767 throw.
    /// </summary>
    public static Vector3[] GetTrackStartPositions(string trackname)
    {
        INIFile.SetReadPath(dataPath + "/levels/" + trackname + "/" + trackname + ".lev");
        int nStarts = System.Convert.ToInt16(INIFile.IniReadValue("StartPositions", "Count"));

        List<Vector3> positions = new List<Vector3>();

        for (int i = 1; i <= nStarts; ++i)
        {
            string toParse = INIFile.IniReadValue("StartPositions", "" + i);
            positions.Add(Globals.Vector3FromStringReal(toParse));
        }

        return positions.ToArray();
    }

    /// <summary>
    /// Walks the same StartPositions entries as GetTrackStartPositions but returns field 3 (the
    /// fourth field) of each one. Every entry must therefore have at least four fields, and index i
    /// of this array pairs with index i of the positions array.
    /// </summary>
    public static float[] GetTrackStartRotations(string trackname)
    {
        INIFile.SetReadPath(dataPath + "/levels/" + trackname + "/" + trackname + ".lev");
        int nStarts = System.Convert.ToInt16(INIFile.IniReadValue("StartPositions", "Count"));

        List<float> rotations = new List<float>();

        for (int i = 1; i <= nStarts; ++i)
        {
            string toParse = INIFile.IniReadValue("StartPositions", "" + i);
            rotations.Add(System.Convert.ToSingle(toParse.Split(",".ToCharArray())[3]));
        }

        return rotations.ToArray();
    }

    /// <summary>
    /// Sets dataPath from the platform: a fixed folder on Android, and the process's current
    /// working directory everywhere else. It must run before anything that builds paths from
    /// dataPath.
    /// </summary>
    public static void GetDataPath()
    {
        //Get the path
        if (Application.platform == RuntimePlatform.Android)
        {
            Globals.dataPath = "///////mt/extSdCard/MicroCarRacing/";
        }
        else
        {
            Globals.dataPath = Directory.GetCurrentDirectory();
        }

    }

	public static AudioClip LoadAudioFile(string audname, bool soundIs3d = true)
	{
        FileInfo file = new FileInfo(audname);

        string path = file.FullName;

        WWW www = new WWW("file://" + path);
        Debug.Log("Loading from " + path);
        // Wait until the file is fully loaded
        while (!www.isDone) {
            System.Threading.Thread.Sleep(1);
        }

        return www.audioClip;
	}

    /// <summary>
    /// Reads one point per line with no y offset. An empty line or a line with fewer than three
    /// fields throws, and the order of lines becomes the order of the path.
    /// </summary>
    public static Vector3[] pathFromFile(string file)
    {
        List<Vector3> path = new List<Vector3>();

        foreach (string point in File.ReadAllLines(file))
        {
            path.Add(Vector3FromStringReal(point));
        }

        return path.ToArray();
    }

    /// <summary>
    /// Expects at least 19 comma-separated fields. Fields 0-2 are mass, radius and suspension
    /// distance; 3-5 are the centre; 6-8 are the spring, damper and target position; 9-13 are the
    /// forward friction curve; 14-18 are the sideways curve. Fewer fields throws before the
    /// friction curves are written back, which leaves wc partly updated.
    /// </summary>
    public static void WheelColliderFromString(string settings, ref WheelCollider wc)
    {
        string[] vals = settings.Split(",".ToCharArray());

        wc.mass = Convert.ToSingle(vals[0]);
        wc.radius = Convert.ToSingle(vals[1]);
        wc.suspensionDistance = Convert.ToSingle(vals[2]);

        float centerX = Convert.ToSingle(vals[3]);
        float centerY = Convert.ToSingle(vals[4]);
        float centerZ = Convert.ToSingle(vals[5]);

        Vector3 center = new Vector3(centerX, centerY, centerZ);

        wc.center = center;

        JointSpring suspSpring = new JointSpring();
        suspSpring.spring = Convert.ToSingle(vals[6]);
        suspSpring.damper = Convert.ToSingle(vals[7]);
        suspSpring.targetPosition = Convert.ToSingle(vals[8]);

        wc.suspensionSpring = suspSpring;

        WheelFrictionCurve fricf = new WheelFrictionCurve();
        WheelFrictionCurve frics = new WheelFrictionCurve();

        fricf.extremumSlip = Convert.ToSingle(vals[9]);
        fricf.extremumValue = Convert.ToSingle(vals[10]);
        fricf.asymptoteSlip = Convert.ToSingle(vals[11]);
        fricf.asymptoteValue = Convert.ToSingle(vals[12]);
        fricf.stiffness = Convert.ToSingle(vals[13]);


        frics.extremumSlip = Convert.ToSingle(vals[14]);
        frics.extremumValue = Convert.ToSingle(vals[15]);
        frics.asymptoteSlip = Convert.ToSingle(vals[16]);
        frics.asymptoteValue = Convert.ToSingle(vals[17]);
        frics.stiffness = Convert.ToSingle(vals[18]);

        wc.sidewaysFriction = frics;
        wc.forwardFriction = fricf;


    }

    /// <summary>
    /// Field 0 is a name and is skipped here. Fields 1-3 are the position, 4-6 are Euler angles in
    /// degrees, and 7-9 are the scale. When the string has four or fewer fields, the rotation stays
    /// at zero and the scale at one. The position and rotation are set in world space, and the
    /// scale in local space.
    /// </summary>
    public static void SetupTransformFromString(string transformString, ref Transform t)
    {
        string[] vals = transformString.Split(",".ToCharArray());

        float posX = Convert.ToSingle(vals[1]);
        float posY = Convert.ToSingle(vals[2]);
        float posZ = Convert.ToSingle(vals[3]);

        float rotfX = 0;
        float rotfY = 0;
        float rotfZ = 0;

        float scaleX = 1;
        float scaleY = 1;
        float scaleZ = 1;

        // Taken whenever the string has more than four fields. With exactly five or six fields,
        // the read of index 6 throws.
        if (vals.Length > 4 || vals.Length == 7)
        {
            rotfX = Convert.ToSingle(vals[4]);
            rotfY = Convert.ToSingle(vals[5]);
            rotfZ = Convert.ToSingle(vals[6]);
        }
        // Taken whenever the string has more than seven fields, and reads fields 7-9 as the scale.
        if (vals.Length > 7 || vals.Length == 10)
        {
            scaleX = Convert.ToSingle(vals[7]);
            scaleY = Convert.ToSingle(vals[8]);
            scaleZ = Convert.ToSingle(vals[9]);
        }

        t.position = new Vector3(posX, posY, posZ);
        t.rotation = Quaternion.Euler(rotfX, rotfY, rotfZ);
        t.localScale = new Vector3(scaleX, scaleY, scaleZ);
    }

    #endregion
  

    /// <summary>
    /// A plain data record for one track. It is not filled in anywhere in this file.
    /// </summary>
    public struct TrackInfo
    {
        public string name;
        public string description;
        public string internalName;
        public Texture2D preview;
        public int pointsCost;
        public RaceInfo[] races;
        public string[] raceTypeCache;
    }

    public struct VehicleInfo
    {
        public string name;
        public string description;
        public string internalName;
        public Texture2D preview;
        public int pointsCost;
    }

    /// <summary>
    /// A plain data record for one race. It is not filled in anywhere in this file.
    /// </summary>
    public struct RaceInfo
    {
        public string raceName;
        public string internalName;
        public string raceType;
        public int reward;
        public string raceDesc;
        public string additionalInfo;
        public int nLaps;
    }

    /// <summary>
    /// Builds a complete car under dataPath/vehicles/vehicleName from name.tml, wheel.tml,
    /// parameters.txt, wheels.txt, collision.txt and engine.wav, plus the shared audio/skid.wav. A
    /// missing file throws out of the method partway through, and the objects created so far are
    /// left in the scene.
    /// </summary>
    public static GameObject LoadVehicle(string vehicleName, bool ai = false)
    {
        string name = vehicleName;

        string path = dataPath + "/vehicles/" + vehicleName;
        GameObject vehicle = new GameObject(name);

        GameObject body = tmdl_load.LoadTML(path + "/" + name + ".tml");
        GameObject wheelModel = tmdl_load.LoadTML(path + "/wheel.tml");

        // The root stays inactive while components are added and configured. It is switched on
        // near the end, once CarController has its wheels and AwakePublic has run.
        vehicle.SetActive(false);

        vehicle.AddComponent<Rigidbody>();
        Rigidbody rb = vehicle.GetComponent<Rigidbody>();

        body.transform.parent = vehicle.transform;
        wheelModel.transform.parent = vehicle.transform;

        Vector3 com_adjust = Vector3.zero;

        // Vector3FromString adds 0.75 to y, so the body lands at (0, 0.75, 0) rather than at the
        // origin.
        body.transform.position = Globals.Vector3FromString("0,0,0");

        GameObject fl = new GameObject("WheelHubFL");
        GameObject fr = new GameObject("WheelHubFR");
        GameObject bl = new GameObject("WheelHubBL");
        GameObject br = new GameObject("WheelHubBR");

        fl.transform.parent = vehicle.transform;
        fr.transform.parent = vehicle.transform;
        bl.transform.parent = vehicle.transform;
        br.transform.parent = vehicle.transform;

        fl.AddComponent<WheelCollider>();
        fr.AddComponent<WheelCollider>();
        bl.AddComponent<WheelCollider>();
        br.AddComponent<WheelCollider>();

        // Only three copies are made here. The loaded wheelModel itself serves as the fourth
        // visual wheel.
        GameObject wmfl = (GameObject)GameObject.Instantiate(wheelModel);
        GameObject wmfr = (GameObject)GameObject.Instantiate(wheelModel);
        GameObject wmbl = (GameObject)GameObject.Instantiate(wheelModel);

        // A scale of -1 on x and z mirrors these copies, which turns them round to face the other
        // side of the car.
        wmfl.transform.localScale = new Vector3(-1, 1, -1);
        wmbl.transform.localScale = new Vector3(-1, 1, -1);

        wmfl.transform.parent = vehicle.transform;
        wmfr.transform.parent = vehicle.transform;
        wmbl.transform.parent = vehicle.transform;

        List<Wheel> wheels = new List<Wheel>();

        vehicle.AddComponent<CarController>();
        CarController cc = vehicle.GetComponent<CarController>();
        cc.advanced = new CarController.Advanced();

        // Bulk handle config

        string[] configContent = File.ReadAllLines(path + "/parameters.txt");

        // Each line is split on '=' into key and value. A line without '=' throws, including a
        // blank line. Unknown keys are ignored, and when a key appears twice the later line wins.
        // Keys that never appear leave the component defaults untouched.
        foreach (string parameter in configContent)
        {
            string value = parameter.Split(("=").ToCharArray())[1];
            string name2 = parameter.Split(("=").ToCharArray())[0];

            if (name2 == "mass")
                rb.mass = Convert.ToSingle(value);

            if (name2 == "drag")
                rb.drag = Convert.ToSingle(value);

            if (name2 == "angular_drag")
                rb.angularDrag = Convert.ToSingle(value);

            if (name2 == "steer_response_speed")
                cc.steeringResponseSpeed = Convert.ToSingle(value);

            if (name2 == "max_steer_angle")
                cc.maxSteerAngle = Convert.ToSingle(value);

            if (name2 == "max_speed_steer_angle")
                cc.maxSpeedSteerAngle = Convert.ToSingle(value);

            if (name2 == "max_speed_steer_response")
                cc.maxSpeedSteerResponse = Convert.ToSingle(value);

            if (name2 == "max_speed")
                cc.maxSpeed = Convert.ToSingle(value);

            if (name2 == "max_torque")
                cc.maxTorque = Convert.ToSingle(value);

            if (name2 == "min_torque")
                cc.minTorque = Convert.ToSingle(value);

            if (name2 == "brake_power")
                cc.brakePower = Convert.ToSingle(value);

            // Only the vertical offset is configurable. For example, com_adjust=-0.3 gives a
            // centre of mass at (0,-0.3,0). The value is held until after activation, when it is
            // applied to the Rigidbody.
            if (name2 == "com_adjust")
                com_adjust = new Vector3(0, Convert.ToSingle(value), 0);


            // advanced

            if (name2 == "burnout_slip_effect")
                cc.advanced.burnoutSlipEffect = Convert.ToSingle(value);


            if (name2 == "burnout_tendency")
                cc.advanced.burnoutTendency = Convert.ToSingle(value);

            if (name2 == "spinout_slip_effect")
                cc.advanced.spinoutSlipEffect = Convert.ToSingle(value);

            if (name2 == "side_slide_effect")
                cc.advanced.sideSlideEffect = Convert.ToSingle(value);

            if (name2 == "downforce")
                cc.advanced.downForce = Convert.ToSingle(value);

            if (name2 == "num_gears")
                cc.advanced.numGears = Convert.ToInt32(value);

            if (name2 == "gear_distribution_bias")
                cc.advanced.gearDistributionBias = Convert.ToSingle(value);

            if (name2 == "steering_correction")
                cc.advanced.steeringCorrection = Convert.ToSingle(value);

            if (name2 == "opposite_lock_steering_correction")
                cc.advanced.oppositeLockSteeringCorrection = Convert.ToSingle(value);

            if (name2 == "reversing_speed_factor")
                cc.advanced.reversingSpeedFactor = Convert.ToSingle(value);

            if (name2 == "skid_gear_lock_factor")
                cc.advanced.skidGearLockFactor = Convert.ToSingle(value);

            if (name2 == "accel_change_smoothing")
                cc.advanced.accelChangeSmoothing = Convert.ToSingle(value);

            if (name2 == "gear_factor_smoothing")
                cc.advanced.gearFactorSmoothing = Convert.ToSingle(value);

            if (name2 == "rev_range_boundary")
                cc.advanced.revRangeBoundary = Convert.ToSingle(value);
        }

        // Only physicsMode 0 keeps the car's direction while it is airborne. Mode 1 and any other
        // value turn that off.
        if (Globals.physicsMode == 1) // arcade mode
        {
            cc.preserveDirectionWhileInAir = false;
        }
        else if (Globals.physicsMode == 0) // simulation mode
        {
            cc.preserveDirectionWhileInAir = true;
        }
        else
        {
            cc.preserveDirectionWhileInAir = false;
        }

        // Set when any bl2 or br2 line is seen. When it stays false, the extra hubs and their
        // wheel models created below are destroyed after the loop.
        bool hasBB = false;

        GameObject bb = new GameObject("WheelHubBL2");
        GameObject br2 = new GameObject("WheelHubBR2");

        GameObject wmbb = (GameObject)GameObject.Instantiate(wheelModel);
        GameObject wmbr = (GameObject)GameObject.Instantiate(wheelModel);
        // Lines are handled in file order. For the extra rear wheels, the WheelCollider is added
        // only by the *_wheelhub line, so that line has to come before the matching *_parameters
        // line; otherwise GetComponent returns nothing to configure.
        foreach (string parameter in File.ReadAllLines(path + "/wheels.txt"))
        {
            // As in parameters.txt, every line needs an '=', or this index throws.
            string value = parameter.Split(("=").ToCharArray())[1];

            // handle positions
            if (parameter.StartsWith("bl2_wheelhub="))
            {
                bb.transform.parent = vehicle.transform;
                hasBB = true;
                bb.AddComponent<WheelCollider>();
                bb.transform.position = Globals.Vector3FromString(value);
                wmbb.transform.parent = vehicle.transform;
                wmbb.transform.position = bb.transform.position;
            }

            if (parameter.StartsWith("br2_wheelhub="))
            {
                br2.transform.parent = vehicle.transform;
                br2.AddComponent<WheelCollider>();
                hasBB = true;
                wmbr.transform.parent = vehicle.transform;
                br2.transform.position = Globals.Vector3FromString(value);
                wmbr.transform.position = br2.transform.position;
                wmbr.transform.localScale = new Vector3(-1, 1, -1);
            }

            if (parameter.StartsWith("fl_wheelhub="))
            {
                fl.transform.position = Globals.Vector3FromString(value);
                wheelModel.transform.position = fl.transform.position;
            }

            if (parameter.StartsWith("fr_wheelhub="))
            {
                fr.transform.position = Globals.Vector3FromString(value);
                wmfl.transform.position = fr.transform.position;
            }

            if (parameter.StartsWith("fr_wheelhub="))
            {
                fr.transform.position = Globals.Vector3FromString(value);
                wmfl.transform.position = fr.transform.position;
            }

            if (parameter.StartsWith("bl_wheelhub="))
            {
                bl.transform.position = Globals.Vector3FromString(value);
                wmfr.transform.position = bl.transform.position;
            }

            if (parameter.StartsWith("br_wheelhub="))
            {
                br.transform.position = Globals.Vector3FromString(value);
                wmbl.transform.position = br.transform.position;
            }




            // handle wheel parameters
            if (parameter.StartsWith("fl_parameters"))
            {
                WheelCollider wc = fl.GetComponent<WheelCollider>();
                Globals.WheelColliderFromString(value, ref wc);

                fl.AddComponent<Wheel>();
                fl.GetComponent<Wheel>().powered = Convert.ToBoolean(parameter.Split(",".ToCharArray())[20]);
                fl.GetComponent<Wheel>().steerable = Convert.ToBoolean(parameter.Split(",".ToCharArray())[19]);
                fl.GetComponent<Wheel>().slideThreshold = Convert.ToSingle(parameter.Split(",".ToCharArray())[22]);
                fl.GetComponent<Wheel>().particleRate = Convert.ToSingle(parameter.Split(",".ToCharArray())[21]);
                fl.GetComponent<Wheel>().wheelModel = wheelModel.transform;
                // StartPublic runs only after all the fields above are set, so the wheel starts up
                // from the configured values.
                fl.GetComponent<Wheel>().StartPublic();

                // A wheel enters the list only when its parameters line is present. The order of
                // the list follows the order of the lines in wheels.txt.
                wheels.Add(fl.GetComponent<Wheel>());
            }
            if (parameter.StartsWith("br2_parameters"))
            {
                hasBB = true;
                WheelCollider wc = br2.GetComponent<WheelCollider>();
                Globals.WheelColliderFromString(value, ref wc);

                br2.AddComponent<Wheel>();
                br2.GetComponent<Wheel>().powered = Convert.ToBoolean(parameter.Split(",".ToCharArray())[20]);
                br2.GetComponent<Wheel>().steerable = Convert.ToBoolean(parameter.Split(",".ToCharArray())[19]);
                br2.GetComponent<Wheel>().slideThreshold = Convert.ToSingle(parameter.Split(",".ToCharArray())[22]);
                br2.GetComponent<Wheel>().particleRate = Convert.ToSingle(parameter.Split(",".ToCharArray())[21]);
                br2.GetComponent<Wheel>().wheelModel = wmbr.transform;
                br2.GetComponent<Wheel>().StartPublic();

                wheels.Add(br2.GetComponent<Wheel>());
            }
            if (parameter.StartsWith("bl2_parameters"))
            {
                hasBB = true;
                WheelCollider wc = bb.GetComponent<WheelCollider>();
                Globals.WheelColliderFromString(value, ref wc);

                bb.AddComponent<Wheel>();
                bb.GetComponent<Wheel>().powered = Convert.ToBoolean(parameter.Split(",".ToCharArray())[20]);
                bb.GetComponent<Wheel>().steerable = Convert.ToBoolean(parameter.Split(",".ToCharArray())[19]);
                bb.GetComponent<Wheel>().slideThreshold = Convert.ToSingle(parameter.Split(",".ToCharArray())[22]);
                bb.GetComponent<Wheel>().particleRate = Convert.ToSingle(parameter.Split(",".ToCharArray())[21]);
                bb.GetComponent<Wheel>().wheelModel = wmbb.transform;
                bb.GetComponent<Wheel>().StartPublic();

                wheels.Add(bb.GetComponent<Wheel>());
            }


            if (parameter.StartsWith("fr_parameters"))
            {
                WheelCollider wc = fr.GetComponent<WheelCollider>();
                Globals.WheelColliderFromString(value, ref wc);

                fr.AddComponent<Wheel>();
                fr.GetComponent<Wheel>().powered = Convert.ToBoolean(parameter.Split(",".ToCharArray())[20]);
                fr.GetComponent<Wheel>().steerable = Convert.ToBoolean(parameter.Split(",".ToCharArray())[19]);
                fr.GetComponent<Wheel>().slideThreshold = Convert.ToSingle(parameter.Split(",".ToCharArray())[22]);
                fr.GetComponent<Wheel>().particleRate = Convert.ToSingle(parameter.Split(",".ToCharArray())[21]);
                fr.GetComponent<Wheel>().wheelModel = wmfl.transform;
                fr.GetComponent<Wheel>().StartPublic();

                wheels.Add(fr.GetComponent<Wheel>());
            }
            if (parameter.StartsWith("bl_parameters"))
            {
                WheelCollider wc = bl.GetComponent<WheelCollider>();
                Globals.WheelColliderFromString(value, ref wc);

                bl.AddComponent<Wheel>();
                bl.GetComponent<Wheel>().powered = Convert.ToBoolean(parameter.Split(",".ToCharArray())[20]);
                bl.GetComponent<Wheel>().steerable = Convert.ToBoolean(parameter.Split(",".ToCharArray())[19]);
                bl.GetComponent<Wheel>().slideThreshold = Convert.ToSingle(parameter.Split(",".ToCharArray())[22]);
                bl.GetComponent<Wheel>().particleRate = Convert.ToSingle(parameter.Split(",".ToCharArray())[21]);
                bl.GetComponent<Wheel>().wheelModel = wmfr.transform;
                bl.GetComponent<Wheel>().StartPublic();

                wheels.Add(bl.GetComponent<Wheel>());
            }
            if (parameter.StartsWith("br_parameters"))
            {
                WheelCollider wc = br.GetComponent<WheelCollider>();
                Globals.WheelColliderFromString(value, ref wc);

                br.AddComponent<Wheel>();
                br.GetComponent<Wheel>().powered = Convert.ToBoolean(parameter.Split(",".ToCharArray())[20]);
                br.GetComponent<Wheel>().steerable = Convert.ToBoolean(parameter.Split(",".ToCharArray())[19]);
                br.GetComponent<Wheel>().slideThreshold = Convert.ToSingle(parameter.Split(",".ToCharArray())[22]);
                br.GetComponent<Wheel>().particleRate = Convert.ToSingle(parameter.Split(",".ToCharArray())[21]);
                br.GetComponent<Wheel>().wheelModel = wmbl.transform;
                br.GetComponent<Wheel>().StartPublic();

                wheels.Add(br.GetComponent<Wheel>());
            }
        }

        if (!hasBB)
        {
            GameObject.Destroy(bb);
            GameObject.Destroy(br2);
            GameObject.Destroy(wmbb);
            GameObject.Destroy(wmbr);

        }

        // The wheels must be assigned before AwakePublic, which runs next with the array already
        // in place.
        cc.wheels = wheels.ToArray();

        vehicle.AddComponent<CarUserControl>();

        if (ai)
        {
        }

        cc.AwakePublic();

        rb.interpolation = RigidbodyInterpolation.Interpolate;
        rb.collisionDetectionMode = CollisionDetectionMode.Continuous;

        vehicle.AddComponent<AudioSource>();
		// The clip is loaded synchronously by LoadAudioFile. Playback starts at pitch 0, so it
		// stays silent until something raises the pitch.
		vehicle.GetComponent<AudioSource>().clip = LoadAudioFile(path + "/engine.wav");
        vehicle.GetComponent<AudioSource>().pitch = 0;
        vehicle.GetComponent<AudioSource>().Play();
        vehicle.GetComponent<AudioSource>().loop = true;
        vehicle.GetComponent<AudioSource>().maxDistance = 40;
        vehicle.GetComponent<AudioSource>().minDistance = 25;

        // MicroCarAudio is given the engine source and the controller here. The skid source is
        // attached below, once it has been created.
        vehicle.AddComponent<MicroCarAudio>();
        vehicle.GetComponent<MicroCarAudio>().source = vehicle.GetComponent<AudioSource>();
        vehicle.GetComponent<MicroCarAudio>().controller = cc;

        // add skidding sound
        GameObject skidSource = new GameObject("Skid Source", new System.Type[] { typeof(AudioSource)});
        skidSource.transform.parent = vehicle.transform;
        // The skid loop is shared by all vehicles and comes from dataPath/audio rather than the
        // vehicle folder. It starts at volume 0.
        skidSource.GetComponent<AudioSource>().clip = LoadAudioFile(dataPath + "/audio/skid.wav");
        skidSource.GetComponent<AudioSource>().volume = 0;
        skidSource.GetComponent<AudioSource>().Play();
        skidSource.GetComponent<AudioSource>().loop = true;
        skidSource.GetComponent<AudioSource>().maxDistance = 45;
        skidSource.GetComponent<AudioSource>().minDistance = 20;

        vehicle.GetComponent<MicroCarAudio>().skidSource = skidSource.GetComponent<AudioSource>();

        vehicle.tag = "Vehicle";

        vehicle.SetActive(true);

        // Applied after activation. The inertia tensor and its rotation are captured here and
        // written back after the collision boxes are added, so adding those boxes does not change
        // the rotational inertia.
        rb.centerOfMass = com_adjust;
        Vector3 _inertiaTensor = rb.inertiaTensor;
        Quaternion _inertiaTensorRotation = rb.inertiaTensorRotation;

        // Each line describes one box as centre x,y,z followed by size x,y,z. For example,
        // "0,0.1,0,1,0.5,2" gives a centre of (0, 0.85, 0), because Vector3FromString adds 0.75 to
        // y, and a size of (1, 0.5, 2). An empty file adds no boxes.
        foreach (string parameter in File.ReadAllLines(path + "/collision.txt"))
        {
            GameObject collider = new GameObject("Collider From File");
            collider.tag = "Vehicle";
            collider.transform.parent = vehicle.transform;
            collider.AddComponent<BoxCollider>();
            BoxCollider boxCol = collider.GetComponent<BoxCollider>();

            boxCol.center = Globals.Vector3FromString(parameter);

            float cx = Convert.ToSingle(parameter.Split(",".ToCharArray())[3]);
            float cy = Convert.ToSingle(parameter.Split(",".ToCharArray())[4]);
            float cz = Convert.ToSingle(parameter.Split(",".ToCharArray())[5]);

            boxCol.size = new Vector3(cx, cy, cz);
            // Each box gets its own low-friction material from getTrackMat, assigned both as an
            // instance and as the shared material.
            PhysicMaterial physMat = Globals.getTrackMat();
            boxCol.material = physMat;
            boxCol.sharedMaterial = physMat;

        }

        rb.inertiaTensor = _inertiaTensor;
        rb.inertiaTensorRotation = _inertiaTensorRotation;

        return vehicle;
    }


    /// <summary>
    /// Reads levels/trackName/trackName.lev section by section: Sprites, Ambient, Models,
    /// Boundaries, Hudmap and Powerups. Each counted section reads keys "1" through Count. A
    /// missing or unparsable Count throws, and whatever was placed before that point stays in the
    /// scene.
    /// </summary>
    public static void LoadTrack(string trackName)
    {
        string path = Globals.dataPath + "/levels/" + trackName;
        GameObject boundaries = new GameObject("Track Boundaries");
        GameObject terrain = new GameObject("Track");
        GameObject powerups = new GameObject("Powerups");
        trackProgress = 0;

        INIFile.SetReadPath(path + "/" + trackName + ".lev");
        int nSprites = System.Convert.ToInt32(INIFile.IniReadValue("Sprites", "Count"));

        // Each sprite entry is the name of an .mmf file followed by a transform string. The name
        // is the entry's field 0, which SetupTransformFromString skips.
        for (int i = 1; i <= nSprites; ++i)
        {
            string toParse = INIFile.IniReadValue("Sprites", "" + i);
            string sname = toParse.Split(",".ToCharArray())[0];
            GameObject shadow = mmf_load.LoadMMF(path + "/" + sname + ".mmf");
            // Uses the legacy renderer shortcut. The shader change is made on the shared material,
            // so it affects every object that uses that material.
            shadow.renderer.sharedMaterial.shader = Shader.Find("Transparent/Cutout/Diffuse");
            Transform t = shadow.transform;
            Globals.SetupTransformFromString(toParse, ref t);
            shadow.AddComponent<VSprite>();
            trackProgress++;
        }

        int nAudios = System.Convert.ToInt32(INIFile.IniReadValue("Ambient", "Count"));

        for (int i = 1; i <= nAudios; ++i)
        {
            // Fields are: file name (used as given, extension included), x, y, z, volume, pitch,
            // range and a loop flag. Fewer than eight fields throws.
            string toParse = INIFile.IniReadValue("Ambient", "" + i);
            string sname = toParse.Split(",".ToCharArray())[0];
            float x = System.Convert.ToSingle(toParse.Split(",".ToCharArray())[1]);
            float y = System.Convert.ToSingle(toParse.Split(",".ToCharArray())[2]);
            float z = System.Convert.ToSingle(toParse.Split(",".ToCharArray())[3]);
            float volume = System.Convert.ToSingle(toParse.Split(",".ToCharArray())[4]);
            float pitch = System.Convert.ToSingle(toParse.Split(",".ToCharArray())[5]);
            float range = System.Convert.ToSingle(toParse.Split(",".ToCharArray())[6]);
            bool loop = System.Convert.ToBoolean(toParse.Split(",".ToCharArray())[7]);

            GameObject newAudio = new GameObject("Ambient Sound : " + sname);
            newAudio.AddComponent<AudioSource>();
            AudioSource s = newAudio.GetComponent<AudioSource>();

            s.volume = volume;
            s.pitch = pitch;
            newAudio.transform.position = new Vector3(x, y, z);
            s.clip = Globals.LoadAudioFile(path + "/" + sname);
            s.loop = loop;
            // minDistance and maxDistance are both set to the range, which gives a single audible
            // range.
            s.maxDistance = range;
            s.minDistance = range;
            s.Play();
            trackProgress++;
        }

        int nModels = System.Convert.ToInt32(INIFile.IniReadValue("Models", "Count")); 

        for (int i = 1; i <= nModels; ++i)
        {
            string toParse = INIFile.IniReadValue("Models", "" + i);
            string sname = toParse.Split(",".ToCharArray())[0];
            GameObject terra;

            // A .tml model is preferred over an .mmf of the same name. If neither exists, an empty
            // object carrying only a MeshCollider stands in, so the collider access below still
            // finds one.
            if (File.Exists(path + "/" + sname + ".tml"))
            {
                terra = tmdl_load.LoadTML(path + "/" + sname + ".tml", true);
            }
            else if (File.Exists(path + "/" + sname + ".mmf"))
            {
                terra = mmf_load.LoadMMF(path + "/" + sname + ".mmf", true);
            }
            else
            {
                terra = new GameObject("NOMESHFOUND", new System.Type[] { typeof(MeshCollider) });
            }

            terra.tag = "Terrain";

            // Exactly eleven fields means field 10 is a tag that replaces "Terrain". With any
            // other field count the tag stays "Terrain".
            if (toParse.Split(",".ToCharArray()).Length == 11)
            {
                terra.tag = toParse.Split(",".ToCharArray())[10];
                if (terra.tag == "Dropped")
                {
                    GameObject.Destroy(terra.GetComponent<MeshCollider>());
                }
            }
            terra.GetComponent<MeshCollider>().smoothSphereCollisions = false; 
            terra.transform.parent = terrain.transform;
            terra.name = sname;
            Transform t = terra.transform;
            Globals.SetupTransformFromString(toParse, ref t);
            trackProgress++;
        }

        int nBounds = System.Convert.ToInt32(INIFile.IniReadValue("Boundaries", "Count"));

        for (int i = 1; i <= nBounds; ++i)
        {
            string toParse = INIFile.IniReadValue("Boundaries", "" + i);
            // Each boundary is a bare MeshCollider. The mesh is borrowed from a model file loaded
            // only for this purpose, and that model object is destroyed once the mesh has been
            // copied over.
            GameObject collider = new GameObject("Bound", new System.Type[] { typeof(MeshCollider)});
            collider.transform.parent = boundaries.transform;
            string cname = toParse.Split(",".ToCharArray())[0];
            GameObject colPoly;

            if (File.Exists(path + "/" + cname + ".tml"))
            {
                colPoly = tmdl_load.LoadTML(path + "/" + cname + ".tml", false, false);
            }
            else if (File.Exists(path + "/" + cname + ".mmf"))
            {
                colPoly = mmf_load.LoadMMF(path + "/" + cname + ".mmf", false, false);
            }
            else
            {
                colPoly = new GameObject("ERROR LOADING BOUND", new System.Type[] { typeof(MeshFilter) });
            }

            collider.GetComponent<MeshCollider>().sharedMesh = colPoly.GetComponent<MeshFilter>().sharedMesh;
            GameObject.Destroy(colPoly);
            // getTrackMat is called twice, which gives the collider two distinct material
            // instances.
            collider.GetComponent<MeshCollider>().material = Globals.getTrackMat();
            collider.GetComponent<MeshCollider>().sharedMaterial = Globals.getTrackMat();
            Transform t = collider.transform;
            Globals.SetupTransformFromString(toParse, ref t);
            trackProgress++;
        }

        // The HUD map is set up only when the level enables it and the menu toggle is on. The map
        // texture and its scale and offset values are then read and handed to a manager added to
        // the main camera.
        bool useMap = System.Convert.ToBoolean(INIFile.IniReadValue("Hudmap", "UseHudmap"));

        if (useMap && MicroCarMenu.hudmapOn)
        {

            Camera.main.gameObject.AddComponent<HUDMapManager>();
            HUDMapManager hmm = Camera.main.gameObject.GetComponent<HUDMapManager>();
            hmm.HUDMAPTEXTURE = DDSLoader.LoadDDS(path + "/hudmap.dds");

            float xScale = System.Convert.ToSingle(INIFile.IniReadValue("Hudmap", "XScale"));
            float yScale = System.Convert.ToSingle(INIFile.IniReadValue("Hudmap", "YScale"));
            float xOffset = System.Convert.ToSingle(INIFile.IniReadValue("Hudmap", "XOffset"));
            float yOffset = System.Convert.ToSingle(INIFile.IniReadValue("Hudmap", "YOffset"));
            float bScale = System.Convert.ToSingle(INIFile.IniReadValue("Hudmap", "BlipScale"));

            hmm.blipScale = bScale;
            hmm.xScale = xScale;
            hmm.yScale = yScale;
            hmm.xOffset = xOffset;
            hmm.yOffset = yOffset;
        }

        int nPowerups = System.Convert.ToInt32(INIFile.IniReadValue("Powerups", "Count"));

        // The read path is switched to each powerup's own .txt file later in the loop body. It has
        // to be set back to the .lev file at the start of every pass, or the next Powerups entry
        // would be read from the wrong file.
        for (int i = 1; i <= nPowerups; ++i)
        {
            INIFile.SetReadPath(path + "/" + trackName + ".lev");
            
            string toParse = INIFile.IniReadValue("Powerups", "" + i);
            string sname = toParse.Split(",".ToCharArray())[0];
            // Powerup models come from the shared dataPath/models folder, not from the track
            // folder.
            GameObject terra = tmdl_load.LoadTML(Globals.dataPath + "/models/" + sname + ".tml");
            terra.transform.parent = powerups.transform;
            terra.name = sname;
            // This name replaces the one set just above, so every powerup ends up named by its
            // index, for example "Powerup 3".
            terra.name = "Powerup " + i;
            Transform t = terra.transform;
            Globals.SetupTransformFromString(toParse, ref t);
            terra.AddComponent<BoxCollider>();
            terra.GetComponent<BoxCollider>().isTrigger = true;

            INIFile.SetReadPath(Globals.dataPath + "/models/" + sname + ".txt");

            // The trigger size goes through Vector3FromString, so its y is 0.75 larger than the
            // boundary value in the file.
            terra.GetComponent<BoxCollider>().size = Globals.Vector3FromString(INIFile.IniReadValue(sname, "boundary"));
            bool rot = System.Convert.ToBoolean(INIFile.IniReadValue(sname, "rotate"));
            if (rot)
            {
                terra.AddComponent<RotateObject>();
            }

            // Field 10 of the entry is required here, so every powerup entry needs at least eleven
            // fields.
            terra.tag = toParse.Split(",".ToCharArray())[10];
            trackProgress++;
        }
    }
}
