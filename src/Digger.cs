/*
 * Base grid mover for pooled diggers. Move snaps to the 1-unit grid and aims one cell away. Then,
 * on each Update while the level is Playing and a move is underway, ProcessMovement,
 * ProcessDigging and UpdateCollisions run in that order. UpdateCollisions linecasts toward the
 * target and tracks the blocking tile as currentTile: movement stops DigDistance short of it, and
 * digging hits it every digSpeed seconds until it deactivates. Kill picks a death coroutine by
 * reason, and each one hides the object, spawns effects and calls ProcessDeath. UpdateAnimator
 * runs every frame, moving a separately parented animator onto the digger and picking dig, run or
 * idle for the facing direction.
 */
using System.Collections;
using UnityEngine;

public class Digger : PooledObject
{
    /// <summary>
    /// Grid size used by Move and ChangeDirection when snapping. Move's step vectors are one unit
    /// long, so each move advances exactly one cell of this size.
    /// </summary>
    public const float DIGGER_SNAP_INCREMENT = 1f;

    // Cached components
    [Header("Internals")]
    public Transform _transform;
    public Collider _collider;
    public Renderer _renderer;

    // General-purpose animator, along with a direct reference to its transform so that
    // we don't need to call _animator.transform everywhere.
    [Header("Animator Visual")]
    public Animator animator;
    public Transform animatorTransform;

    public LayerMask tileMask;
    public LayerMask emptySpaceMask;
    protected Transform currentDigTile;

    /// <summary>
    /// GameTime timestamp that must be exceeded before the next dig. It starts at 0, so the first
    /// contact digs at once.
    /// </summary>
    protected float nextDig;
    
    public PooledObject deathObject;

    protected bool isDead;

    // Information for current movement 
    [Header("Base Audio")]
    public SFXType moveSfx;
    public SFXType drillSfx;

    protected bool moving;
    /// <summary>
    /// Recorded with Time.time, not GameTime. UpdateAnimator compares against it to keep the run
    /// clip for MoveToIdleDelay after a move ends.
    /// </summary>
    protected float lastMoveEnded;
    /// <summary>
    /// Tile hit by the latest linecast toward moveTarget; null means the path is clear. A tile
    /// whose GameObject has gone inactive is treated as gone and cleared.
    /// </summary>
    protected Tile currentTile;
    RaycastHit currentHit;

    // Animator speed multipliers.
    public float runAnimSpeedMulti = 1f;
    public float digAnimSpeedMulti = 1f;
    public float idleAnimSpeedMulti = 1f;

    [Header("Movement/Digging")]

    // Current direction the tool is facing, which is used to 
    // maintain which direction we're moving in while constantly
    // checking for intersecting with the tile tree.
    public DiggerMoveDirection currentMoveDirection = DiggerMoveDirection.Down;
    public float moveSpeed = 5f;
    public float digSpeed = .5f;

    // Various internal move tracking
    protected Vector3 moveTarget = Vector3.zero;
    protected Vector3 moveStartPoint = Vector3.zero;
    protected Vector3 nearestCollisionPoint = Vector3.zero;

    // Various animator keys which are used in favoured "SetKNAME" calls
    // of the animator.
    protected int idleAnimMultiplierKey = Animator.StringToHash("IdleSpeedMultiplier");
    protected int runAnimMultiplierKey = Animator.StringToHash("RunSpeedMultiplier");
    protected int digAnimMultiplierKey = Animator.StringToHash("DigSpeedMultiplier");

    // Hashed anim strings, used for crossfade performance.
    protected int anim_IdleU = Animator.StringToHash("Up.IdleU");
    protected int anim_RunU = Animator.StringToHash("Up.RunU");
    protected int anim_DigU = Animator.StringToHash("Up.DigU");

    protected int anim_IdleD = Animator.StringToHash("Down.IdleD");
    protected int anim_RunD = Animator.StringToHash("Down.RunD");
    protected int anim_DigD = Animator.StringToHash("Down.DigD");

    protected int anim_IdleL = Animator.StringToHash("Left.IdleL");
    protected int anim_RunL = Animator.StringToHash("Left.RunL");
    protected int anim_DigL = Animator.StringToHash("Left.DigL");

    protected int anim_IdleR = Animator.StringToHash("Right.IdleR");
    protected int anim_RunR = Animator.StringToHash("Right.RunR");
    protected int anim_DigR = Animator.StringToHash("Right.DigR");

    /// <summary>
    /// Hash of the last cross-faded state. Setting it to -1 forces the next CrossfadeAnimation call
    /// to go through.
    /// </summary>
    protected int currentAnim = -1;

