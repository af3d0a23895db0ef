/*
 * After the base action, heals a target of the same type by healAmount and plays the attacking
 * animation.
 */
using UnityEngine;

public class HealerUnit : Unit
{
    public int healAmount = 1;

    public override void PerformAction()
    {
        base.PerformAction();
        if (target == null) return;
        if (type == target.type)
        {
            anim.SetTrigger("attacking");

            target.GetComponent<HealthController>().ApplyHealing(healAmount, this);
        }
    }
}
