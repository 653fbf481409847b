using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The fight's world pieces as the host wires them (the loot of a room, the camera's shake), then the
// rules they rest on: the grid's blocks and the camera's focus.
[Collection("Engine")]
public class WorldTests
{
    // The drops of the monsters that die until done, as each hands its treasure manager what it
    // drops (a manager comes into the room's list as it is handed them, and leaves it once emptied).
    private static List<string> WatchDrops(TELRIRELMainController main, System.Func<bool> done)
    {
        List<string> drops = new List<string>();
        HashSet<TreasureManager> before = new HashSet<TreasureManager>();
        HostRun.RunUntil(() =>
        {
            HashSet<TreasureManager> now = new HashSet<TreasureManager>();
            BetterList<TreasureManager> managers = main.Dungeon.CurrentRoom.treasureManagers;
            for (int i = 0; i < managers.size; i++)
            {
                if (now.Add(managers[i]) && !before.Contains(managers[i]))
                {
                    drops.Add(string.Join(" ", managers[i].dropInfos.ConvertAll(d => d.Key + "x" + d.Value)));
                }
            }
            before = now;
            return done();
        });
        drops.Sort();
        return drops;
    }

    [Fact]
    public void Each_room_s_monsters_drop_its_share_of_the_level_s_loot_which_the_hero_picks_up_and_his_blows_shake_the_camera()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = DeadTests.EnterStage();
            run.Tap("AutoBtn");

            // The hero's attack pose shakes the camera, and the monsters with it.
            HostRun.RunUntil(() => main.Monsters.Exists(m => m.GetComponentInChildren<ShakeGameObject>() != null));

            // The level's 100 gold is halved over the two rooms: the first room's three monsters
            // share 50, the remainder to the last, and their drops come out of the treasure pool.
            Assert.Equal(new[] { "100x16", "100x16", "100x18" }, WatchDrops(main, () => main.Dungeon.CurrentRoom.RoomID == "1001012"));
            Assert.Contains(main.TreasurePool.GetComponentsInChildren<TreasureObject>(true), t => t.name == "drop_money");
            // They flew to the hero before he left the room: the collection holds the room's gold, and the
            // reward board counts no more than it.
            Assert.Equal(50, main.DropDataManager.collectedItems[DropManager.GoldID]);
            Assert.InRange(int.Parse(main.GameUI.m_ctrl.HUD_Rewards.qualityLevel[0].GetComponentInChildren<UILabel>(true).text), 0, 50);