    public bool IsDead
    {
        get { return isDead; }
    }

    public virtual Digger_Player Player
    {
        get { return null; }
    }

    public virtual Digger_BadGuy BadGuy
    {
        get { return null; }
    }

    public bool IsEditorSelected
    {
        get { return false; }
    }

    /// <summary>
    /// Resets per-life state for pooled reuse. moveTarget becomes the current position, so the
    /// digger stays put and the laser death tween heads here.
    /// </summary>
    protected virtual void OnEnable()
    {
        isDead = false;
        currentDigTile = null;
        moving = false;

        moveTarget = _transform.localPosition;
        currentAnim = -1;

        // An Exploder bad guy starts facing None, which matches no case in UpdateAnimator's
        // switch, so no directional clip is requested for it.
        if (BadGuy != null && BadGuy.badGuyType == BadGuyType.Exploder)
            currentMoveDirection = DiggerMoveDirection.None;

        if (animatorTransform != null)
        {
            currentAnim = -1;
            animatorTransform.localPosition = _transform.localPosition;
            animatorTransform.gameObject.SetActive(true);

            // The animator is stepped before and after choosing a state, so the chosen clip is
            // already applied on the first visible frame.
            animator.Update(Time.deltaTime);
            UpdateAnimator();
            animator.Update(Time.deltaTime);

            // Reset again so the first Update re-issues the cross-fade rather than skipping it as
            // a repeat.
            currentAnim = -1;
        }
    }

    protected virtual void OnDisable()
    {
        if (animatorTransform != null)
        {
            animatorTransform.gameObject.SetActive(false);
        }
    }

    protected virtual void Start()
    {
        if (animatorTransform != null)
        {
            // The animator is moved under the pool root, keeping its world pose, and its rotation
            // is cleared, so it doesn't turn with the digger's LookAt. UpdateAnimator copies
            // localPosition across, so this parent's space has to line up with the digger's.
            animatorTransform.SetParent(LM.inst.poolRoot, true);
            animatorTransform.rotation = Quaternion.identity;
        }
    }
    
    protected virtual bool ShouldUpdate
    {
        get { return true; }
    }

    protected virtual void Update()
    {   
        // The animator follows the digger even while it is dead, a UI container is open, or
        // ShouldUpdate is false. Only the gameplay below is gated.
        UpdateAnimator();

        if (isDead 
            || UIContainer.currentContainer != null
            || !ShouldUpdate)
            return;

        if (currentTile != null && !currentTile.gameObject.activeInHierarchy)
            currentTile = null;
        
        // Order matters here. Movement clamps against the collision found on the previous frame,
        // digging uses that same tile, and the collision refresh then prepares the next frame.
        if (LM.inst.currentState == LevelState.Playing 
            && moving)
        {
            ProcessMovement();
            ProcessDigging();
            UpdateCollisions();
        }
    }

    /// <summary>
    /// Example: at (2.4, -3.6) moving Left, the target is the snapped (2, -4) plus (-1, 0), giving
    /// (1, -4). moveStartPoint keeps the unsnapped position. Collisions are refreshed at once, so
    /// the first ProcessMovement already knows about any tile in the way.
    /// </summary>
    public virtual void Move(DiggerMoveDirection direction)
    {
        if (direction == DiggerMoveDirection.None)
            return;

        moving = true;
        moveStartPoint = _transform.localPosition;
        moveTarget = Utilities.SnapVector(_transform.localPosition, DIGGER_SNAP_INCREMENT) + ConvertDirectionToVector(direction);

        ChangeDirection(direction);
        UpdateCollisions();
        OnMoveStarted(moveTarget);
    }

    protected virtual void OnMoveStarted(Vector3 destination)
    {
        
    }

    /// <summary>
    /// None, and any value not listed, yields zero, so the target is just the snapped position.
    /// </summary>
    Vector3 ConvertDirectionToVector(DiggerMoveDirection d)
    {
        switch (d)
        {
            case DiggerMoveDirection.Left:
                return Vector3.left;
            case DiggerMoveDirection.Right:
                return Vector3.right;
            case DiggerMoveDirection.Down:
                return Vector3.down;
            case DiggerMoveDirection.Up:
                return Vector3.up;
        }

        return Vector3.zero;
    }

    protected virtual float DeltaTime
    {
        get { return GameTime.deltaTime; }
    }

