/*
 * Moves a unit to a clicked point in two axis-aligned legs and reports through OnMoveCompleted
 * whether a newer order cut the move short. MoveToTarget starts RectMove, which runs two MoveTo
 * legs and snaps the position after each. An order given mid-move clears movementInProgress and
 * sets interrupted, so the running move ends, reports true and resets interrupted before the
 * waiting move starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClickGridMovement : MonoBehaviour
{   
    private Transform _transform;
    public float moveSpeed = 10;
    /// <summary>
    /// How far short of the destination the second leg stops; SetDistance changes it.
    /// </summary>
    private float distance = 1;

    private bool movementInProgress = false;
    private bool interrupted = false;
    
    
    public Action<bool> OnMoveCompleted;

    void Awake()
    {
        _transform = GetComponent<Transform>();
    }

    public void SetDistance(float value)
    {
        this.distance = value;
    }
    
    public void MoveToTarget(Vector3 targetPos)
    {
        if (movementInProgress)
        {
            movementInProgress = false;
            interrupted = true;
        }
        StartCoroutine(RectMove(targetPos));
    }
    private IEnumerator RectMove(Vector3 destination)
    {
        // An interrupted move ends and reports first, so the two never move the unit at once.
        while (interrupted) yield return null;
        movementInProgress = true;
        
        Vector3 moveVector = destination - _transform.position;
        
        // Targets within 1.5 units complete at once without moving.
        if (Vector3.Distance(_transform.position, destination) <= 1.5)
        {
            movementInProgress = false;
            OnMoveCompleted?.Invoke(interrupted);
            yield break;
        }

        // Signed components are compared, so a move of (-3,0,2) takes the x leg first.
        if (moveVector.x < moveVector.z)
        {
            Vector3 target = _transform.position + new Vector3(RoundFloat(moveVector.x),0,0);

            yield return StartCoroutine( MoveTo(target,0.01f));
            // Snaps away the error left by the 0.01 threshold so the first axis lands exactly on
            // the destination.
            _transform.position = new Vector3(destination.x, _transform.position.y, _transform.position.z);
            target = _transform.position + new Vector3(0,0,RoundFloat(moveVector.z));
            
            yield return StartCoroutine(MoveTo(target,distance));

            // Ends one distance short along the travel direction: with distance 1, going from z 0
            // to z 5 stops at z 4.
            float move = moveVector.z < 0 ? -1  * distance : 1* distance;
            _transform.position = new Vector3(transform.position.x, _transform.position.y, destination.z - move);
        }
        else
        {
            Vector3 target = _transform.position + new Vector3(0,0,RoundFloat(moveVector.z));

            yield return StartCoroutine( MoveTo(target,0.01f));
            _transform.position = new Vector3(transform.position.x, _transform.position.y, destination.z );
            target = _transform.position + new Vector3(RoundFloat(moveVector.x),0,0);
            
            yield return StartCoroutine(MoveTo(target,distance));

            float move = moveVector.x < 0 ? -1 * distance : 1 * distance;
            _transform.position = new Vector3(destination.x - move, _transform.position.y, transform.position.z );
        }
        
        
        movementInProgress = false;
        OnMoveCompleted?.Invoke(interrupted);
        interrupted = false;
    }

    private IEnumerator MoveTo(Vector3 destination,float threshold)
    {
        while (true)
        {
            _transform.position = Vector3.MoveTowards(_transform.position, destination, moveSpeed * Time.deltaTime) ;
            // Clearing movementInProgress ends the current leg on the next frame.
            if (Vector3.Distance(_transform.position, destination) < threshold || !movementInProgress) yield break;
            yield return null;

        }
    }
    
    
    public int RoundFloat(float val)
    {
        // Rounds away from zero only when the fraction exceeds 0.5: 2.7 gives 3, -2.7 gives -3,
        // 2.5 gives 2.
        return (Mathf.Abs(val) - (int)Mathf.Abs(val)) > 0.5f ? (int)val + (val > 0? 1 : -1) : (int)val;
    }
}
