/*
 * Tests each job of the game through the example's scenes, the engine loop and its input. The
 * constructor runs before every test and resets the static state that earlier tests may have
 * changed, then sets the scenes up again. Most tests either click SelectCar's buttons or call
 * StartRace to enter the Level scene with the default car. They then step frames and read
 * components back with Find. Find throws unless exactly one active component of that type exists.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job of the game, on the example's scenes through the stand-in's loop and Input.
/// </summary>
public class GameTests
{
    public GameTests()
    {
        // A test can end while paused, so the time scale, the pause flag and the held input are
        // restored before Setup loads carSelect.
        Time.timeScale = 1;
        Menu.pauseGame = false;
        Input.ReleaseAll();
        Scenes.Setup();
    }

    [Fact]
    public void PickCarStepsThroughTheListAndStopsAtItsEnds()
    {
        // This first frame gives SelectCar its Start, which fills in the name and the information
        // text.
        Engine.Frame();
        SelectCar select = Find<SelectCar>();
        Assert.Equal("Audi R8", select.carName.text);
        Assert.Contains("Weight\t\t\t\t 1620Kg", select.carInfo.text);

        // A click passed to Frame runs after Start and before Update. Assert.Single shows that the
        // clone of the previous car is gone, since prefabs are never counted.
        Engine.Frame(select.rightButton);
        Assert.Equal("Ferrari 458 Italia", select.carName.text);
        Assert.Equal("Ferrari 458 Italia(Clone)", GameObject.FindGameObjectWithTag("Player").name);
        Assert.Single(Object.FindObjectsOfType<Drive>());
        Assert.Equal(1, PlayerPrefs.GetInt("pointer"));

        // Three right clicks from index 1 stop at 2, the last car. Four left clicks from 2 stop at
        // 0.
        for (int i = 0; i < 3; i++)
        {
            Engine.Frame(select.rightButton);
        }
        Assert.Equal("Pagani Zonda R", select.carName.text);
        Assert.Equal(2, PlayerPrefs.GetInt("pointer"));
        for (int i = 0; i < 4; i++)
        {
            Engine.Frame(select.leftButton);
        }
        Assert.Equal("Audi R8", select.carName.text);
        Assert.Equal(0, PlayerPrefs.GetInt("pointer"));

        // Three is past the end of the three-car list.
        select.vehiclePointer = 3;
        Engine.Frame();
        Assert.Equal("carname not known", select.carName.text);
    }

    [Fact]
    public void StartGameSpawnsTheChosenCarAtTheStart()
    {
        Engine.Frame();
        Engine.Frame(Find<SelectCar>().rightButton);
        // The Level is loaded at the end of this frame, and the chosen car is already in place
        // with no further frame.
        Engine.Frame(Find<SelectCar>().startGame);

        Assert.Equal("Level", Engine.sceneName);
        GameObject car = GameObject.FindGameObjectWithTag("Player");
        Assert.Equal("Ferrari 458 Italia(Clone)", car.name);
        // Comparing ToString, to two decimals, absorbs float noise from the transform math.
        Assert.Equal(Find<CameraFollowing>().startPosition.transform.position.ToString(), car.transform.position.ToString());
    }

    [Fact]
    public void CameraEasesTowardCameraPosAndLooksAtTheCar()
    {
        StartRace();
        CameraFollowing follow = Find<CameraFollowing>();
        Transform cameraPos = follow.Player.transform.Find("cameraPos");
        float before = Vector3.Distance(follow.transform.position, cameraPos.position);

        // Ten frames must more than halve the gap. The camera's forward axis must then match the
        // unit vector to the car within 1e-3.
        Frames(10);

        Assert.True(Vector3.Distance(follow.transform.position, cameraPos.position) < before / 2);
        Vector3 toCar = (follow.Player.transform.position - follow.transform.position).normalized;
        Assert.True(Vector3.Distance(follow.transform.rotation * Vector3.forward, toCar) < 1e-3f);
    }

    [Fact]
    public void DriveSetsTheAxlesAndHoldsTopSpeed()
    {
        StartRace();
        GameObject car = GameObject.FindGameObjectWithTag("Player");
        Drive drive = car.GetComponent<Drive>();
        WheelCollider[] wheels = drive.GetComponentsInChildren<WheelCollider>();
        Input.SetAxis("Vertical", 1);
        Input.SetAxis("Horizontal", -0.5f);
        Input.Press(KeyCode.Space);
        Engine.Frame();

        // With Horizontal at -0.5 the front wheels steer -15 degrees. Space puts brake torque only
        // on the rear wheels, which also carry the motor torque.
        var front = (-0.5f * drive.maxSteeringAngle, 0f, 0f);
        var rear = (0f, drive.maxMotorTorque, drive.brakeTorque);
        Assert.Equal(new[] { front, front, rear, rear }, wheels.Select(w => (w.steerAngle, w.motorTorque, w.brakeTorque)));

        Input.ReleaseAll();
        Input.SetAxis("Vertical", 1);
        // Throttle is held for 1000 frames of 0.02 s, 20 simulated seconds. The speed must settle
        // between topSpeed and 1% above it.
        Frames(1000);
        Assert.InRange(car.GetComponent<Rigidbody>().velocity.magnitude, drive.topSpeed, drive.topSpeed * 1.01f);
    }

    [Fact]
    public void ComputerCarLapsTheOvalNodeAfterNode()
    {
        StartRace();
        Transform car = Find<AIDrive>().transform;
        Transform[] nodes = Nodes();
        int next = 1;
        // The limit is 5000 frames, 100 simulated seconds. Nodes count only in order, each within
        // 10 m. The loop ends once node 149 is reached, so node 0 is never rechecked.
        for (int frame = 0; frame < 5000 && next != 150; frame++)
        {
            Engine.Frame();
            if (Vector3.Distance(car.position, nodes[next % 150].position) < 10)
            {
                next++;
            }
        }
        Assert.Equal(150, next);
    }

    [Fact]
    public void ComputerCarSteersByTheBearingAndBrakesOnlyOverARangesSpeed()
    {
        StartRace();
        AIDrive ai = Find<AIDrive>();
        Rigidbody body = ai.GetComponent<Rigidbody>();
        Transform[] nodes = Nodes();
        WheelCollider[] wheels = { ai.wheelFL, ai.wheelFR, ai.wheelRL, ai.wheelRR };
        // Dividing by 3.6 converts km/h to m/s along the car's forward axis; 240 km/h becomes
        // about 66.7 m/s.
        Action<float> setKmH = kmH => body.velocity = ai.transform.rotation * Vector3.forward * (kmH / 3.6f);
        // The car looks at the node and is then turned a further number of degrees about y.
        Action<int, float> face = (node, turn) => ai.transform.rotation = Quaternion.LookRotation(nodes[node].position - ai.transform.position) * Quaternion.Euler(0, turn, 0);
        Engine.Frame();

        // Node 1, the next, 45 degrees to one side gives sin(45) * steerAngle toward it.
        foreach (float turn in new[] { -45f, 45f })
        {
            face(1, turn);
            Engine.Frame();
            // sin 45° × 30 ≈ 21.21. A +45 turn must give about -21.2 and a -45 turn about +21.2,
            // within 0.1.
            Assert.Equal(-turn / 45 * 21.2f, ai.wheelFL.steerAngle, 0.1f);
        }

        // Node 1 is in the range [0, 4), braked over 230 km/h.
        face(1, 0);
        // At 240 km/h the car is over the 230 limit, so all four wheels get full brake. At 220
        // they get none.
        setKmH(240);
        Engine.Frame();
        Assert.All(wheels, wheel => Assert.Equal(ai.maxBrakeTorque, wheel.brakeTorque));
        setKmH(220);
        Engine.Frame();
        Assert.All(wheels, wheel => Assert.Equal(0, wheel.brakeTorque));

        // Reaching nodes 1 to 11 makes node 12, outside every range, the next: braked only in a curve,
        // with torque 100.
        for (int i = 1; i < 12; i++)
        {
            // Placing the car on each node in turn, half a metre up, advances the AI's target one
            // node per frame.
            ai.transform.position = nodes[i].position + Vector3.up * 0.5f;
            Engine.Frame();
        }
        face(12, 0);
        setKmH(240);
        Engine.Frame();
        Assert.All(wheels, wheel => Assert.Equal(0, wheel.brakeTorque));
        face(12, 45);
        Engine.Frame();
        // Still at 240 km/h, facing straight at node 12 gives no brake. Facing 45° off it gives
        // full brake with motor torque 100.
        Assert.All(wheels, wheel => Assert.Equal((ai.maxBrakeTorque, 100f), (wheel.brakeTorque, wheel.motorTorque)));

        setKmH(400);
        Engine.Frame();
        // At 400 km/h, about 111 m/s, the speed must be cut back to at most 1% over topSpeed.
        Assert.InRange(body.velocity.magnitude, 0, ai.topSpeed * 1.01f);
    }

    [Fact]
    public void SpeedometerShowsTruncatedKmH()
    {
        StartRace();
        // Pausing sets the time scale to 0, which skips FixedUpdate and the physics, so the
        // velocity set next stays as it is. Update still runs and the speedometer still updates.
        Engine.Frame(Find<Menu>().Pause);
        GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 25.19f);

        Engine.Frame();

        // 25.19 m/s × 3.6 = 90.684 km/h, which truncates to 90.
        Assert.Equal("90 Km/H", Find<SpeedOMeter>().kph.text);
    }

    [Fact]
    public void EscapePausesAndResumesAndHomeGoesBackToCarSelect()
    {
        StartRace();
        Input.SetAxis("Vertical", 1);
        Frames(20);
        Input.Press(KeyCode.Escape);
        Engine.Frame();
        // While paused, the panel's "Paused" text is active, and twenty more frames leave every
        // body where it was.
        Assert.Equal(0, Time.timeScale);
        Assert.Contains(Object.FindObjectsOfType<Text>(), text => text.text == "Paused");
        string before = Positions();
        Frames(20);
        Assert.Equal(before, Positions());

        Input.Press(KeyCode.Escape);
        Engine.Frame();
        // A second Escape restores the time scale and hides the panel. One more frame moves the
        // cars again.
        Assert.Equal(1, Time.timeScale);
        Assert.False(Find<Menu>().pauseUI.activeSelf);
        Engine.Frame();
        Assert.NotEqual(before, Positions());

        Engine.Frame(Find<Menu>().Pause);
        Engine.Frame(Find<Menu>().Home);
        // Home after Pause returns to carSelect and also clears the pause, leaving the time scale
        // at 1.
        Assert.Equal("carSelect", Engine.sceneName);
        Assert.Equal(1, Time.timeScale);
        Assert.False(Menu.pauseGame);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // The Quit word ends Run before the Home line is acted on, so the scene is still Level.
        Program.Run(new StringReader("startGame\nQuit\nHome\n"));

        Assert.Equal("Level", Engine.sceneName);
    }

    [Fact]
    public void PathGizmosCloseTheLoopWithASphereAtEachNode()
    {
        StartRace();
        Transform[] nodes = Nodes();
        string color = Find<Path>().lineColor.ToString();
        TextWriter console = Console.Out;
        var drawn = new StringWriter();
        // Console output is captured only while the gizmos draw, and the old writer is put back
        // afterwards.
        Console.SetOut(drawn);
        Engine.DrawGizmos();
        Console.SetOut(console);

        // For node 0 the line starts at node 149. This closes the loop: each node gets a line from
        // the node before it, then a sphere of radius 0.5, all in the Path's line colour.
        string[] expected = Enumerable.Range(0, 150)
            .SelectMany(i => new[]
            {
                $"line {nodes[(i + 149) % 150].position} {nodes[i].position} {color}",
                $"sphere {nodes[i].position} 0.5 {color}",
            })
            .ToArray();
        Assert.Equal(expected, drawn.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
    }

    private static void StartRace() => Engine.Frame(Find<SelectCar>().startGame);

    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    private static T Find<T>() where T : Component => Object.FindObjectsOfType<T>().Single();

    /// <summary>
    /// GetComponentsInChildren lists the Path's own Transform first, which Skip(1) drops, leaving
    /// the 150 nodes in order.
    /// </summary>
    private static Transform[] Nodes() => Find<Path>().GetComponentsInChildren<Transform>().Skip(1).ToArray();

    /// <summary>
    /// A string of every body's position, rounded by Vector3.ToString, used to tell whether
    /// anything moved.
    /// </summary>
    private static string Positions() => string.Join(" ", Object.FindObjectsOfType<Rigidbody>().Select(body => body.transform.position));
}
