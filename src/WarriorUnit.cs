/*
 * A unit whose action, after the base class raises OnCompletedMove, damages a target of the other
 * type and triggers its attack animation.
 */
using UnityEngine;

public class WarriorUnit : Unit {

    public int damage = 1;

    public override void PerformAction()
    {
        base.PerformAction();
        if (target == null) return;

        if (type != target.type) //attack if opposite type
        {
            anim.SetTrigger("attacking");
            target.GetComponent<HealthController>().ApplyDamage(damage, this);

        }
    }

}