    /// <summary>
    /// Gap kept between the digger and a blocking tile's bounds; it is also the ray length in
    /// GetTileInFrontOfMe.
    /// </summary>
    protected virtual float DigDistance
    {
        get { return .5f; }
    }

    protected void ProcessMovement()
    {
        if (LM.inst.currentState != LevelState.Playing)
            return;

        Vector3 cachedPosition = _transform.localPosition;

        // Only the axis of the current direction is clamped below. The result is a full step
        // toward the target, limited to stop DigDistance short of the nearest bound point.
        cachedPosition = Vector3.MoveTowards(cachedPosition, moveTarget, moveSpeed * DeltaTime);

        if (IsCollidingWithSomethingSolid)
        {
            switch (currentMoveDirection)
            {
                case DiggerMoveDirection.Up:
                    cachedPosition.y = Mathf.Clamp(cachedPosition.y, float.MinValue, nearestCollisionPoint.y - DigDistance);
                    break;

                case DiggerMoveDirection.Down:
                    // Example: moving Down toward y = -4 onto a tile whose top is at -3.5 clamps y
                    // to at least -3.0. The target is never reached, so the move stays active and
                    // digging continues until the tile deactivates and the clamp lifts.
                    cachedPosition.y = Mathf.Clamp(cachedPosition.y, nearestCollisionPoint.y + DigDistance, float.MaxValue);
                    break;

                case DiggerMoveDirection.Left:
                    cachedPosition.x = Mathf.Clamp(cachedPosition.x, nearestCollisionPoint.x + DigDistance, float.MaxValue);
                    break;

                case DiggerMoveDirection.Right:
                    cachedPosition.x = Mathf.Clamp(cachedPosition.x, float.MinValue, nearestCollisionPoint.x - DigDistance);
                    break;
            }
        }

        // Snap the transform to the target if we're really close.
        if (Vector3.Distance(cachedPosition, moveTarget) < .01f)
        {
            _transform.localPosition = moveTarget;
            
            moving = false;
            UpdateCollisions();

            OnMoveEnded();
        }
        else
        {
            _transform.localPosition = cachedPosition;
        }
    }

    public Tile GetTileInFrontOfMe()
    {
        RaycastHit hit;
        // Casts from _transform.localPosition along transform.forward, which ChangeDirection aims
        // along the move direction. It returns null when nothing on tileMask is within
        // DigDistance, or when the hit has no Tile.
        if (Physics.Raycast(_transform.localPosition, _transform.forward, out hit, DigDistance, tileMask))
        {
            return hit.collider.GetComponent<Tile>();
        }
        else
        {
            return null;
        }
    }

    protected virtual void OnMoveEnded()
    {
        lastMoveEnded = Time.time;
        SM.inst.PlaySFX(moveSfx, _transform.localPosition);
    }

    protected virtual void ProcessDigging()
    {
        // Example: with digSpeed 0.5, contact at time 3.0 digs at once and sets nextDig to 3.5.
        // The next dig needs a time strictly above 3.5. OnDig runs before Tile.Dig so overrides
        // see the tile before it reacts.
        if (IsCollidingWithSomethingSolid && GameTime.time > nextDig)
        {
            nextDig = GameTime.time + digSpeed;
                        
            if (currentTile != null)
            {
                OnDig(currentTile);
                    
                currentTile.Dig(this);
                SM.inst.PlaySFX(drillSfx, _transform.localPosition);
            }


        }
    }

    protected virtual void OnDig(Tile t)
    {
        
    }

    public virtual bool IsCollidingWithSomethingSolid
    {
        get
        {
            // This getter has a side effect: it clears a tile whose GameObject is no longer active
            // in the hierarchy, so a destroyed tile stops blocking and digging on the same frame.
            if (currentTile != null && !currentTile.gameObject.activeInHierarchy)
                currentTile = null;

            return currentTile != null;
        }
    }