            // The second room's two share the other 50, the first of them to die the level's item.
            Assert.Equal(new[] { "100x25", "100x25 30001x1" }, WatchDrops(main, () => main.manager.eResult == FightingBehavior.Manager.EResult.Win));
        }
    }

    [Fact]
    public void A_dungeon_s_rooms_stand_on_one_grid_with_their_exits_joined_as_the_layout_says()
    {
        try
        {
            string folder = System.AppContext.BaseDirectory;
            while (!System.IO.Directory.Exists(System.IO.Path.Combine(folder, "src", "Resources")))
            {
                folder = System.IO.Path.GetDirectoryName(folder.TrimEnd(System.IO.Path.DirectorySeparatorChar));
            }
            Dictionary<string, object> data = MiniJSON.Json.Deserialize(System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "src", "Resources", "ScenePageData", "DungeonData", "100101.json"))) as Dictionary<string, object>;
            Dungeon dungeon = new GameObject().AddComponent<Dungeon>();
            dungeon.Init(data, false);
            DungeonRoom[] rooms = dungeon.GetComponentsInChildren<DungeonRoom>(true);
            Assert.Equal(2, rooms.Length);
            Assert.Same(rooms[0].GridSystem, rooms[1].GridSystem);
            Assert.Equal("1001012", dungeon.EndRoomID);

            // The start room's second exit leads into the next room by its first exit; an exit that
            // names no target leads nowhere.
            DungeonRoomExit exit = rooms[0].Exits[1];
            Assert.Equal("door2", exit.ExitID);
            Assert.Equal(12f, exit.transform.position.z, 3);
            Assert.Equal("1001012", exit.TargetRoomID);
            Assert.Equal("door1", exit.TargetExitID);
            Assert.Null(rooms[0].Exits[0].TargetRoomID);
        }
        finally
        {
            Engine.Reset();
        }
    }

    [Fact]
    public void A_colliding_shape_blocks_the_grid_vertices_and_edge_it_covers_until_it_lets_walkers_through()
    {
        GridDataCollector collector = new GameObject("grid").AddComponent<GridDataCollector>();
        Grid left = new Grid(0, new Vector3(0.5f, 0f, 0.5f), Vector3.one, collector);
        Grid right = new Grid(1, new Vector3(1.5f, 0f, 0.5f), Vector3.one, collector);
        // The edge the two cells share, from (1, 0, 0) to (1, 0, 1).
        GridVertex bottom = new GridVertex(new Vector3(1f, 0f, 0f), collector);
        GridVertex top = new GridVertex(new Vector3(1f, 0f, 1f), collector);
        bottom.m_grids[0] = top.m_grids[0] = left;
        bottom.m_grids[1] = top.m_grids[1] = right;
        GridEdge edge = new GridEdge(bottom, top, collector);
        edge.m_grids.Add(left);
        edge.m_grids.Add(right);

        // A door standing on the edge, closed to walkers.
        GameObject door = new GameObject("door");
        door.transform.position = new Vector3(1f, 0f, 0.5f);
        CollisionShape shape = door.AddComponent<CollisionShape>();
        shape.Init(door.transform, 0.8f, GameObjectType.SceneObjects);
        shape.GridsInShape.AddRange(new[] { left, right });
        left.UpdateContains(shape);
        right.UpdateContains(shape);
        shape.SetGridEdgeBlock();
        Assert.Equal(Grid.BlockedType.Blocked, bottom.blockedType);
        Assert.Equal(Grid.BlockedType.Blocked, edge.blockedType);
        Assert.Equal(Grid.EdgeBlock.EdgeBlocked, left.anyEdgeBlocked);
        Assert.False(left.IsEmpty);

        // Opened, it blocks nothing and its cells let walkers through.
        shape.gameObjectType = GameObjectType.OpenedDoor;
        shape.ResetCalcEdgeBlock();
        Assert.Equal(Grid.BlockedType.NoBlocked, top.blockedType);
        Assert.Equal(Grid.BlockedType.NoBlocked, edge.blockedType);
        Assert.True(left.AllEdgeClear);
        Assert.True(left.IsEmpty);

        // Gone from its cells, the vertices let it go.
        left.RemoveFromContains(shape);
        right.RemoveFromContains(shape);
        shape.ResetCalcEdgeBlock();
        Assert.Empty(shape.touchedGridVertices);
        Assert.DoesNotContain(shape, bottom.m_shapes);
        Engine.Reset();
    }

    [Fact]
    public void The_camera_flies_to_its_focus_holds_there_and_goes_back_to_its_target()
    {
        try
        {
            SmoothFollow camera = new GameObject("camera").AddComponent<SmoothFollow>();
            Transform hero = new GameObject("hero").transform;
            Transform spot = new GameObject("spot").transform;
            spot.position = new Vector3(20f, 0f, 0f);
            camera.ChangeTarget(hero, SmoothFollow.CameraState.NormalTargeting);
            bool arrived = false, ended = false;
            camera.FocusOn(spot, () => arrived = true, () => { }, () => ended = true);
            Assert.Equal(SmoothFollow.CameraState.Focusing, camera.currentState);
            Assert.False(camera.CanDoState(SmoothFollow.CameraState.Skill));

            HostRun.RunUntil(() => arrived);
            Assert.True(camera.transform.position.x > 19f);
            Assert.False(ended);
            HostRun.RunUntil(() => ended);
            Assert.Same(hero, camera.target);
            Assert.Equal(SmoothFollow.CameraState.NormalTargeting, camera.currentState);

            // Focused to stay, it follows the new focus from then on.
            camera.FocusOn(spot, false, null);
            HostRun.Frames(60);
            Assert.Same(spot, camera.target);
        }
        finally
        {
            Engine.Reset();
        }
    }
}
