using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaggageHandling : MonoBehaviour
{
    /// <summary>
    /// The GameObject of the baggage that this player has picked up 
    /// </summary>
    GameObject currentBaggageObject;

    /// <summary>
    /// Whether this player currently has a bag
    /// </summary>
    bool haveBag;

    /// <summary>
    /// Does this player have a delay counter before another bag can be added? 1 second after a bag has been droped, another bag cannot be grabbed
    /// </summary>
    bool canPickup = true;

    /// <summary>
    /// Sound played when handling baggage object
    /// </summary>
    public AudioClip onPickupSound;

    AudioSource audioSource;

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();

        audioSource.clip = onPickupSound;
    }

    /// <summary>
    /// Handles behaviour for when a player gets a bag. If another player already has it, that player drops it first.
    /// Physics gets stripped from the bag and it becomes a child of the player, and the player's mass is updated with the bag's weight.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D other)
    {
        // Only Baggage objects can be picked up. Each early return below leaves every state
        // unchanged.
        if (other.gameObject.GetComponent<Baggage>() == null)
        {
            return;
        }

        //If we already have a bag, stop this now
        if (haveBag)
        {
            return;
        }

        //Disable this to ensure baggage doesn't get continuously spat out every frame
        if (!canPickup)
        {
            return;
        }

        Baggage receivedBaggage = other.gameObject.GetComponent<Baggage>();

        //Ignore bags that have been dropped off
        if (receivedBaggage.isDroppedOff)
        {
            return;
        }

        audioSource.Play();

        haveBag = true;

        //If a previous object owns this bag, spit it out
        if (receivedBaggage.GetComponentInParent<BaggageHandling>() != null)
        {
            receivedBaggage.GetComponentInParent<BaggageHandling>().DropBag();
        }

        //Update the Baggage to store the last player to touch it (used for score calculations)
        receivedBaggage.LastTouchedPlayer = transform.parent.GetComponent<PlayerControl>().playerNumber;

        //Need to destroy this so we can move the object
        Destroy(other.gameObject.GetComponent<Rigidbody2D>());

        //Make the baggage a child of this specific player and center to the player
        other.gameObject.transform.parent = transform;
        other.gameObject.transform.localPosition = Vector3.zero;
        other.gameObject.transform.localRotation = Quaternion.identity;

        //Make no collision for the baggage so it doesn't jam up the player's collision 
        other.gameObject.layer = 0;

        //We store a reference to the gameobject to handle physics and parenting when it's time to drop off the gameobject
        currentBaggageObject = receivedBaggage.gameObject;

        // The weight added here is subtracted again in RemoveBaggageFromPhysics. Changing weight
        // while the bag is carried would leave the player's mass wrong.
        ApplyBaggageToPhysics(receivedBaggage.baggageAttributes);
    }

    /// <summary>
    /// Interaction when a player is stolen from. Delays the next pickup
    /// </summary>
    public void StealBag()
    {
        // Only blocks pickups for one second. It does not take the bag away.
        StartCoroutine(delayNextPickup());
    }

    /// <summary>
    /// Handle behaviour to remove a bag from a player. We first stop all coroutines because a running pickup delay could otherwise
    /// interfere with the new one.
    /// Removes the baggage from physics, clears its parent, and adds physics to it and sets its layer back to the baggage layer.
    /// We then calls delayNextPickup
    /// </summary>
    /// <returns></returns>
    public GameObject DropBag()
    {
        // A player without a bag returns null and keeps any running pickup delay.
        if (!haveBag)
        {
            return null;
        }

        haveBag = false;

        //Need to stop all coroutines for the edge case that bags get picked up right off the kickback of this
        StopAllCoroutines();

        // Must run while currentBaggageObject still refers to the carried bag, so the same weight
        // comes off.
        RemoveBaggageFromPhysics();

        //Unparent the baggage
        currentBaggageObject.transform.parent = null;

        //Add back physics
        Rigidbody2D rb = currentBaggageObject.AddComponent<Rigidbody2D>();
        // No gravity, and a drag of 10 brings a released bag to rest quickly. Its mass matches the
        // weight that was on the player.
        rb.gravityScale = 0;
        rb.mass = currentBaggageObject.GetComponent<Baggage>().baggageAttributes.weight;
        rb.drag = 10f;
        rb.angularDrag = 0.5f;

        currentBaggageObject.layer = 11;

        StartCoroutine(delayNextPickup());

        // currentBaggageObject is not cleared, so it still refers to the dropped bag afterwards.
        return currentBaggageObject;
    }

    /// <summary>
    /// Does this player have a bag?
    /// </summary>
    public bool hasBag()
    {
        return haveBag;
    }

    /// <summary>
    /// A one second delay to ensure a bag can't be picked up immediately after dropping off the original baggage
    /// </summary>
    /// <returns></returns>
    IEnumerator delayNextPickup()
    {
        canPickup = false;

        yield return new WaitForSeconds(1f);

        canPickup = true;
    }

    private void ApplyBaggageToPhysics(BaggageAttributes baggageAtrributes)
    {
        transform.parent.GetComponent<Rigidbody2D>().mass += baggageAtrributes.weight;
    }

    private void RemoveBaggageFromPhysics()
    {
        //Remove mass
        transform.parent.GetComponent<Rigidbody2D>().mass -= currentBaggageObject.GetComponent<Baggage>().baggageAttributes.weight;
    }
}
