using UnityEngine;

/// <summary>
/// In a 2 player game, the robber touches the guard and puts them into a forced idle.
/// This script is always only on one player.
/// </summary>
public class StunPlayerOnTouch : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // PlayerControl sits on the parent of the hit collider. Colliders with no parent are
        // ignored.
        if (collision.collider.transform.parent != null && collision.collider.transform.parent.GetComponent<PlayerControl>())
        {
            var stunPlayer = collision.collider.transform.parent.GetComponent<PlayerControl>();
            stunPlayer.Stun(2);
        }
    }
}
