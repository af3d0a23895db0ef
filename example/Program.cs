// Does the engine's part for the game's scripts: builds the scene in code, runs the frames and
// hands each line typed on standard input to the HUD, then prints every unit.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

UnitHandler.OnFocused += unit => Console.WriteLine("focused on " + unit.name);
UnitHandler.OnUpdateTarget += allies => Console.WriteLine("enemy targets: " + string.Join(",", allies.Select(x => x.name)));
UnitHandler.OnEveryoneDied += () => Console.WriteLine("everyone died");

Scene scene = Scene.Build();
Scene.Run();
scene.menu.Play();
scene.Print();
string commandText;
while ((commandText = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + commandText);
    scene.hud.SubmitCommand(commandText);
    Scene.Run();
    scene.Print();
}

/// <summary>
/// What a Unity scene and the unit prefab would hold: the handler, HUD and menu, then the units.
/// </summary>
public class Scene
{
    public UnitHandler handler;
    public HUD hud;
    public MainMenu menu;
    public List<Unit> units = new List<Unit>();

    public Scene()
    {
        GameObject handlerObject = new GameObject("UnitHandler");
        handlerObject.AddComponent<AudioSource>();
        handler = handlerObject.AddComponent<UnitHandler>();
        handler.DeathSound = new AudioClip();
        hud = new GameObject("HUD").AddComponent<HUD>();
        menu = new GameObject("MainMenu").AddComponent<MainMenu>();
    }

    /// <summary>
    /// Warrior A (hurt) and healer B (off the grid at x 2.7), enemy warriors 1 and 2.
    /// </summary>
    public static Scene Build()
    {
        Scene scene = new Scene();
        scene.Add<WarriorUnit>(UnitType.Ally, new Vector3(0, 0, 0)).GetComponent<HealthController>().health = 1;
        scene.Add<HealerUnit>(UnitType.Ally, new Vector3(2.7f, 0, 1));
        scene.Add<WarriorUnit>(UnitType.Enemy, new Vector3(4, 0, 5));
        scene.Add<WarriorUnit>(UnitType.Enemy, new Vector3(6, 0, 2));
        return scene;
    }

    public T Add<T>(UnitType type, Vector3 position) where T : Unit, new()
    {
        GameObject unitObject = new GameObject("Unit");
        unitObject.GetComponent<Transform>().position = position;
        unitObject.AddComponent<SpriteRenderer>();
        unitObject.AddComponent<Animator>();
        unitObject.AddComponent<ClickGridMovement>();
        unitObject.AddComponent<HealthController>();
        T unit = unitObject.AddComponent<T>();
        unit.type = type;
        GameObject label = new GameObject("Label");
        label.AddComponent<TextMeshPro>();
        label.GetComponent<Transform>().SetParent(unit.transform);
        units.Add(unit);
        return unit;
    }

    /// <summary>
    /// Runs frames until no coroutine is left, or gives up after a bound so a stuck walk can't hang.
    /// </summary>
    public static void Run()
    {
        for (int frame = 0; frame < 10000 && !Engine.Idle; frame++) Engine.Frame();
    }

    public void Print()
    {
        foreach (Unit unit in units)
        {
            HealthController health = unit.GetComponent<HealthController>();
            Vector3 position = unit.transform.position;
            Console.WriteLine(unit.name + " " + unit.type + " at (" + position.x + ", " + position.z + ") health " + health.health + "/" + health.maxHealth);
        }
    }
}
