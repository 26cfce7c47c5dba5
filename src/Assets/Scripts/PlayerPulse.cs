/*
 * Each frame, this reads the player's fire input. When fire is pressed, it plays the pulse
 * particles and sound, then starts a cooldown that blocks more pulses and turns the spotlight red
 * for PulseCooldownSeconds before restoring defaultSpotColor. Start takes the player number from
 * the parent PlayerControl, and that number decides which controller or key is read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerPulse : MonoBehaviour
{
    public float PulseStrength = 1;
    public BaggageHandling baggageHandling;
    public float PulseCooldownSeconds = 1;
    public AudioClip onPulseSound;
    public Light spotlight;
    public Color defaultSpotColor;

    private ParticleSystem particleSystem;
    private Collider2D pulseArea;
    private bool inCooldown = false;
    private int playerNumber = -1;
    private AudioSource audioSource;

    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.clip = onPulseSound;
        playerNumber = GetComponentInParent<PlayerControl>().playerNumber;
        pulseArea = GetComponent<Collider2D>();
        particleSystem = GetComponentInChildren<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        bool fire = false;
        if (ControllerManager.ControllersConnected())
        {
            // Player number 1 reads ControllerManager.Player1. Any other number reads Player2.
            fire = Sinput.GetButton("Fire1", playerNumber == 1 ? ControllerManager.Player1 : ControllerManager.Player2);
        }
        else
        {
            fire = Input.GetKeyDown(ControllerManager.getPlayerFireKey(playerNumber));
        }

        if (fire)
        {
            Pulse();
        }
    }

    void Pulse()
    {
        // inCooldown stays true for the whole cooldown, so a held controller button fires again
        // only after the cooldown clears.
        if (inCooldown)
        {
            return;
        }

        // A player holding a bag cannot pulse, and in that case no cooldown starts.
        if (baggageHandling != null && baggageHandling.hasBag())
        {
            return;
        }

        particleSystem.Play();
        audioSource.Play();
        StartCoroutine(cooldown());
    }

    IEnumerator cooldown()
    {
        spotlight.color = Color.red;
        inCooldown = true;
        yield return new WaitForSeconds(PulseCooldownSeconds);
        inCooldown = false;
        spotlight.color = defaultSpotColor;
    }
}
