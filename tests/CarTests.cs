/*
 * Checks the controller of a buggy loaded with Globals.LoadVehicle inside a Session, driven either
 * by host commands such as axis and frames or by direct Move calls. Each Move counts as one 0.02 s
 * step, so steering and gear values can be traced step by step. Braking and reversing are read off
 * the wheel colliders' torques, and the TML and MMF loaders and level loading are checked against
 * small files written here.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CarTests
{
    static CarController Buggy() { return Globals.LoadVehicle("buggy").GetComponent<CarController>(); }

    static WheelCollider[] Colliders(CarController car) { return car.wheels.Select(w => w.GetComponent<WheelCollider>()).ToArray(); }

    static void Moves(CarController car, int n, float steer, float accel) { for (int i = 0; i < n; i++) car.Move(steer, accel); }

    [Fact]
    public void ThrottleRaisesSpeedGearAndRevsAndSteeringTurnsTheCar()
    {
        using var s = new Session();
        CarController car = Buggy();
        s.Run("axis Vertical 1", "frames 300");
        Assert.True(car.CurrentSpeed > 7f, "speed " + car.CurrentSpeed);
        Assert.True(car.GearNum >= 1 && car.RevsFactor > 0.1f && car.AccelInput == 1f);
        Assert.True(car.transform.position.z > 10f && car.transform.forward.z > 0.999f);
        s.Run("axis Horizontal 1", "frames 50");
        Assert.True(car.CurrentSteerAngle > 0f && car.transform.forward.x > 0.3f, "forward " + car.transform.forward);
        s.NoExceptions();
    }

    [Fact]
    public void SteeringEasesReturnsOpposesAndNarrowsWithSpeed()
    {
        using var s = new Session();
        CarController car = Buggy();
        car.Move(1, 0);  // 90 degrees a second for one 0.02 s step
        Assert.Equal(1.8f, car.CurrentSteerAngle, 3);
        // Only the first two colliders take the steer angle; the last two stay at zero.
        Assert.Equal(new[] { 1.8f, 1.8f, 0f, 0f }, Colliders(car).Select(c => (float)Math.Round(c.steerAngle, 3)));
        Moves(car, 30, 1, 0);
        // Thirty-one steps of 1.8 would reach 55.8, so the angle is held at a 30 degree limit.
        Assert.Equal(30f, car.CurrentSteerAngle, 3);
        car.Move(0, 0);  // back to centre at steeringCorrection (2) x response
        Assert.Equal(26.4f, car.CurrentSteerAngle, 3);
        car.Move(-1, 0); // against the angle at oppositeLockSteeringCorrection (4) x response
        // Centring took 2 x 1.8 = 3.6 off 30 for 26.4; steering against the angle takes 4 x 1.8 =
        // 7.2 off 26.4 for 19.2.
        Assert.Equal(19.2f, car.CurrentSteerAngle, 3);
        Moves(car, 30, 0, 0);
        car.rigidbody.velocity = car.transform.forward * car.maxSpeed;
        car.Move(1, 0);  // at maxSpeed: response x 0.5, limit 0.3 x 30
        Assert.Equal(0.9f, car.CurrentSteerAngle, 3);
        Moves(car, 30, 1, 0);
        // Thirty more steps of 0.9 would pass 9, so the narrowed limit holds the angle there.
        Assert.Equal(9f, car.CurrentSteerAngle, 3);
    }

    [Fact]
    public void ReverseInputBrakesAMovingCarThenReversesUpToTheReverseTopSpeed()
    {
        using var s = new Session();
        CarController car = Buggy();
        s.Run("axis Vertical 1", "frames 150", "axis Vertical -1", "frames 1");
        // One frame of reverse input after 150 frames of throttle is enough to cut the motor and
        // put full brakePower on every wheel.
        Assert.All(Colliders(car), c => Assert.Equal((0f, car.brakePower), (c.motorTorque, c.brakeTorque)));
        car.rigidbody.drag = 0;  // so that only the cap stops it
        s.Run("frames 800");
        Assert.True(Vector3.Dot(car.rigidbody.velocity, car.transform.forward) < 0, "not reversing");
        // The lower bound shows real reverse motion; the 0.05 leaves a small margin above the
        // reversing cap.
        Assert.InRange(car.CurrentSpeed, 8.5f, car.advanced.reversingSpeedFactor * car.maxSpeed + 0.05f);
        Assert.Equal(0, car.GearNum);
        Assert.All(Colliders(car), c => Assert.Equal(0f, c.brakeTorque));
        s.NoExceptions();
    }

    [Fact]
    public void GearsFollowBiasedShiftPointsAndHoldWhileSkidding()
    {
        using var s = new Session();
        CarController car = Buggy();
        car.rigidbody.velocity = car.transform.forward * car.maxSpeed * 0.44f;
        // Five steps are given because the gear changes by at most one per step.
        Moves(car, 5, 0, 0);
        Assert.Equal(1, car.GearNum);  // bias 0.2: second gear begins at 0.448 (0.4 if even)
        car.advanced.gearDistributionBias = 0;
        Moves(car, 5, 0, 0);
        // With the bias at zero, the same 0.44 of maxSpeed lies past the even shift point of 0.4.
        Assert.Equal(2, car.GearNum);
        foreach (Wheel w in car.wheels) w.slideThreshold = -1;  // any slip counts as a skid
        car.rigidbody.velocity = car.transform.forward * car.maxSpeed * 0.9f;
        Moves(car, 5, 0, 0);
        // The average skid now passes skidGearLockFactor, so the gear stays at 2 even at 0.9 of
        // maxSpeed.
        Assert.True(car.AvgSkid > car.advanced.skidGearLockFactor);
        Assert.Equal(2, car.GearNum);
        foreach (Wheel w in car.wheels) w.slideThreshold = 0.5f;
        car.Move(0, 0);
        Assert.Equal(3, car.GearNum);  // one shift a step
        car.rigidbody.velocity = car.transform.forward;
        // At a speed of one unit, five steps leave room for the three single downshifts from 3 to
        // 0.
        Moves(car, 5, 0, 0);
        Assert.Equal(0, car.GearNum);
    }

    [Fact]
    public void ImmobilizeHoldsReleasesAndBrakesTheCar()
    {
        using var s = new Session();
        CarController car = Buggy();
        // Both flags false holds the car: throttle and steering input leave speed, accel and steer
        // at zero.
        car.Immobilize(false, false);
        s.Run("axis Vertical 1", "axis Horizontal 1", "frames 50");
        Assert.Equal((0f, 0f, 0f), (car.CurrentSpeed, car.AccelInput, car.CurrentSteerAngle));
        car.Immobilize(true, false);
        s.Run("frames 100");
        Assert.True(car.CurrentSpeed > 1f && car.CurrentSteerAngle > 0f);
        // First flag false with the second true brakes: no motor torque and full brakePower, which
        // stops the car within 50 frames.
        car.Immobilize(false, true);
        s.Run("frames 1");
        Assert.All(Colliders(car), c => Assert.Equal((0f, car.brakePower), (c.motorTorque, c.brakeTorque)));
        s.Run("frames 50");
        Assert.Equal(0f, car.CurrentSpeed);
        s.NoExceptions();
    }

    [Fact]
    public void LoadersBuildTheMeshTextureAndColliderAndNameABrokenFile()
    {
        using var s = new Session();
        File.Copy("levels/level1/hut.dds", "tex.dds");
        string tml = Path.Combine(s.Dir, "box.tml"), mmf = Path.Combine(s.Dir, "pad.mmf");
        // Four vertices, four uv lines and two faces; the trailing # text and the blank line check
        // that comments and empty lines are skipped.
        File.WriteAllText(tml, "# two triangles\ntexture tex.dds\nv 0 0 0\nv 2 0 0 # corner\nv 0 1 3\n\nv 2 1 3\n" +
            "t 0 0\nt 1 0\nt 0 1\nt 1 1\nf 0 1 2\nf 1 3 2\n");
        // The same mesh in MMF form: texture name, x,y,z,u,v rows, a dash line, then triangle
        // index rows.
        File.WriteAllText(mmf, "tex.dds\n0,0,0,0,0\n2,0,0,1,0\n0,1,3,0,1\n2,1,3,1,1\n-\n0,1,2\n1,3,2\n");
        foreach (Func<string, bool, bool, GameObject> load in new Func<string, bool, bool, GameObject>[] { tmdl_load.LoadTML, mmf_load.LoadMMF })
        {
            string file = load == tmdl_load.LoadTML ? tml : mmf;
            GameObject m = load(file, false, true);
            Mesh mesh = m.GetComponent<MeshFilter>().sharedMesh;
            Assert.Equal(Path.GetFileNameWithoutExtension(file), m.name);
            // uv[3] is (1,1) from the fourth uv entry in both files, and the bounds come from the
            // vertex extremes (0,0,0) and (2,1,3).
            Assert.Equal((4, 6, new Vector2(1, 1)), (mesh.vertices.Length, mesh.triangles.Length, mesh.uv[3]));
            Assert.Equal((Vector3.zero, new Vector3(2, 1, 3)), (mesh.bounds.min, mesh.bounds.max));
            Assert.Equal("tex.dds", m.GetComponent<MeshRenderer>().sharedMaterial.mainTexture.name);
            Assert.Null(m.GetComponent<MeshCollider>());
            GameObject c = load(file, true, false);
            Assert.Null(c.GetComponent<MeshRenderer>());
            Assert.Same(c.GetComponent<MeshFilter>().sharedMesh, c.GetComponent<MeshCollider>().sharedMesh);
        }
        File.WriteAllText(tml, "v 0 0 0\nv 1 0 0\nf 0 1 2\n");
        File.WriteAllText(mmf, "\n0,0,0,0,0\n0,1,2\n");
        // The TML face names vertex 2 though only 0 and 1 exist; each loader's exception must
        // carry the file's path.
        Assert.Contains(tml, Assert.ThrowsAny<Exception>(() => tmdl_load.LoadTML(tml)).Message);
        Assert.Contains(mmf, Assert.ThrowsAny<Exception>(() => mmf_load.LoadMMF(mmf)).Message);
    }

    [Fact]
    public void LoadTrackPlacesTheTmlGroundAndTheMmfHut()
    {
        using var s = new Session();
        Globals.LoadTrack("level1");
        Transform track = Host.Find("Track").transform;
        Transform ground = Host.Find("ground").transform, hut = Host.Find("hut").transform;
        Assert.True(ground.parent == track && hut.parent == track);
        Assert.Equal((4, 6, "Terrain"), (ground.GetComponent<MeshFilter>().sharedMesh.vertices.Length, ground.GetComponent<MeshFilter>().sharedMesh.triangles.Length, ground.gameObject.tag));
        // The hut is the MMF box with 8 vertices and 36 indices, that is 12 triangles.
        Assert.Equal((8, 36), (hut.GetComponent<MeshFilter>().sharedMesh.vertices.Length, hut.GetComponent<MeshFilter>().sharedMesh.triangles.Length));
        Assert.Equal(new Vector3(30, 0, 10), hut.position);
        Assert.NotNull(hut.GetComponent<MeshCollider>());
        Assert.Equal("hut.dds", hut.renderer.sharedMaterial.mainTexture.name);
        s.NoExceptions();
    }

    [Fact]
    public void LoadTrackGoesOnPastAMissingModelAndBoundary()
    {
        using var s = new Session();
        string lev = "levels/level1/level1.lev";
        // Renames the hut entry and the wall boundary to models with no file, so LoadTrack must
        // carry on: the rock still gets the hut's position and the later Powerup 2 is still
        // created.
        File.WriteAllText(lev, File.ReadAllText(lev).Replace("2=hut,", "2=rock,").Replace("2=wall,66", "2=fence,66"));
        Globals.LoadTrack("level1");
        Assert.Equal(new Vector3(30, 0, 10), Host.Find("rock").transform.position);
        Assert.NotNull(Host.Find("Powerup 2"));
    }
}
