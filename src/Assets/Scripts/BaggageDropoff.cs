using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaggageDropoff : MonoBehaviour
{
    /// <summary>
    /// Reference to the ScoreManager GameObject in the hierarchy
    /// </summary>
    public GameObject ScoreManager;

    /// <summary>
    /// Sound played when points are scored
    /// </summary>
    public AudioClip onPointsScoredSound;

    AudioSource audioSource;

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();

        audioSource.clip = onPointsScoredSound;
    }

    /// <summary>
    /// This is what happens when something is dropped off. If the player dropped off a baggage, then they are also cleared of the baggage
    /// After that, the baggage becomes a child of the dropoff, awards points, and is removed after 1 second
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only objects with a Baggage component score. Anything else entering the trigger is
        // ignored.
        if (other.gameObject.GetComponent<Baggage>() == null)
        {
            return;
        }

        //Clear the player if they were holding stuff
        if (other.transform.parent != null && other.transform.parent.GetComponent<BaggageHandling>() != null)
        {
            //Get the player that was carrying the bag and clear it of the bag
            other.transform.parent.GetComponent<BaggageHandling>().DropBag();
        }

        //Get the bag
        GameObject droppedBag = other.gameObject;
        // Set first so a player touching the bag during its last second cannot pick it up again.
        droppedBag.GetComponent<Baggage>().isDroppedOff = true;

        //Alert the original spawner that it can start spawning another bag
        droppedBag.GetComponent<Baggage>().originalSpawner.BaggageDropped();

        // Parented to the dropoff and centred, so the bag sits at the dropoff until despawnObject
        // destroys it one second later.
        droppedBag.transform.parent = transform;
        droppedBag.transform.localPosition = Vector3.zero;
        droppedBag.transform.localRotation = Quaternion.identity;

        //Need to destroy physics so the bag can be moved when we destroy it
        Destroy(other.gameObject.GetComponent<Rigidbody>());
        // Removing the collider stops the bag from triggering this dropoff or a player again.
        // Destroy is deferred to the end of the frame, so the reads below still work.
        Destroy(other);

        StartCoroutine(despawnObject(droppedBag));

        //Add points
        int lastTouchedPlayer = droppedBag.GetComponent<Baggage>().LastTouchedPlayer;
        // Points go to whoever last picked the bag up. A bag pushed in without being carried
        // credits its last carrier.
        int points = droppedBag.GetComponent<Baggage>().baggageAttributes.points;
        ScoreManager.GetComponent<ScoreManager>().AddPoints(lastTouchedPlayer, points);

        audioSource.Play();
    }

    /// <summary>
    /// Puts a small timer on the bag before it is removed
    /// </summary>
    IEnumerator despawnObject(GameObject gObject)
    {
        yield return new WaitForSeconds(1);

        Destroy(gObject);
    }
}
