/*
 * Drives one obstacle inside a spawned scenario. In Awake, obstacles with a hidden "MoveToObject"
 * child aim a constant velocity at that child. StartMove or a collision later releases them.
 * Update zeroes the velocity while the game is paused after the tutorial, restores it on resume,
 * and turns the sprite to face its heading. Player contact kills or is absorbed by a shield
 * according to obstacleType. During the tutorial, contact is reported to the parent's TeachDash or
 * TeachTurning instead. Contact with another Obstacle shrinks, hides or starts movement according
 * to collisionType. ResetObstacle undoes all of this.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour 
{
    #region class variables

    public float speed;
    public DeathType deathType;
    public ObstacleCollisionType collisionType;
    public ObstacleType obstacleType;
    /// <summary>
    /// When false, StartMove does nothing and the trail stays hidden until a startMove collision.
    /// </summary>
    public bool startMoveOnTrigger = true;

    /// <summary>
    /// Supplies the respawnObject used when this obstacle kills the player.
    /// </summary>
    private SpawnedScenario parent;
    private Vector3 startingPosition;
    private Rigidbody rigidBody;
    private TeachTurning teachTurn;
    private TeachDash teachDash;
    private GameObject moveToObject;
    /// <summary>
    /// Holds the velocity while paused. It is only written from a non-zero velocity, so later
    /// paused frames do not overwrite it with zero.
    /// </summary>
    private Vector3 savedVelocity = Vector3.zero;
    /// <summary>
    /// Scale captured in Awake. ResetObstacle restores it, and ShrinkObject uses its x as the
    /// starting size.
    /// </summary>
    private Vector3 savedScale = Vector3.zero;
    private SpriteRenderer trail;
    private SpriteRenderer sprite;
    private Collider[] colliders;
    /// <summary>
    /// Gates velocity restore and rotation in Update. Reset clears it only for obstacles that have
    /// a MoveToObject.
    /// </summary>
    private bool allowMovement;
    /// <summary>
    /// Stops a second kill while the player stays inside the trigger, until ResetObstacle clears
    /// it.
    /// </summary>
    private bool deathOccured;
    /// <summary>
    /// Velocity components computed once in Awake from speed and the angle to MoveToObject.
    /// </summary>
    private float xVelocity, yVelocity;

    /// <summary>
    /// What this obstacle does when another Obstacle enters its trigger.
    /// </summary>
    public enum ObstacleCollisionType 
    {
        none,
        shrinkStop,
        startMove,
        disable        
    }

    #endregion

    #region helper methods

    public void StartMove()
    {
        if (startMoveOnTrigger)
        {
            if (rigidBody != null)
            {
                rigidBody.velocity = new Vector2(xVelocity, yVelocity);
            }
            allowMovement = true;
        }    
    }

    public void ResetObstacle()
    {
        // A shrink still running would otherwise take the scale back toward zero.
        StopAllCoroutines();
        // Only obstacles with a MoveToObject ever move, so only they need their position and
        // velocity put back.
        if (moveToObject != null)
        {
            if (rigidBody != null)
            {
                rigidBody.velocity = new Vector2(0, 0);
            }
            transform.localPosition = startingPosition;
            allowMovement = false;
        }

        deathOccured = false;
        transform.localScale = savedScale;
        sprite.enabled = true;
        foreach (Collider childCollider in colliders)
        {
            childCollider.enabled = true;
        }


        // The trail is shown at reset only for obstacles that start moving on trigger. The others
        // show it once a startMove collision fires.
        if (startMoveOnTrigger == false)
        {
            if (trail != null)
            {
                trail.enabled = false;
            }
        }
        else
        {
            if (trail != null)
            {
                trail.enabled = true;
            }            
        }
    }

    public void ShrinkThisObject()
    {
        StartCoroutine(ShrinkObject());
    }

    /// <summary>
    /// Shrinks the obstacle that entered, not this one.
    /// </summary>
    void StartObjectShrink(Obstacle collisionObstacle)
    {
        collisionObstacle.ShrinkThisObject();
    }

    /// <summary>
    /// Starts movement regardless of startMoveOnTrigger.
    /// </summary>
    void StartThisObjectMoveOnCollision()
    {
        if (rigidBody != null)
        {
            rigidBody.velocity = new Vector2(xVelocity, yVelocity);
        }
        trail.enabled = true;
        allowMovement = true;
    }

    /// <summary>
    /// Hides this obstacle and turns its colliders off, leaving its scale as it is.
    /// </summary>
    void DisableThisObject()
    {
        sprite.enabled = false;
        foreach (Collider childCollider in colliders)
        {
            childCollider.enabled = false;
        }
        if (trail != null)
        {
            trail.enabled = false;
        }
    }

    /// <summary>
    /// Colliders go off first, then scale falls linearly over 0.3 s. For example, 0.15 s in, the
    /// scale is 0.5 of savedScale.x on all three axes.
    /// </summary>
    System.Collections.IEnumerator ShrinkObject()
    {
        foreach (Collider childCollider in colliders)
        {
            childCollider.enabled = false;
        }

        float maxTimer = 0.3f;
        float timer = maxTimer;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            float scale = timer / maxTimer * savedScale.x;
            // The last frame's deltaTime can push timer below zero, which would give a negative
            // scale.
            if (scale <= 0)
            {
                scale = 0;
            }
            transform.localScale = new Vector3(scale, scale, scale);
            yield return null;
        }
    }

    /// <summary>
    /// Same effect as DisableThisObject, used when a shield absorbs the hit.
    /// </summary>
    void DestroyObjectOnShield()
    {
        foreach (Collider childCollider in colliders)
        {
            childCollider.enabled = false;
        }
        sprite.enabled = false;
        if (trail != null)
        {
            trail.enabled = false;
        }
    }
    #endregion

    #region native methods

    /// <summary>
    /// Expects a parent transform: the tutorial helpers are read from the direct parent, while
    /// SpawnedScenario may sit on this object or any ancestor.
    /// </summary>
    void Awake()
    {
        rigidBody = GetComponent<Rigidbody>();
        parent = GetComponentInParent<SpawnedScenario>();
        startingPosition = transform.localPosition;

        var parentObject = transform.parent.gameObject;
        teachDash = parentObject.GetComponent<TeachDash>();
        teachTurn = parentObject.GetComponent<TeachTurning>();

        savedScale = transform.localScale;
        colliders = GetComponents<Collider>();
        // The trail is optional; every later use checks for null except
        // StartThisObjectMoveOnCollision.
        GameObject trailObject = HelperMethods.FindChildObjectWithName(gameObject, "particle_tail1");
        if (trailObject != null)
        {
            trail = trailObject.GetComponent<SpriteRenderer>();
        }
        sprite = GetComponent<SpriteRenderer>();
        if (startMoveOnTrigger == false)
        {
            if (trail != null)
            {
                trail.enabled = false;
            }
        }

        // The MoveToObject child serves only as an aim marker. Its sprite is hidden, and it counts
        // only if it has a SpriteRenderer.
        GameObject moveToObjectSpriteObject = HelperMethods.FindChildObjectWithName(gameObject, "MoveToObject");
        SpriteRenderer moveToObjectSprite = null;
        if (moveToObjectSpriteObject != null)
        {
            moveToObjectSprite = moveToObjectSpriteObject.GetComponent<SpriteRenderer>();
        }
        if (moveToObjectSprite != null)
        {
            moveToObjectSprite.enabled = false;
            moveToObject = moveToObjectSprite.gameObject;
        }
        if (moveToObject != null)
        {
            // The angle is used as radians: cos and sin split speed into x and y, then it is
            // converted to degrees to rotate the sprite along Z toward the target.
            float atan = HelperMethods.atan2_XY(transform.position, moveToObject.transform.position);
            xVelocity = speed * Mathf.Cos(atan);
            yVelocity = speed * Mathf.Sin(atan);
            atan = atan * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(atan, Vector3.forward);
        }
    }

	/// <summary>
	/// Pauses only when the game is stopped after the tutorial. During the tutorial, obstacles keep
	/// their velocity.
	/// </summary>
	void Update () 
    {
        if (GameManager.sharedInstance != null)
        {
            if (!GameManager.sharedInstance.gameRunning && GameManager.sharedInstance.tutorialCompleted)
            {
                if (rigidBody != null && rigidBody.velocity != Vector3.zero)
                {
                    savedVelocity = rigidBody.velocity;
                    rigidBody.velocity = Vector3.zero;
                }
            }
            else if (allowMovement && rigidBody != null)
            {
                // On the first running frame after a pause, the saved velocity is put back and
                // then cleared.
                if (rigidBody.velocity == Vector3.zero && savedVelocity != Vector3.zero)
                {
                    rigidBody.velocity = savedVelocity;
                    savedVelocity = Vector3.zero;
                }

                Vector3 direction = rigidBody.velocity.normalized;
                float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                // Eases toward the heading at a rate of 15 per second of deltaTime rather than
                // snapping.
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.AngleAxis(angle, Vector3.forward), Time.deltaTime * 15);
            }
        }
	}

    /// <summary>
    /// A player hit is handled before obstacle contact, so an object that has both components
    /// counts only as the player.
    /// </summary>
    void OnTriggerEnter(Collider obj)
    {
        Obstacle collisionObstacle = obj.gameObject.GetComponent<Obstacle>();
        PlayerShipCollider player = obj.GetComponent<PlayerShipCollider>();

        if (player != null)
        {
            PlayerCollision(player);
        }
        else if (collisionObstacle != null)
        {
            ObstacleCollison(collisionObstacle);
        }
    }

    /// <summary>
    /// Repeats the player check every physics step of overlap, so a player still inside once dash
    /// invulnerability ends is still caught.
    /// </summary>
    void OnTriggerStay(Collider obj)
    {
        PlayerShipCollider player = obj.GetComponent<PlayerShipCollider>();
        if (player != null)
        {
            PlayerCollision(player);
        }
    }
    #endregion

    #region trigger methods

    /// <summary>
    /// After the tutorial, a kill moves the camera and ship to the scenario's respawn point and
    /// ends the game with this obstacle's deathType.
    /// </summary>
    void PlayerCollision(PlayerShipCollider playerShip)
    {
        if (GameManager.sharedInstance.tutorialCompleted)
        {
            var killPlayer = false;


            var player = playerShip.GetPlayerRef();

            if (!deathOccured && !player.dashInvulnerable)
            {

                // For asteroids and particles, an active shield takes the hit: the shield reacts
                // and this obstacle vanishes without a kill.
                if (obstacleType == ObstacleType.Asteroid || obstacleType == ObstacleType.Particle)
                {
                    if (!player.shieldInvulnerable)
                    {
                        killPlayer = true;
                    }
                    else
                    {
                        player.ShieldCollision();
                        DestroyObjectOnShield();
                    }
                }
                else
                {
                    // Any other type drops the shield and kills even a shielded player.
                    player.DisableShieldOnDeath();
                    killPlayer = true;
                }
            }

            if (killPlayer)
            {
                deathOccured = true;
                CameraController.sharedInstance.SetPlayerRespawnLocation(parent.respawnObject.transform.position);
                playerShip.PlayerCollision(parent.respawnObject.transform.position, deathType);
                GameManager.sharedInstance.GameOver(deathType);
            }
        }
        else if (teachDash != null)
        {
            // During the tutorial, contact never kills; it is reported to TeachDash, or else to
            // TeachTurning.
            teachDash.ObstacleCollisionWasMade();
        }
        else if (teachTurn != null)
        {
            teachTurn.ObstacleCollisionWasMade();
        }
    }

    /// <summary>
    /// The none type falls through every branch and does nothing.
    /// </summary>
    void ObstacleCollison(Obstacle colliderObstacle)
    {
        if (collisionType == ObstacleCollisionType.shrinkStop)
        {
            StartObjectShrink(colliderObstacle);
        }
        else if (collisionType == ObstacleCollisionType.disable)
        {
            DisableThisObject();
        }
        else if (collisionType == ObstacleCollisionType.startMove)
        {
            StartThisObjectMoveOnCollision();
        }
    }

    #endregion
}
