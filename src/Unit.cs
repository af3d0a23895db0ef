/*
 * Drives one grid unit: on start it snaps to whole x and z, announces itself through the static
 * OnIntialized event, labels itself and fades its sprites and text in, raising OnReady once fully
 * opaque. A command calls MoveToAndPerformAction, which hands the target position to
 * ClickGridMovement. That component's OnMoveCompleted callback runs PerformAction only after an
 * uninterrupted move, and subclasses override PerformAction to act on target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Unit : MonoBehaviour
{
    protected ClickGridMovement gridMovement;
    protected Animator anim;

    public UnitType type = UnitType.Ally;
    public Unit target;
    /// <summary>
    /// Static, so a listener subscribed before a unit's Start runs receives that unit as it starts.
    /// </summary>
    public static Action<Unit> OnIntialized;
    public Action OnReady;
    public Action OnCompletedMove;
    public TextMeshPro txtmsh;

    public int range = 1;
    public float FadeInSpeed = 50.0f;

    #region UNITY API

    void Start()
    {
        anim = GetComponent<Animator>();

        // Casting truncates toward zero, so x 2.7 becomes 2 and -1.5 becomes -1; y is left
        // unchanged.
        transform.position = new Vector3((int)transform.position.x, transform.position.y, (int)transform.position.z);
        gridMovement = GetComponent<ClickGridMovement>();
        gridMovement.OnMoveCompleted += MoveCompleted;
        gridMovement.SetDistance(range);

        if (OnIntialized != null) OnIntialized(this);

        // Runs after OnIntialized so the label shows any name a listener assigned during that
        // call.
        txtmsh = GetComponentInChildren<TextMeshPro>();
        txtmsh.text = name;

        StartCoroutine(FadeIn());
    }

    #endregion

    /// <summary>
    /// Subscribes to the target's death so an arrival after it died finds target null; the previous
    /// target's death no longer counts.
    /// </summary>
    public void MoveToAndPerformAction(Unit _target)
    {
        if (target != null) target.GetComponent<HealthController>().OnDeath -= TargetDied;
        target = _target;

        HealthController hController = target.GetComponent<HealthController>();
        hController.OnDeath += TargetDied;

        // The action itself happens later, in MoveCompleted, once the movement component reports
        // back.
        gridMovement.MoveToTarget(target.transform.position);
    }
    private void TargetDied(Unit unit)
    {
        target = null;
    }
    public void MoveCompleted(bool bInterrupted)
    {
        if (!bInterrupted)
        {
            PerformAction();
        }
    }
    public virtual void PerformAction() 
    {

        if (OnCompletedMove != null) OnCompletedMove();
    }

    #region COROUTINES

    IEnumerator FadeIn()
    {
        List<SpriteRenderer> sprites = new List<SpriteRenderer>();
        List<TextMeshPro> texts = new List<TextMeshPro>();

        SpriteRenderer _sprite = GetComponent<SpriteRenderer>();
        if(_sprite) sprites.Add(_sprite);

        SpriteRenderer[] _sprites = GetComponentsInChildren<SpriteRenderer>();
        if (_sprites != null && _sprites.Length > 0) sprites.AddRange(_sprites);

        TextMeshPro[] _texts = GetComponentsInChildren<TextMeshPro>();
        if (_texts != null && _texts.Length > 0) texts.AddRange(_texts);

        float alpha = 0.0f;
        bool completed = false;


        while (!completed)
        {
            // With the default speed t is 0.05, so alpha goes 0.05, about 0.0975, and so on; it
            // first exceeds 0.9 after about 45 frames and then snaps to 1. A speed of 0 keeps
            // alpha at 0, so OnReady never fires.
            alpha = Mathf.Lerp(alpha, 1.0f, FadeInSpeed / 1000.0f);
            if (alpha > 0.9f) alpha = 1.0f;
            foreach (SpriteRenderer sprite in sprites)
            {
                Material m = sprite.material;
                m.color = new Color(m.color.r, m.color.g, m.color.b, alpha);
            }
            foreach (TextMeshPro text in texts)
            {
                text.faceColor = new Color(text.faceColor.r, text.faceColor.g, text.faceColor.b, alpha);
            }

            // Exact comparison works only because the snap above sets alpha to exactly 1.
            completed = (alpha == 1.0f);
            yield return null;
        }

        if (OnReady != null) OnReady();

        yield break;
    }  
    
    #endregion
}