    protected virtual void UpdateCollisions()
    {
        // Triggers are ignored, and only the single hit this linecast reports is considered. With
        // no hit, nearestCollisionPoint ends up at Vector3.zero.
        Physics.Linecast(_transform.localPosition, moveTarget, out currentHit, tileMask, QueryTriggerInteraction.Ignore);

        // Find closest point on the hit(s) collider(s).
        Vector3 closestPoint = Vector3.zero;
        float closestDistance = float.MaxValue;
        bool tileChanged = false;
        if (currentHit.collider != null)
        {
            // Uses the bound point closest to the digger, not the ray's hit point; ProcessMovement
            // clamps against this point.
            Vector3 point = currentHit.collider.ClosestPointOnBounds(_transform.localPosition);
            float distance = Vector3.Distance(_transform.localPosition, point);

            if (distance < closestDistance)
            {
                closestDistance = distance;
                closestPoint = point;
            }
        }

        // Counts as a change when a tile first appears, disappears, or is replaced by a different
        // collider. A hit collider without a Tile component leaves currentTile null.
        if ((currentTile == null && currentHit.collider != null) 
              || (currentTile != null && currentTile._collider != currentHit.collider))
        {
            tileChanged = true;
        }

        if (tileChanged)
        {
            // The old tile gets OnDigEnded before the new one gets OnDigStarted, so at most one
            // tile is in its dig state per digger.
            if (currentTile != null)
            {
                currentTile.OnDigEnded();
            }

            currentTile = null;
            if (currentHit.collider != null)
            {
                currentTile = currentHit.collider.GetComponent<Tile>();
                if (currentTile != null)
                {
                    currentTile.OnDigStarted();
                }
            }
        }

        nearestCollisionPoint = closestPoint;
    }

    public virtual void ChangeDirection(DiggerMoveDirection newDirection)
    {
        // Keeping the same direction is a no-op, so the position is snapped here only when the
        // digger turns.
        if (currentMoveDirection == newDirection)
            return;

        _transform.localPosition = Utilities.SnapVector(_transform.localPosition, DIGGER_SNAP_INCREMENT);

        currentMoveDirection = newDirection;

        // Looks at the neighbouring cell with -forward as up, so transform.forward points along
        // the move. With None, lookAt stays at the digger's own position.
        Vector3 lookAt = _transform.localPosition;

        switch (currentMoveDirection)
        {
            case DiggerMoveDirection.Up:
                lookAt += Vector3.up;
                break;

            case DiggerMoveDirection.Down:
                lookAt += Vector3.down;
                break;

            case DiggerMoveDirection.Left:
                lookAt += Vector3.left;
                break;

            case DiggerMoveDirection.Right:
                lookAt += Vector3.right;
                break;
        }

        _transform.LookAt(lookAt, -Vector3.forward);

        // While a move is underway, the new facing can change what lies ahead, so collisions are
        // redone immediately.
        if (moving)
            UpdateCollisions();
    }

    public virtual void Kill(Digger by, Tile tile, KillReason reason)
    {
        // isDead makes repeat kills no-ops, so only the first reason's death sequence runs.
        if (isDead)
            return;

        isDead = true;

        if (reason == KillReason.Laser)
        {
            StartCoroutine(DeathSequence_Laser(by, tile, reason));
        }
        else if (reason == KillReason.Lava)
        {
            // Lava deaths reuse the laser sequence, including its slide toward moveTarget.
            StartCoroutine(DeathSequence_Laser(by, tile, reason));
        }
        else if (reason == KillReason.Digger)
        {
            StartCoroutine(DeathSequence_Digger(by, tile, reason));
        }
        else if (reason == KillReason.Explosion)
        {
            StartCoroutine(DeathSequence_Explosion(by, tile, reason));
        }
        else
        {
            StartCoroutine(FallbackDeathSequence(by, tile, reason));
        }
    }
    
    protected virtual void ProcessDeath(Digger by, Tile tile, KillReason reason)
    {
        if (animatorTransform != null)
        {
            animatorTransform.gameObject.SetActive(false);
        }
    }
    
    protected virtual IEnumerator DeathSequence_Laser(Digger by, Tile tile, KillReason reason)
    {
        // Shortly wait, then hide/kill off the body.
        _transform.positionTo(.15f, moveTarget, false);

        yield return new WaitForSeconds(.15f);

        // Deactivating the object stops this coroutine at its next yield and runs OnDisable, which
        // hides the animator. Everything after this line therefore runs in the same step, and no
        // yield may be added after it.
        gameObject.SetActive(false);

        // Effects are spawned only where CM.inst.CheckEffectPosition accepts the position.
        // ProcessDeath runs either way.
        if (CM.inst.CheckEffectPosition(_transform.localPosition))
        {
            // Create the dust effect if we can at this location
            if (tile != null && tile.killEffect != null)
                LM.inst.InstantiatePooledObject(tile.killEffect, _transform.localPosition, tile.killEffect.transform.rotation);

            // Create the dust effect if we can at this location
            if (deathObject != null)
                LM.inst.InstantiatePooledObject(deathObject, _transform.localPosition, deathObject.transform.rotation);
        }
        
        ProcessDeath(by, tile, reason);
    }

