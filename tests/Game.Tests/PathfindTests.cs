using System.Linq;
using UnityEngine;
using Xunit;

// A* over a room grid of six by three one-unit cells, with a wall across the middle column. The
// last column is rock, as a room's rim is.
[Collection("Engine")]
public class PathfindTests
{
    private static GameObject Marker(float x, float z)
    {
        GameObject marker = new GameObject();
        marker.transform.localPosition = new Vector3(x, 0f, z);
        return marker;
    }

    private static void Block(GridSystem gridSystem, CollisionShape wall, float x, float z)
    {
        gridSystem.GetGrid(new Vector3(x, 0f, z)).UpdateContains(wall);
    }

    [Fact]
    public void The_path_goes_round_a_wall_through_its_gap_and_stops_short_when_the_goal_is_walled_off()
    {
        try
        {
            GridSystem gridSystem = new GameObject().AddComponent<GridSystem>();
            gridSystem.Left = Marker(0f, 0f);
            gridSystem.Right = Marker(6f, 0f);
            gridSystem.Botton = Marker(0f, 0f);
            gridSystem.Top = Marker(0f, 3f);
            gridSystem.Init();
            // A row's last cell has no neighbour to its right: the next row's first cell is far off.
            Assert.Null(gridSystem.GetGrid(new Vector3(5.5f, 0f, 0.5f)).Neighbours[3]);
            CollisionShape wall = new GameObject().AddComponent<CollisionShape>();
            wall.gameObjectType = GameObjectType.SceneObjects;
            Block(gridSystem, wall, 2.5f, 0.5f);
            Block(gridSystem, wall, 2.5f, 1.5f);
            for (int z = 0; z < 3; z++)
            {
                Block(gridSystem, wall, 5.5f, z + 0.5f);
            }
            gridSystem.UpdateZone();

            Vector3 start = new Vector3(0.5f, 0f, 0.5f);
            Vector3 target = new Vector3(4.5f, 0f, 0.5f);
            BetterList<Vector3> longPath = new BetterList<Vector3>();
            BetterList<Vector3> shortPath = new BetterList<Vector3>();
            Pathfind.AStarPathFind(start, target, gridSystem, longPath, shortPath);

            // The straight line crosses the wall; the path keeps the gap cell and cuts the corners
            // that are in clear line.
            Assert.True(gridSystem.HaveObstacle(start, target));
            Assert.Contains(new Vector3(2.5f, 0f, 2.5f), longPath.buffer.Take(longPath.size));
            Assert.Contains(new Vector3(2.5f, 0f, 2.5f), shortPath.buffer.Take(shortPath.size));
            Assert.True(shortPath.size < longPath.size);
            Assert.Equal(target, shortPath[shortPath.size - 1]);

            // With the gap closed the goal lies in another zone: the path ends at the nearest cell
            // of the start's zone and never reaches the target.
            Block(gridSystem, wall, 2.5f, 2.5f);
            gridSystem.UpdateZone();
            longPath.Clear();
            shortPath.Clear();
            Pathfind.AStarPathFind(start, target, gridSystem, longPath, shortPath);

            Assert.DoesNotContain(target, longPath.buffer.Take(longPath.size));
            Assert.Equal(new[] { new Vector3(1.5f, 0f, 0.5f) }, shortPath.buffer.Take(shortPath.size));
        }
        finally
        {
            Engine.Reset();
        }
    }
}
