using UnityEngine;

public class PlayerCloaking : MonoBehaviour
{
    /// <summary>
    /// Reference to the player's PlayerControl script
    /// </summary>
    public PlayerControl playerControl;

    /// <summary>
    /// Reference to the player's body SpriteRenderer component
    /// </summary>
    public SpriteRenderer playerBody;

    /// <summary>
    /// Particle System of the trailing particles in a player's model
    /// </summary>
    public ParticleSystem trailSystem;

    /// <summary>
    /// The time it takes to show the player when the cloaking is removed
    /// </summary>
    public float RevealTimeSeconds = .8f;

    /// <summary>
    /// Reference to the player's BaggageHandler script
    /// </summary>
    public BaggageHandling baggageHandling;

    /// <summary>
    /// The Sound played when cloaking
    /// </summary>
    public AudioClip onCloakSound;

    /// <summary>
    /// The sound played when revealing when running into another player
    /// </summary>
    public AudioClip onRevealSound;

    Color bodyColor;

    //Audio source to handle playing cloaking and revealing sounds
    AudioSource audioSource;

    //Variable to track the situation when the game ends. This stops any method from calling and showing the player
    bool StopCloaking;

    private void OnEnable()
    {
        audioSource = GetComponent<AudioSource>();

        //Start cloaking one second into the level
        StartCoroutine(fadeOut(1f, 1f));

        // The coroutine above runs only until its delay before returning, so bodyColor still holds
        // the visible colour here.
        bodyColor = playerBody.color;
    }

    public void FadeOut(float time)
    {
        // Stopping other coroutines first keeps two fades from writing playerBody.color at once.
        // This also cancels any collisionReveal in progress.
        StopAllCoroutines();
        StartCoroutine(fadeOut(time));
    }

    public void FadeIn(float time)
    {
        StopAllCoroutines();
        StartCoroutine(fadeIn(time));
    }

    public void Reveal()
    {
        StartCoroutine(collisionReveal());

        // The current sound is cut so the reveal cue always starts from the beginning.
        if (audioSource.isPlaying)
        {
            audioSource.Stop();
        }

        audioSource.clip = onRevealSound;
        audioSource.Play();
    }

    /// <summary>
    /// StopCloaking blocks every later fadeOut. FadeIn does not check it.
    /// </summary>
    public void RevealImmediatePermanant()
    {
        StopAllCoroutines();
        playerBody.color = bodyColor;
        StopCloaking = true;
    }

    private void Update()
    {
        bool _fireButton = false;
        if(ControllerManager.ControllersConnected())
        {
            // Any player number other than 1 reads Player2's slot.
            _fireButton = Sinput.GetButtonDown("Fire1", playerControl.playerNumber == 1 ? ControllerManager.Player1 : ControllerManager.Player2);
        }
        else
        {
            _fireButton = Input.GetKeyDown(ControllerManager.getPlayerFireKey(playerControl.playerNumber));
        }
        
        
        if (_fireButton)
        {

            // Fire has two meanings: drop the bag when carrying one, otherwise a brief reveal.
            if (!baggageHandling.hasBag())
            {
                StopAllCoroutines();
                Reveal();
            }
            else
            {
                baggageHandling.DropBag();
            }
        }
    }

    /// <summary>
    /// Optional delay for when the fadeout starts
    /// </summary>
    System.Collections.IEnumerator fadeOut(float time, float delay)
    {
        if (StopCloaking)
        {
            yield break;
        }

        yield return new WaitForSeconds(delay);

        StartCoroutine(fadeOut(time));
    }

    /// <summary>
    /// Fade the color from the body color to complete transparency over a period of time. Also stops the particle trail
    /// </summary>
    System.Collections.IEnumerator fadeOut(float time)
    {
        if(StopCloaking)
        {
            yield break;
        }

        Color startingColor = playerBody.color;
        Color endColor = Color.clear;

        if (audioSource.isPlaying)
        {
            audioSource.Stop();
        }

        audioSource.clip = onCloakSound;
        audioSource.Play();

        float elapsedTime = 0f;
        while (elapsedTime < time)
        {
            elapsedTime += Time.deltaTime;
            playerBody.color = Color.Lerp(startingColor, endColor, elapsedTime / time);
            yield return null;
        }

        // Also covers a time of zero or less, where the loop never runs.
        playerBody.color = endColor;

        // The trail stops only when a fade completes. A fade cut short by StopAllCoroutines leaves
        // the trail as it was.
        trailSystem.Stop();
    }

    /// <summary>
    /// Fade the color from full transparency to the regular color over a specified period of time. Also starts the particle trail
    /// </summary>
    System.Collections.IEnumerator fadeIn(float time)
    {
        Color endColor = bodyColor;
        Color startingColor = playerBody.color;

        float elapsedTime = 0f;
        while (elapsedTime < time)
        {
            elapsedTime += Time.deltaTime;
            playerBody.color = Color.Lerp(startingColor, endColor, elapsedTime / time);
            yield return null;
        }

        playerBody.color = endColor;

        trailSystem.Play();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        //Ignore bags
        if(collision.gameObject.layer == 11)
        {
            return;
        }

        //Ignore any wall collision
        if(collision.gameObject.layer == 13)
        {
            return;
        }


        Reveal();
    }

    /// <summary>
    /// Handle revealing the players when there is a collision. 25% of the time is spend fading in, 50% of the time is spent showing, 25% of the time is spent fading out
    /// </summary>
    System.Collections.IEnumerator collisionReveal()
    {
        yield return StartCoroutine(fadeIn(RevealTimeSeconds / 4));

        yield return new WaitForSeconds(RevealTimeSeconds / 2);

        yield return StartCoroutine(fadeOut(RevealTimeSeconds / 4));
    }
}
