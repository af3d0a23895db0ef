/*
 * Keeps the lists of live and dead units, fed by Unit.OnIntialized and by each unit's OnDeath.
 * Text commands from HUD are parsed and resolved to units by name, then turned into a focus event
 * or a move-and-act order on an ally. Static events publish focus, the current ally list for
 * targeting, and the loss of the last ally. Awake must run before units start, or their
 * OnIntialized calls are not received.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UnitHandler : MonoBehaviour
{
    List<Unit> units;
    List<Unit> deadUnits;
    public Action<Unit> OnCompleted;
    public static Action<Unit> OnFocused;
    public static Action<List<Unit>> OnUpdateTarget;
    public static Action OnEveryoneDied;
    public AudioClip DeathSound;

    #region UNITY API

    void Awake()
    {
        HUD.OnSubmitCommand += this.StartCommand;
        Unit.OnIntialized += RegisterUnit;
        units = new List<Unit>();
        deadUnits = new List<Unit>();
        MainMenu.OnPlay += UpdateEnemyTarget;
    }

    #endregion

    #region INITIALIZATION & UNITS

    /// <summary>
    /// Counts include dead units, so names are not reused: with two allies registered, live or
    /// dead, the next is named C (65 + 2 as a character), and with three enemies the next is named
    /// 4.
    /// </summary>
    void RegisterUnit(Unit unit)
    {
        int count = 0;
        if (unit.type == UnitType.Ally)
        {
            count = units.Where(x => x.type == UnitType.Ally).ToList().Count;
            count += deadUnits.Where(x => x.type == UnitType.Ally).ToList().Count;
            //convert 
            unit.name = ((char)(count + 65)).ToString();
            unit.OnCompletedMove += UpdateEnemyTarget;
        }
        else if (unit.type == UnitType.Enemy)
        {
            count = units.Where(x => x.type == UnitType.Enemy).ToList().Count;
            count += deadUnits.Where(x => x.type == UnitType.Enemy).ToList().Count;
            unit.name = (count + 1).ToString();
        }

        // A unit already in the list keeps one entry and one OnDeath subscription, but its name is
        // still recomputed above.
        if (!units.Contains(unit))
        {
            units.Add(unit);
            HealthController hController = unit.GetComponent<HealthController>();
            hController.OnDeath += UnitDied;
        }
    }
    private void UpdateEnemyTarget()
    {
        List<Unit> enemies = units.Where(x => x.type == UnitType.Enemy).ToList();
        List<Unit> allies = units.Where(x => x.type == UnitType.Ally).ToList();

        for (int i = 0; i < enemies.Count; i++)
        {
            if (OnUpdateTarget != null) OnUpdateTarget(allies);
        }
    }
    void UnitDied(Unit unit)
    {
        // The dying unit is still in units here, so it is excluded; if no other ally remains,
        // OnEveryoneDied fires before the removal below.
        if(units.Where(x => x.type == UnitType.Ally && x != unit).ToList().Count == 0)
        {
            if (OnEveryoneDied != null) OnEveryoneDied();
        }
        // play SFX
        GetComponent<AudioSource>().PlayOneShot(DeathSound);

        units.Remove(unit);
        deadUnits.Add(unit);
    }
    #endregion

    #region HANDLE USER INPUTS

    public void StartCommand(string commandText)
    {
		// Examples: "A,2" moves ally A toward unit 2, "A" focuses on A, while "A," or "A,B,C" fall
		// through to bad input because a part is empty or there are too many parts.
		string [] charactersAsString = commandText.Trim().Split(',');

		if(charactersAsString.Length == 2
            && charactersAsString[0].Length > 0
            && charactersAsString[1].Length > 0)
		{
            HandleCharacterInteraction(charactersAsString [0], charactersAsString [1]);
		}
        else if(charactersAsString.Length == 1
                && charactersAsString[0].Length > 0)
        {
            FocusOnCharacter(charactersAsString[0]);
        }
        else //bad input
        {
            print("IGNORING YOUR INPUT");
        }
    }

    Unit GetUnitByType(string unitName, UnitType type)
    {
        // Matches by substring, so the name 1 also matches a unit named 10; the first match in
        // list order wins.
        return units.Where(x => x.name.Contains(unitName) && x.type == type).FirstOrDefault();
    }
    Unit GetUnit(string unitName)
    {
        return units.Where(x => x.name.Contains(unitName)).FirstOrDefault();
    }
    public void CheckForAllyInRange(Unit enemy)
    {
        List<Unit> allies = units.Where(x => x.type == UnitType.Ally).ToList();
        if(OnUpdateTarget != null) OnUpdateTarget(allies); 
    }
    public Unit GetClosestHealerAlly(Unit enemy)
    {
        Unit ret = null;
        float dist = 0.0f;
        List<HealerUnit> allies = units.OfType<HealerUnit>().Where(x => x.type == UnitType.Ally).ToList();

        for (int i = 0; i < allies.Count; i++)
        {
            // The first healer is always taken; later ones replace it only when they are closer to
            // a non-null enemy, so a null enemy yields the first healer. Returns null when no ally
            // healer exists.
            if (ret == null || (enemy != null && (enemy.transform.position-allies[i].transform.position).magnitude < dist))
            {
                ret = allies[i];
                if (enemy != null) dist = (enemy.transform.position - ret.transform.position).magnitude;
            }
        }
        return ret;
    }
    
    void FocusOnCharacter(string character1)
    {
        Unit action;
        // Uppercasing lets a lowercase a find ally A.
        string actionName = character1.ToUpper();

        action = GetUnit(actionName);
        if (action == null)
        {
            Debug.Log("did not find action ally:" + actionName);
            return;
        }

        if (OnFocused != null) OnFocused(action);
    }
    void HandleCharacterInteraction(string character1, string character2)
    {
        Unit action, target;
        string actionName = character1.ToUpper();
        string targetName = character2.ToUpper();

        // The acting unit must be an ally, while the target lookup below accepts either type.
        action = GetUnitByType(actionName, UnitType.Ally);
        if (action == null)
        {
            Debug.Log("did not find action ally:" + actionName);
            return;
        }

        target = GetUnit(targetName);
        if (target != null)
        {
            Debug.Log("did not find foe, assuming ally");
            action.MoveToAndPerformAction(target);
            return;
        }
        else
        {
            Debug.Log("did not find target");
            return;
        }
    }
    #endregion
}
