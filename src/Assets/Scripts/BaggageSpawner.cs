using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaggageSpawner : MonoBehaviour
{
    /// <summary>
    /// Array of baggage prefabs that will be cycled through when spawning baggage
    /// </summary>
    public GameObject[] BaggagePrefabs;

    /// <summary>
    /// Index of the next prefab to spawn, shared across spawners so the same thing isn't spawned twice in a row
    /// </summary>
    static int NextBag;

    Collider2D collider;

    ParticleSystem particleSystem;

    AudioSource audioSource;

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();

        collider = GetComponent<Collider2D>();

        particleSystem = GetComponentInChildren<ParticleSystem>();
    }

    /// <summary>
    /// Sets the timer for spawning to activate the animation and prefab
    /// </summary>
    public void BaggageDropped()
    {
        // Every call starts its own two-second timer, so two calls on one spawner produce two
        // bags.
        StartCoroutine(spawnBag());
    }

    /// <summary>
    /// 2-second timer before we spawn bag
    /// </summary>
    IEnumerator spawnBag()
    {
        yield return new WaitForSeconds(2f);

        spawnBagImmediately();
    }

    /// <summary>
    /// Spawns the bag and does all the animation work
    /// </summary>
    public void spawnBagImmediately()
    {
        // The bag spawns as a child of the spawner and is then centred on it.
        GameObject bag = Instantiate(BaggagePrefabs[NextBag], transform);

        NextBag++;

        // NextBag wraps after index 2. Only the first three prefabs are used, and BaggagePrefabs
        // needs at least three. Being static, the cycle carries across spawners and scenes.
        if(NextBag > 2)
        {
            NextBag = 0;
        }

        bag.transform.localPosition = Vector3.zero;

        bag.GetComponent<Baggage>().originalSpawner = this;

        // Particles and sound are optional on a spawner.
        if(particleSystem != null)
        {
            particleSystem.Play();
        }

        if(audioSource != null)
        {
            audioSource.Play();
        }
    }
}
