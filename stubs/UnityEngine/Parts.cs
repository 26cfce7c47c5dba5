// Stand-in for Unity's audio, lights, renderers, tilemaps and UI (Image, Button, UnityEvent):
// plain state that the host and the tests read. Nothing is heard or drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        /// <summary>
        /// True from Play until Stop
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Light : Component
    {
        public Color color = Color.white;
        public float intensity = 1;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Grid : Component
    {
        public Vector3 cellSize = new Vector3(1, 1, 0);

        /// <summary>
        /// The world position of a cell's corner
        /// </summary>
        public Vector3 CellToWorld(Vector3Int cell)
        {
            return transform.position + new Vector3(cell.x * cellSize.x, cell.y * cellSize.y, cell.z * cellSize.z);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        On,
        ShadowsOnly
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object
    {
    }

    /// <summary>
    /// Tiles by cell within the bounds that origin and size give
    /// </summary>
    public class Tilemap : Component
    {
        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        public Vector3Int origin;
        public Vector3Int size;

        public TileBase GetTile(Vector3Int position)
        {
            return tiles.GetValueOrDefault(position);
        }

        public void SetTile(Vector3Int position, TileBase tile)
        {
            tiles[position] = tile;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        /// <summary>
        /// Calls every listener, as a click or an edit's end does
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}
