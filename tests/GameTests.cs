/*
 * Each test builds the example's four-unit scene anew in the constructor. It first nulls the
 * static events so handlers left by an earlier test cannot fire, then runs frames until idle, and
 * only after that subscribes recorders to UnitHandler's events. Commands go through the HUD as
 * typed input, and each one is followed by Scene.Run, so assertions see positions and health after
 * every walk and action has finished.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// UnitHandler subscribes to static events and the engine's frame loop is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the example's scene: warrior A (health 1) at (0, 0), healer B at (2, 1), enemies 1 at (4, 5) and 2 at (6, 2).
/// </summary>
public class GameTests
{
    Scene scene;
    List<string> events = new List<string>();
    /// <summary>
    /// Counts OnReady raises across all units; the first test expects one per unit, four in all.
    /// </summary>
    int ready;

    public GameTests()
    {
        Unit.OnIntialized = null;
        HUD.OnSubmitCommand = null;
        MainMenu.OnPlay = null;
        UnitHandler.OnFocused = null;
        UnitHandler.OnUpdateTarget = null;
        UnitHandler.OnEveryoneDied = null;
        scene = Scene.Build();
        // This is subscribed before Scene.Run, so any OnReady raised during the setup frames is
        // counted.
        foreach (Unit unit in scene.units) unit.OnReady += () => ready++;
        Scene.Run();
        // These are subscribed after setup, so nothing raised while the units start ends up in
        // events.
        UnitHandler.OnFocused += unit => events.Add("focus " + unit.name);
        UnitHandler.OnUpdateTarget += allies => events.Add("targets " + string.Join(",", allies.Select(x => x.name)));
        UnitHandler.OnEveryoneDied += () => events.Add("everyone died");
    }

    void Command(string commandText)
    {
        scene.hud.SubmitCommand(commandText);
        Scene.Run();
    }

    HealthController Health(int index)
    {
        return scene.units[index].GetComponent<HealthController>();
    }

    (float, float) Cell(Unit unit)
    {
        // The grid lies in x and z; y is left out.
        return (unit.transform.position.x, unit.transform.position.z);
    }

    #region JOBS

    [Fact]
    public void UnitsStartNamedOnTheGridAndFadeIn()
    {
        Assert.Equal(new[] { "A", "B", "1", "2" }, scene.units.Select(x => x.name));
        Assert.Equal("B", scene.units[1].GetComponentInChildren<TextMeshPro>().text);
        Assert.Equal((2f, 1f), Cell(scene.units[1]));
        Assert.Equal(4, ready);
        Assert.Equal(1f, scene.units[0].GetComponent<SpriteRenderer>().material.color.a);
        Assert.Equal(1f, scene.units[0].txtmsh.faceColor.a);
    }

    [Fact]
    public void WarriorWalksNextToAFoeAndHitsIt()
    {
        Command("a,1");
        // Foe 1 sits at (4, 5), so the walk from (0, 0) ends one cell short at (4, 4), and the hit
        // takes 1 from 3 to 2.
        Assert.Equal((4f, 4f), Cell(scene.units[0]));
        Assert.Equal(2, Health(2).health);
        Command("A,1");
        Assert.Equal(1, Health(2).health);
        Command("a,b");
        Assert.Equal(3, Health(1).health);

        // A new command mid-walk replaces the old one, and the old target's death leaves the new one alone.
        scene.hud.SubmitCommand("a,1");
        // One frame lets the walk towards 1 begin before the second command replaces it.
        Engine.Frame();
        scene.hud.SubmitCommand("a,2");
        Engine.Frame();
        Health(2).ApplyDamage(1, null);
        Scene.Run();
        // Foe 2 sits at (6, 2), so A stops one cell short at (5, 2).
        Assert.Equal((5f, 2f), Cell(scene.units[0]));
        Assert.Equal(2, Health(3).health);
        Command("a,2");
        Assert.Equal(1, Health(3).health);
    }

    [Fact]
    public void HealerHealsAnAllyUpToItsMaximumOnly()
    {
        Command("b,a");
        // A starts at 1, so one heal gives 2; the next two heals stop at maxHealth 3.
        Assert.Equal(2, Health(0).health);
        Command("b,a");
        Command("b,a");
        Assert.Equal(3, Health(0).health);
        Command("a,1");
        Command("b,1");
        // Foe 1 was hit once, from 3 to 2, and the healer's command at it leaves it at 2.
        Assert.Equal(2, Health(2).health);
    }

    [Fact]
    public void SingleNameFocusesOnThatUnit()
    {
        Command("b");
        // An unknown name raises no focus event.
        Command("z");
        Assert.Equal(new[] { "focus B" }, events);
    }

    [Fact]
    public void BadInputMovesNobody()
    {
        // The inputs are three names, a lone comma, a trailing comma and an empty line.
        foreach (string commandText in new[] { "a,b,c", ",", "a,", "" }) Command(commandText);
        Assert.Equal((0f, 0f), Cell(scene.units[0]));
        Assert.Empty(events);
    }

    [Fact]
    public void DeadUnitsLeaveTheCommandsAndTheLastAllysDeathIsAnnounced()
    {
        Command("a,1");
        Command("a,1");
        Command("a,1");
        events.Clear();
        // Three hits took foe 1 from 3 to 0, so a fourth command at it raises nothing.
        Command("a,1");
        Assert.Empty(events);
        Unit later = scene.Add<WarriorUnit>(UnitType.Enemy, new Vector3(9, 0, 9));
        Scene.Run();
        // Enemies are named by number in order, so the third enemy gets 3 even though 1 is dead.
        Assert.Equal("3", later.name);

        scene.hud.SubmitCommand("b,a");
        Engine.Frame();
        // A dies while B is still walking to heal it; B lives on, so no death announcement is
        // expected.
        Health(0).ApplyDamage(3, null);
        Scene.Run();
        Assert.Equal(0, Health(0).health);
        Assert.DoesNotContain("everyone died", events);
        events.Clear();
        Health(1).ApplyDamage(3, null);
        // With B dead no ally is left, and exactly one announcement follows.
        Assert.Equal(new[] { "everyone died" }, events);
    }

    [Fact]
    public void PlayAndAllyCheckNameTheLivingAllies()
    {
        scene.menu.Play();
        Assert.Equal(new[] { "targets A,B", "targets A,B" }, events);
        events.Clear();
        Health(0).ApplyDamage(3, null);
        scene.handler.CheckForAllyInRange(scene.units[2]);
        // With A dead, only B is named as a target for foe 1.
        Assert.Equal(new[] { "targets B" }, events);
    }

    [Fact]
    public void ClosestHealerAllyIsTheNearestToTheEnemy()
    {
        Unit far = scene.Add<HealerUnit>(UnitType.Ally, new Vector3(4, 0, 8));
        Scene.Run();
        // Foe 1 is at (4, 5): the new healer at (4, 8) is 3 away, while B at (2, 1) is about 4.47
        // away.
        Assert.Same(far, scene.handler.GetClosestHealerAlly(scene.units[2]));
        // A null enemy gives B, the first healer ally.
        Assert.Same(scene.units[1], scene.handler.GetClosestHealerAlly(null));

        Scene other = new Scene();
        other.Add<HealerUnit>(UnitType.Enemy, new Vector3(0, 0, 0));
        Scene.Run();
        Assert.Null(other.handler.GetClosestHealerAlly(null));
    }

    #endregion

    #region MOVEMENT RULES

    [Fact]
    public void RoundFloatRoundsAwayOnlyAboveHalf()
    {
        ClickGridMovement movement = scene.units[0].GetComponent<ClickGridMovement>();
        // Exactly half stays at 2, so ties go toward zero; -2.6 rounds to -3, mirroring the
        // positive case.
        Assert.Equal(2, movement.RoundFloat(2.5f));
        Assert.Equal(3, movement.RoundFloat(2.6f));
        Assert.Equal(-3, movement.RoundFloat(-2.6f));
    }

    [Fact]
    public void MovesEndTheSetDistanceShortOnTheApproachSide()
    {
        ClickGridMovement movement = scene.units[0].GetComponent<ClickGridMovement>();
        int completed = 0;
        movement.OnMoveCompleted += interrupted => completed++;
        movement.MoveToTarget(new Vector3(1, 0, 1));
        // A diagonal neighbour needs no steps, so the move completes at once, before any frame
        // runs, and A stays at (0, 0).
        Assert.Equal(1, completed);
        Assert.Equal((0f, 0f), Cell(scene.units[0]));

        movement.MoveToTarget(new Vector3(-3, 0, -2));
        Scene.Run();
        // From (0, 0) towards (-3, -2), the walk stops one cell short along z, at (-3, -1).
        Assert.Equal((-3f, -1f), Cell(scene.units[0]));
        movement.MoveToTarget(new Vector3(0, 0, -4));
        Scene.Run();
        // From (-3, -1) towards (0, -4), it stops one cell short along x, at (-1, -4).
        Assert.Equal((-1f, -4f), Cell(scene.units[0]));
        movement.SetDistance(2);
        movement.MoveToTarget(new Vector3(4, 0, -6));
        Scene.Run();
        // With distance 2, the walk from (-1, -4) towards (4, -6) stops two cells short along x,
        // at (2, -6).
        Assert.Equal((2f, -6f), Cell(scene.units[0]));
    }

    #endregion
}
