using System.Collections.Generic;
using UnityEngine;

public class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// A watcher for whether the player is stunned. This will stop any movement inputs
    /// </summary>
    bool stunned;

    /// <summary>
    /// How much force is applied in a direction when a player inputs a direction
    /// </summary>
    public float InputForce;

    /// <summary>
    /// How much force to rotate in a specified direction
    /// </summary>
    public float RotationForce;

    /// <summary>
    /// The player number of this specific character
    /// </summary>
    public int playerNumber;

    public ParticleSystem onStunParticleSystem;

    /// <summary>
    /// Reference to the PlayerCloaking script attached to this player 
    /// </summary>
    public PlayerCloaking cloaking;

    /// <summary>
    /// Reference to the BaggageHandling script attached to this player
    /// </summary>
    public BaggageHandling baggageHandling;

    /// <summary>
    /// Collider of the player's body
    /// </summary>
    public Collider2D bodyCollider;

    /// <summary>
    /// Reference to the ScoreManager script attached to the ScoreManager gameObject in the scene
    /// </summary>
    public ScoreManager scoreManager;

    /// <summary>
    /// Sound played when stunned
    /// </summary>
    public AudioClip onStunClip;

    /// <summary>
    /// Sound played when destryed
    /// </summary>
    public AudioClip onDestroyClip;

    /// <summary>
    /// Variable that stores the starting position to reset back to when a player is destroyed or tags another player
    /// </summary>
    Vector3 startingPosition;

    /// <summary>
    /// Storage for the starting rotation of the GameObject to reset the rotation of a player
    /// </summary>
    Quaternion startingRotation;

    Rigidbody2D playerRigidbody;

    RectTransform rectTransform;

    /// <summary>
    /// What is the respawn time for a player. This is how long he is "offscreen" and respawned in at the position he first starts at. Default 2.
    /// </summary>
    public float respawnTime = 2f;

    //List to store particle collision events
    List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();

    AudioSource audioSource;

    bool respawning;

    Coroutine stunning;

    private void Start()
    {
        // The start pose is captured once here, and every respawn returns to it.
        startingPosition = transform.position;
        startingRotation = transform.rotation;

        // GetComponentInChildren also searches this object itself.
        playerRigidbody = GetComponentInChildren<Rigidbody2D>();

        audioSource = GetComponent<AudioSource>();
    }

    private void FixedUpdate()
    {
        //No need to handle any movement if we are stunned, so cancel that code and return now
        if (stunned)
        {
            // While stunned, input and turning are skipped, but the body keeps its current
            // velocity.
            return;
        }

        //Get the direction to apply input force to
        Vector3 forceDirection = new Vector3();

        // With controllers connected, only player numbers 1 and 2 get input. The keyboard path
        // treats every number other than 1 as the second key set.
        if(ControllerManager.ControllersConnected())
        {
            if (playerNumber == 1)
            {
                if (Sinput.GetButton("Up", ControllerManager.Player1))
                    forceDirection += Vector3.up;
                if (Sinput.GetButton("Left", ControllerManager.Player1))
                    forceDirection += Vector3.left;
                if (Sinput.GetButton("Down", ControllerManager.Player1))
                    forceDirection += Vector3.down;
                if (Sinput.GetButton("Right", ControllerManager.Player1))
                    forceDirection += Vector3.right;
            }

            //Player 2 input code
            else if (playerNumber == 2)
            {
                if (Sinput.GetButton("Up", ControllerManager.Player2))
                    forceDirection += Vector3.up;
                if (Sinput.GetButton("Left", ControllerManager.Player2))
                    forceDirection += Vector3.left;
                if (Sinput.GetButton("Down", ControllerManager.Player2))
                    forceDirection += Vector3.down;
                if (Sinput.GetButton("Right", ControllerManager.Player2))
                    forceDirection += Vector3.right;
            }
        }
        else
        {
            //Keyboard input code
            if (Input.GetKey(ControllerManager.getPlayerUpKey(playerNumber)))
                forceDirection += Vector3.up;
            if (Input.GetKey(ControllerManager.getPlayerLeftKey(playerNumber)))
                forceDirection += Vector3.left;
            if (Input.GetKey(ControllerManager.getPlayerDownKey(playerNumber)))
                forceDirection += Vector3.down;
            if (Input.GetKey(ControllerManager.getPlayerRightKey(playerNumber)))
                forceDirection += Vector3.right;
        }
        

        //normalize this force vector
        forceDirection.Normalize();

        //Rotate towards target direction
        RotateTowardTarget(forceDirection);

        playerRigidbody.AddForce(InputForce * forceDirection);
    }

    /// <summary>
    /// Stun the player for a specified amount of time. A cloaking player fades in over a quarter of the stun time
    /// </summary>
    public void Stun(float stunTime)
    {
        onStunParticleSystem.Play();
        // A new stun replaces the running one, so its duration counts from now rather than adding
        // to what was left.
        if (stunning != null)
        {
            StopCoroutine(stunning);
        }
        stunning = StartCoroutine(stun(stunTime));
    }

    /// <summary>
    /// Action that resets the player to their starting position. When a seeker touches a robber, the seeker will gain points
    /// </summary>
    public void ResetPosition()
    {
        StartCoroutine(delayAndResetPosition());
    }

    public void Destroy()
    {
        StartCoroutine(destroySequence());
    }

    System.Collections.IEnumerator destroySequence()
    {
        stunned = true;

        onStunParticleSystem.Play();

        if(audioSource.isPlaying)
        {
            audioSource.Stop();
        }
        audioSource.clip = onDestroyClip;
        audioSource.Play();

        // Every component is between 0.1 and 1, so the push of magnitude 5 always points up and to
        // the right.
        Vector3 randomDirection = new Vector3(Random.Range(.1f, 1), Random.Range(.1f, 1), Random.Range(.1f, 1));

        randomDirection.Normalize();

        playerRigidbody.AddForce(randomDirection * 5);

        yield return new WaitForSeconds(1);

        // Passing an argument selects UnityEngine.Object.Destroy, not this class's parameterless
        // Destroy.
        Destroy(gameObject);
    }

    private void OnParticleCollision(GameObject other)
    {
        // Hits during a respawn are ignored.
        if(respawning)
        {
            return;
        }

        //Get the particle collision events
        ParticlePhysicsExtensions.GetCollisionEvents(other.GetComponent<ParticleSystem>(), gameObject, collisionEvents);

        foreach (ParticleCollisionEvent collisionEvent in collisionEvents)
        {
            // One event without a collider ends the check for the whole batch.
            if(collisionEvent.colliderComponent == null)
            {
                return;
            }

            // Only hits on a collider named "BodySprite" count.
            if(collisionEvent.colliderComponent.gameObject.name == "BodySprite")
            {
                StartCoroutine(delayAndResetPosition());
                return;
            }
        }
    }

    /// <summary>
    /// Stuns the player for the stun time. A cloaking player fades in over a quarter of the stun time and fades out over a quarter of it afterwards
    /// </summary>
    System.Collections.IEnumerator stun(float stunTime)
    {
        if (audioSource.isPlaying)
        {
            audioSource.Stop();
        }
        audioSource.clip = onStunClip;
        audioSource.Play();

        if(baggageHandling != null)
        {
            baggageHandling.DropBag();
        }
        stunned = true;

        if (cloaking != null)
        {
            cloaking.FadeIn(stunTime / 4);
        }
        yield return new WaitForSeconds(stunTime);
        stunned = false;

        if (cloaking != null)
        {
            cloaking.FadeOut(stunTime / 4);
        }
    }

    /// <summary>
    /// Resets the starting position and rotation of the player and tracks the respawing state for the player. While respawning, a player can't be hit by another robber.
    /// </summary>
    System.Collections.IEnumerator delayAndResetPosition()
    {
        // Overlapping hits cannot stack resets. Only the first runs until respawning clears.
        if(respawning)
        {
            yield break;
        }

        respawning = true;

        if (audioSource.isPlaying)
        {
            audioSource.Stop();
        }
        audioSource.clip = onDestroyClip;
        audioSource.Play();

        stunned = true;

       
        onStunParticleSystem.Play();

        // Called once per reset, before the one-frame wait.
        scoreManager.TriggerRobberHit();

        yield return null;

        if (baggageHandling != null)
        {
            baggageHandling.DropBag();
        }

        if (cloaking != null)
        {
            cloaking.FadeIn(.1f);
        }
        
        yield return new WaitForSeconds(.5f);
        // Kept 1000 units to the right while stunned. With the default respawnTime of 2: 0.5 s, 2
        // s away, control back, then 0.5 s before a 0.5 s fade-out.
        transform.position = Vector3.right * 1000f;
        yield return new WaitForSeconds(respawnTime);
        transform.position = startingPosition;
        transform.rotation = startingRotation;

        stunned = false;

        yield return new WaitForSeconds(.5f);

        if (cloaking != null)
        {
            cloaking.FadeOut(.5f);
        }

        // Cleared at the same time the fade-out starts, so hits during that fade count again.
        respawning = false;
    }

    /// <summary>
    /// Handles the rotation torque to be in the direction of the direction force being applied to the player
    /// </summary>
    void RotateTowardTarget(Vector3 forceDirection)
    {
        // A negative cross z means the target lies clockwise, so the angle and torque are made
        // negative. With no input, Angle against a zero vector is 0 and no torque is added.
        Vector3 cross = Vector3.Cross(transform.up, forceDirection);
        float angle = Vector3.Angle(transform.up, forceDirection);

        //Determines which direction to rotate the Vector in
        if (cross.z < 0)
        {
            angle *= -1;
        }

        playerRigidbody.AddTorque(angle * RotationForce);
    }
}
