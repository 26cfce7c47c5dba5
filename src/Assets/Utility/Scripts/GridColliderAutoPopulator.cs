/*
 * At Start, scans the tilemap's cell bounds and places one SquareShadowBlockerPrefab instance at
 * the centre of each cell whose tile name contains ObstacleTileSquare but not Border. The blockers
 * are parented to a new ShadowcasterParent object, and cell positions are converted through the
 * parent Grid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Takes a TileMap child, and creates permanent cube colliders in its place to stop lights
/// </summary>
public class GridColliderAutoPopulator : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        var shadowcasterParent = new GameObject();
        shadowcasterParent.name = "ShadowcasterParent";
        var grid = transform.parent.GetComponent<Grid>();
        var tilemap = GetComponent<Tilemap>();
        List<Vector3Int> obstaclePositions = new List<Vector3Int>();
        var origin = tilemap.origin;
        for (int x = 0; x < tilemap.size.x; x++)
        {
            for (int y = 0; y < tilemap.size.y; y++)
            {
                var tile = tilemap.GetTile(origin + new Vector3Int(x, y, 0));

                if (tile == null)
                { // nothing here
                }
                else if (tile.name.Contains("ObstacleTileSquare") && !tile.name.Contains("Border"))
                {
                    obstaclePositions.Add(origin + new Vector3Int(x, y, 0));
                }
            }
        }

        foreach(var pos in obstaclePositions)
        {
            var worldPosition = grid.CellToWorld(pos);
            // CellToWorld gives the cell's corner, and adding half the cell size centres the
            // blocker. A 1x1 cell with corner (2,3) gets (2.5,3.5) before z is set.
            worldPosition += (grid.cellSize /2);
            worldPosition.z = -1;
            var blocker = Instantiate(SquareShadowBlockerPrefab, worldPosition, Quaternion.identity);
            blocker.transform.parent = shadowcasterParent.transform;
        }
    }

    public GameObject SquareShadowBlockerPrefab;
}
