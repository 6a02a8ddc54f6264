/*
 * Builds the game's objects in code. Setup first makes three player-car prefabs. They are made
 * while no scene is being built, so they belong to no scene and are never found or updated
 * themselves. It then registers a builder for each scene and requests "carSelect". The frame it
 * runs ends by loading that scene. Each builder runs again on every load of its scene and makes
 * fresh objects. Both scenes hand the same prefab array to their CarList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part of the game: the car prefabs and the two scenes, as plain objects.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Makes the prefabs, registers the scenes and loads "carSelect".
    /// </summary>
    public static void Setup()
    {
        // In the order and with the weights and top speeds that SelectCar shows.
        GameObject[] cars =
        {
            PlayerCar("Audi R8", 1620, 316, 2000),
            PlayerCar("Ferrari 458 Italia", 1485, 330, 2200),
            PlayerCar("Pagani Zonda R", 1070, 375, 2900),
        };
        // Both lambdas capture the one cars array, so both scenes get the same prefabs rather than
        // copies.
        Engine.RegisterScene("carSelect", () => CarSelect(cars));
        Engine.RegisterScene("Level", () => Level(cars));
        // LoadScene only requests the load; the Frame below performs it at its end. After Setup
        // the scene's behaviours have had Awake but no Start yet. Start comes at the beginning of
        // the next Frame, which is why the tests run Engine.Frame() before reading SelectCar's
        // texts.
        SceneManager.LoadScene("carSelect");
        Engine.Frame();
    }

    private static void CarSelect(GameObject[] cars)
    {
        SelectCar select = new GameObject("SelectCar").AddComponent<SelectCar>();
        // The CarList is a separate root object holding the prefabs, not clones.
        select.listOfCar = NewCarList(cars);
        select.carName = new GameObject("carName").AddComponent<Text>();
        select.carInfo = new GameObject("carInfo").AddComponent<Text>();
    }

    private static void Level(GameObject[] cars)
    {
        GameObject start = new GameObject("startPosition");
        // Node 0 lies at (0, 0, -200). The start is therefore 15 m behind it along +x and 5 m
        // inside the oval, facing along the long side.
        start.transform.position = new Vector3(-15, 0.5f, -195);
        start.transform.rotation = Quaternion.LookRotation(new Vector3(1, 0, 0));

        // A closed oval of 150 nodes, 800 by 400, the first at the middle of one long side.
        Path path = new GameObject("Path").AddComponent<Path>();
        path.lineColor = new Color(0, 1, 0, 1);
        for (int i = 0; i < 150; i++)
        {
            // Each node is 2.4 degrees further round. Node 1 comes out near (16.75, 0, -199.82),
            // so the path runs toward +x from node 0.
            float angle = 2 * MathF.PI * i / 150;
            // The Path stands at the origin, so each offset is also the node's world position.
            Child(path.gameObject, "node" + i, new Vector3(400 * MathF.Sin(angle), 0, -200 * MathF.Cos(angle)));
        }

        CameraFollowing follow = new GameObject("Camera").AddComponent<CameraFollowing>();
        // The camera starts 25 m behind the start position along the driving direction.
        follow.transform.position = new Vector3(-40, 10, -195);
        follow.listOfCar = NewCarList(cars);
        follow.startPosition = start;
        follow.speed = 5;

        // The wheels come back in the order front left, front right, rear left, rear right,
        // matching the four AIDrive fields set below.
        GameObject computerCar = NewCar("computerCar", 1500, out WheelCollider[] wheels);
        AIDrive ai = computerCar.AddComponent<AIDrive>();
        ai.path = path.transform;
        ai.steerAngle = 30;
        ai.maxMotorTorque = 1200;
        ai.topSpeed = 250;
        ai.crizeSpeed = 120;
        ai.maxBrakeTorque = 2000;
        ai.wheelFL = wheels[0];
        ai.wheelFR = wheels[1];
        ai.wheelRL = wheels[2];
        ai.wheelRR = wheels[3];
        // Its middle stands half a metre over node 0.
        Vector3 node0 = path.transform.GetChild(0).position;
        computerCar.transform.position = node0 + Vector3.up * 0.5f;
        // The car faces from node 0 toward node 1, along the track.
        computerCar.transform.rotation = Quaternion.LookRotation(path.transform.GetChild(1).position - node0);

        Text kph = new GameObject("kph").AddComponent<Text>();
        // The SpeedOMeter writes to the Text on its own object.
        kph.gameObject.AddComponent<SpeedOMeter>().kph = kph;

        Menu menu = new GameObject("Menu").AddComponent<Menu>();
        menu.pauseUI = new GameObject("pausePanel");
        // The text is a child of the panel, so deactivating the panel hides it from
        // FindObjectsOfType until the panel is active again.
        Child(menu.pauseUI, "pausedText", Vector3.zero).AddComponent<Text>().text = "Paused";
        menu.pauseUI.SetActive(false);
    }

    private static CarList NewCarList(GameObject[] cars)
    {
        CarList list = new GameObject("CarList").AddComponent<CarList>();
        list.vehicle = cars;
        return list;
    }

    private static GameObject PlayerCar(string name, float mass, float topSpeed, float torque)
    {
        GameObject car = NewCar(name, mass, out WheelCollider[] wheels);
        // The tag is set on the prefab. Since prefabs are outside the scene,
        // FindGameObjectWithTag("Player") only finds a spawned clone.
        car.tag = "Player";
        Drive drive = car.AddComponent<Drive>();
        drive.topSpeed = topSpeed;
        drive.maxMotorTorque = torque;
        drive.maxSteeringAngle = 30;
        drive.brakeTorque = 3000;
        // The front axle steers and the rear axle drives. The tests expect steer angles on wheels
        // 0 and 1 and motor torque on wheels 2 and 3.
        drive.axleInfos = new List<AxleInfo>
        {
            new AxleInfo { leftWheel = wheels[0], rightWheel = wheels[1], steering = true },
            new AxleInfo { leftWheel = wheels[2], rightWheel = wheels[3], motor = true },
        };
        // With the car at the origin and unrotated, the camera mount sits 3 m up and 7 m behind
        // the car.
        Child(car, "cameraPos", new Vector3(0, 3, -7));
        return car;
    }

    /// <summary>
    /// A car at the origin with a Rigidbody and four WheelColliders, front left, front right, rear
    /// left and rear right, each holding its visual wheel.
    /// </summary>
    private static GameObject NewCar(string name, float mass, out WheelCollider[] wheels)
    {
        GameObject car = new GameObject(name);
        car.AddComponent<Rigidbody>().mass = mass;
        wheels = new WheelCollider[4];
        for (int i = 0; i < 4; i++)
        {
            // The offset gives wheel 0 (-0.8, -0.15, 1.3), wheel 1 (0.8, -0.15, 1.3), wheel 2
            // (-0.8, -0.15, -1.3) and wheel 3 (0.8, -0.15, -1.3). That is front left, front right,
            // rear left, rear right, on a 2.6 m wheelbase.
            wheels[i] = Child(car, "wheel" + i, new Vector3(i % 2 == 0 ? -0.8f : 0.8f, -0.15f, i < 2 ? 1.3f : -1.3f)).AddComponent<WheelCollider>();
            // The physics divides each wheel's torque by this radius to get its force.
            wheels[i].radius = 0.35f;
            Child(wheels[i].gameObject, "visualWheel", Vector3.zero);
        }
        return car;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 offset)
    {
        GameObject child = new GameObject(name);
        // The parent is set first. The world position is then set as the parent's position plus
        // the offset, so the offset is not turned by the parent's rotation.
        child.transform.parent = parent.transform;
        child.transform.position = parent.transform.position + offset;
        return child;
    }
}
