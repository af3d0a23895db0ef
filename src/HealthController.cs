using System;
using UnityEngine;

/// <summary>
/// A unit's health: damage lowers it and raises OnDeath when it reaches 0, healing raises it up to
/// maxHealth.
/// </summary>
public class HealthController : MonoBehaviour
{
    public int health = 3;
    public int maxHealth = 3;
    public Action<Unit> OnDeath;

    /// <summary>
    /// A dead unit takes no more damage, so OnDeath is raised once.
    /// </summary>
    public void ApplyDamage(int amount, Unit source)
    {
        if (health <= 0) return;
        health = Math.Max(health - amount, 0);
        if (health == 0 && OnDeath != null) OnDeath(GetComponent<Unit>());
    }

    public void ApplyHealing(int amount, Unit source)
    {
        health = Math.Min(health + amount, maxHealth);
    }
}
