using UnityEngine;

public class Baggage : MonoBehaviour
{
    /// <summary>
    /// The latest player to have interacted with this baggage
    /// </summary>
    public int LastTouchedPlayer;

    /// <summary>
    /// Attributes controlling how this baggage behaves with physics and how many points it awards
    /// </summary>
    public BaggageAttributes baggageAttributes;

    /// <summary>
    /// Has this baggage been dropped off
    /// </summary>
    public bool isDroppedOff;

    /// <summary>
    /// Reference to the original spawner that the baggage came from. Used to alert the original spawner that it can start a new spawn timer
    /// </summary>
    public BaggageSpawner originalSpawner;
}

/// <summary>
/// Individual baggage attributes. This will grow as baggage is added
/// </summary>
[System.Serializable]
public class BaggageAttributes
{
    /// <summary>
    /// Added to the carrier's Rigidbody2D mass on pickup. Used as the bag's own mass when it is
    /// dropped, so it needs to stay above zero.
    /// </summary>
    public float weight;

    /// <summary>
    /// Credited to LastTouchedPlayer by BaggageDropoff when the bag enters a dropoff.
    /// </summary>
    public int points;
}
