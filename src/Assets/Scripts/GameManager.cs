using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hold static information across scenes
/// </summary>
public class GameGlobals
{
    /// <summary>
    /// Default levels per match = 3
    /// </summary>
    public static int LevelsPerMatch = 3;

    /// <summary>
    /// Default tags before a self stun occurs = 3
    /// </summary>
    public static int TagsPerRound = 3;

    /// <summary>
    /// Max points per round that can be scored
    /// </summary>
    public static int MaxPointsPerRound = 15;
}

/// <summary>
/// Manage anything that has to be controlled by one object like overlaying the screen and its flashes. Also manages some objects.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Sound played when the level is started
    /// </summary>
    public AudioClip startSound;

    /// <summary>
    /// Sound played when either spawning robber or seekers
    /// </summary>
    public AudioClip playerSpawnSound;

    /// <summary>
    /// Audio source for music to be played in level
    /// </summary>
    public AudioSource musicSource;

    /// <summary>
    /// Array of players that are initialized as the cloaking robbers. 
    /// </summary>
    public GameObject[] CloakingPlayers;

    /// <summary>
    /// Array of players that are initialized as the seekers
    /// </summary>
    public GameObject[] SeekerPlayers;

    /// <summary>
    /// Reference to the overlay image over any UI element in the scene that gives the intro and initial outro flash.
    /// </summary>
    public Image CanvasOverlay;

    /// <summary>
    /// Array of ALL spawns in the scene
    /// </summary>
    public BaggageSpawner[] baggageSpawners;

    /// <summary>
    /// ScoreManager script of the ScoreManager GameObject in the level
    /// </summary>
    public ScoreManager scoreManager;

    /// <summary>
    /// RoundOverController script of the RoundOverController GameObject in the scene
    /// </summary>
    public RoundOverController roundOverController;

    AudioSource audioSource;

    Color canvasFlashColor;

    private void OnEnable()
    {
        // White at 20% alpha, so overlay flashes tint the screen without fully covering it.
        canvasFlashColor = Color.white;
        canvasFlashColor.a = .2f;

        audioSource = GetComponent<AudioSource>();

        // Runs on every enable. Re-enabling this object replays the whole intro.
        StartCoroutine(StartupSequence());
    }

    IEnumerator StartupSequence()
    {
        //Setup code
        List<Color> startingCloakingColors = new List<Color>();
        // Colours are stored in array order, so the reveal loops below can index them by count.
        // Both loops must walk the same arrays.
        foreach (GameObject player in CloakingPlayers)
        {
            var spriteRenderer = player.GetComponentInChildren<SpriteRenderer>();
            startingCloakingColors.Add(spriteRenderer.color);
            spriteRenderer.color = Color.clear;

            // Each robber needs a child named "ParticleTrail". Each seeker needs "Rearparticles"
            // and a Light in its children. Find returns null otherwise and GetComponent throws.
            var particleSystem = player.transform.Find("ParticleTrail").GetComponent<ParticleSystem>();
            particleSystem.Stop();
        }

        List<Color> startingSeekerColors = new List<Color>();
        List<Color> spotColors = new List<Color>();
        foreach (GameObject player in SeekerPlayers)
        {
            var spriteRenderer = player.GetComponentInChildren<SpriteRenderer>();
            startingSeekerColors.Add(spriteRenderer.color);
            var spotLight = player.GetComponentInChildren<Light>();
            var particleSystem = player.transform.Find("Rearparticles").GetComponent<ParticleSystem>();

            spriteRenderer.color = Color.clear;
            particleSystem.Stop();

            spotColors.Add(spotLight.color);
            spotLight.color = Color.clear;

        }

        //INITIAL SETUP
        audioSource.clip = playerSpawnSound;
        // Timeline: 0.5 s, robbers appear, 0.5 s, seekers appear, 0.5 s, then one spawner every
        // 0.3 s. With three spawners, control is given at about 2.4 s and music starts at 3.4 s.
        yield return new WaitForSeconds(.5f);

        int count = 0;
        foreach(GameObject player in CloakingPlayers)
        {
            var spriteRenderer = player.GetComponentInChildren<SpriteRenderer>();
            // All robbers appear in the same frame. Their overlay flashes start together and
            // overlap rather than run in turn.
            StartCoroutine(ColorTransitionSprite(spriteRenderer, Color.clear, startingCloakingColors[count], .1f));
            StartCoroutine(FlashCanvasOverlay(Color.clear, canvasFlashColor, .3f));
            var particleSystem = player.transform.Find("ParticleTrail").GetComponent<ParticleSystem>();
            particleSystem.Play();
            audioSource.Play();
            count++;
        }

        yield return new WaitForSeconds(.5f);

        count = 0;
        foreach(GameObject player in SeekerPlayers)
        {
            var spriteRenderer = player.GetComponentInChildren<SpriteRenderer>();
            StartCoroutine(ColorTransitionSprite(spriteRenderer, Color.clear, startingSeekerColors[count], .1f));
            var spotLight = player.GetComponentInChildren<Light>();
            StartCoroutine(ColorTransitionLight(spotLight, Color.clear, spotColors[count], .1f));
            var particleSystem = player.transform.Find("Rearparticles").GetComponent<ParticleSystem>();
            particleSystem.Play();
            StartCoroutine(FlashCanvasOverlay(Color.clear, canvasFlashColor, .3f));
            audioSource.Play();
            count++;
        }

        yield return new WaitForSeconds(.5f);

        foreach(BaggageSpawner bagSpawner in baggageSpawners)
        {
            // Calls spawnBagImmediately directly, so the first bags skip the two-second delay in
            // BaggageDropped.
            bagSpawner.spawnBagImmediately();
            StartCoroutine(FlashCanvasOverlay(Color.clear, canvasFlashColor, .3f));
            yield return new WaitForSeconds(.3f);
        }

        foreach (GameObject player in CloakingPlayers)
        {
            player.GetComponent<PlayerControl>().enabled = true;
            // Enabling PlayerCloaking runs its OnEnable, so robbers start fading one second after
            // they gain control.
            player.GetComponent<PlayerCloaking>().enabled = true;
           
        }

        foreach (GameObject player in SeekerPlayers)
        {
            player.GetComponent<PlayerControl>().enabled = true;
        }

        audioSource.clip = startSound;
        audioSource.Play();
        yield return new WaitForSeconds(1);
        musicSource.Play();

    }

    /// <summary>
    /// Triggers the RoundOver GameObject sequence in the scene
    /// </summary>
    public IEnumerator TriggerRoundEndSequence(bool robberCaught3Times)
    {
        // The robber score is read after this one-second wait, so points scored during it still
        // count.
        yield return new WaitForSeconds(1f);

        roundOverController.gameObject.SetActive(true);

        StartCoroutine(roundOverController.RunRoundOverSequence(robberCaught3Times, scoreManager.GetRobberScore()));
    }

    /// <summary>
    /// Flashes the canvas overlay from the starting color -> flash color -> Starting color
    /// </summary>
    IEnumerator FlashCanvasOverlay(Color startingColor, Color flashColor, float time)
    {
        // Each half gets time / 2. For example, a 0.3 s flash is 0.15 s up and 0.15 s back.
        yield return StartCoroutine(ColorTransitionCanvasOverlay(startingColor, flashColor, time / 2));
        yield return StartCoroutine(ColorTransitionCanvasOverlay(flashColor, startingColor, time / 2));
    }

    /// <summary>
    /// Transitions the canvas overlay from the starting color to the target color
    /// </summary>
    IEnumerator ColorTransitionCanvasOverlay(Color startingColor, Color targetColor, float time)
    {
        float elapsedTime = 0f;
        // The loop stops once elapsed reaches time. Color.Lerp clamps t at 1, so the last frame
        // sets the target colour exactly. With a time of zero or less, nothing changes.
        while (elapsedTime < time)
        {
            elapsedTime += Time.deltaTime;
            CanvasOverlay.color = Color.Lerp(startingColor, targetColor, elapsedTime / time);
            yield return null;
        }
    }

    /// <summary>
    /// Flashes the color of a sprite from the starting color -> flash color -> starting color
    /// </summary>
    IEnumerator FlashSprite(SpriteRenderer spriteRenderer, Color startingColor, Color flashColor, float time)
    {
        yield return StartCoroutine(ColorTransitionSprite(spriteRenderer, startingColor, flashColor, time / 2));
        yield return StartCoroutine(ColorTransitionSprite(spriteRenderer, flashColor, startingColor, time / 2));
    }

    /// <summary>
    /// Transitions the color of a sprite from the starting color to the target color
    /// </summary>
    IEnumerator ColorTransitionSprite(SpriteRenderer spriteRenderer, Color startingColor, Color targetColor, float time)
    {
        float elapsedTime = 0f;
        while (elapsedTime < time)
        {
            elapsedTime += Time.deltaTime;
            spriteRenderer.color = Color.Lerp(startingColor, targetColor, elapsedTime / time);
            yield return null;
        }
    }

    /// <summary>
    /// Transitions the color of a light from the starting color to the target color
    /// </summary>
    IEnumerator ColorTransitionLight(Light light, Color startingColor, Color targetColor, float time)
    {
        float elapsedTime = 0f;
        while (elapsedTime < time)
        {
            elapsedTime += Time.deltaTime;
            light.color = Color.Lerp(startingColor, targetColor, elapsedTime / time);
            yield return null;
        }
    }
}