    protected virtual IEnumerator DeathSequence_Digger(Digger by, Tile tile, KillReason reason)
    {
        // Shortly wait, then hide/kill off the body.
        yield return new WaitForSeconds(.15f);

        gameObject.SetActive(false);

        if (CM.inst.CheckEffectPosition(_transform.localPosition))
        {
            // Create the dust effect if we can at this location
            if (deathObject != null)
                LM.inst.InstantiatePooledObject(deathObject, _transform.localPosition, deathObject.transform.rotation);
        }
        
        ProcessDeath(by, tile, reason);
    }

    protected virtual IEnumerator DeathSequence_Explosion(Digger by, Tile tile, KillReason reason)
    {
        // Shortly wait, then hide/kill off the body.
        yield return new WaitForSeconds(.05f);

        // Explosion deaths disappear after a shorter 0.05 s delay.
        gameObject.SetActive(false);

        if (CM.inst.CheckEffectPosition(_transform.localPosition))
        {
            // Create the dust effect if we can at this location
            if (deathObject != null)
                LM.inst.InstantiatePooledObject(deathObject, _transform.localPosition, deathObject.transform.rotation);
        }
        
        ProcessDeath(by, tile, reason);
    }

    protected virtual IEnumerator FallbackDeathSequence(Digger by, Tile tile, KillReason reason)
    {
        // Any reason not handled above waits a single frame before the object is hidden.
        yield return null;

        gameObject.SetActive(false);

        if (CM.inst.CheckEffectPosition(_transform.localPosition))
        {
            // Create the dust effect if we can at this location
            if (deathObject != null)
                LM.inst.InstantiatePooledObject(deathObject, _transform.localPosition, deathObject.transform.rotation);
        }

        ProcessDeath(by, tile, reason);
    }
    
    protected virtual float MoveToIdleDelay
    {
        get { return .2f; }
    }

    /// <summary>
    /// For each facing direction the priority is dig while blocked, then run while moving or within
    /// MoveToIdleDelay of the last move ending, then idle. If the animator is missing or inactive,
    /// a warning is logged instead, on every call.
    /// </summary>
    protected virtual void UpdateAnimator()
    {
        if (animator != null && animator.isActiveAndEnabled)
        {
            // Move the animator to th new location
            animatorTransform.localPosition = _transform.localPosition;

            // Setup animator speed multipliers
            animator.SetFloat(runAnimMultiplierKey, runAnimSpeedMulti);
            animator.SetFloat(digAnimMultiplierKey, digAnimSpeedMulti);
            animator.SetFloat(idleAnimMultiplierKey, idleAnimSpeedMulti);

            // Make sure we show the correct anim for the direction we're facing
            switch (currentMoveDirection)
            {
                case DiggerMoveDirection.Up:
                    if (IsCollidingWithSomethingSolid) CrossfadeAnimation(anim_DigU);
                    else if (moving || Time.time < lastMoveEnded + MoveToIdleDelay) CrossfadeAnimation(anim_RunU);
                    else CrossfadeAnimation(anim_IdleU);
                    break;

                case DiggerMoveDirection.Down:
                    if (IsCollidingWithSomethingSolid) CrossfadeAnimation(anim_DigD);
                    else if (moving || Time.time < lastMoveEnded + MoveToIdleDelay) CrossfadeAnimation(anim_RunD);
                    else CrossfadeAnimation(anim_IdleD);
                    break;

                case DiggerMoveDirection.Left:
                    if (IsCollidingWithSomethingSolid) CrossfadeAnimation(anim_DigL);
                    else if (moving || Time.time < lastMoveEnded + MoveToIdleDelay) CrossfadeAnimation(anim_RunL);                    
                    else CrossfadeAnimation(anim_IdleL);
                    break;

                case DiggerMoveDirection.Right:
                    if (IsCollidingWithSomethingSolid) CrossfadeAnimation(anim_DigR);
                    else if (moving || Time.time < lastMoveEnded + MoveToIdleDelay) CrossfadeAnimation(anim_RunR);
                    else CrossfadeAnimation(anim_IdleR);
                    break;
            }
        }
        else
        {
            Debug.LogWarning(string.Format("{0} animator is disabled, skipping anim update", gameObject.name), this);
        }
    }

    protected virtual void CrossfadeAnimation(int target, float time = .1f)
    {
        // Repeat requests for the current state are dropped, so calling this every frame doesn't
        // restart the cross-fade. The default 0.1 is a normalized transition duration.
        if (currentAnim != target)
        {
            animator.CrossFade(target, time);
            currentAnim = target;
        }
    }
}
