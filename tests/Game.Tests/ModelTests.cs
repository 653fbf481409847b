/*
 * Unit checks of game logic that need no engine session: item ids read from data ids, integer
 * attribute arithmetic and cloning, the path finder's heap order, Unix-time conversion, and
 * ground-plane circle contact.
 */
using System;
using Game;
using GLib;
using UnityEngine;
using Xunit;

public class ModelTests
{
    [Fact]
    public void An_item_id_is_read_from_the_digits_of_its_data_id()
    {
        // Fourteen digits give the first six, five digits are taken whole, six give the first
        // four, and an empty id gives -1.
        Assert.Equal(100234, BattleInfo.getItemID_Int("10023412345678"));
        Assert.Equal(30001, BattleInfo.getItemID_Int("30001"));
        Assert.Equal(2005, BattleInfo.getItemID_Int("200501"));
        Assert.Equal(-1, BattleInfo.getItemID_Int(string.Empty));
    }

    [Fact]
    public void Attributes_add_up_under_their_key_and_a_clone_keeps_its_own_values()
    {
        CharIntAttr attr = new CharIntAttr();
        attr.SetValue(CharIntAttr.AttrType.MaxHP, 500);
        attr.AddValue(CharIntAttr.AttrType.MaxHP, -120);
        attr.AddValue(CharIntAttr.AttrType.Aggro, 7);

        CharIntAttr copy = new CharIntAttr();
        copy.Clone(attr);
        attr.AddValue(CharIntAttr.AttrType.MaxHP, 1000);

        // The clone holds 500 - 120 = 380 and ignores the later +1000 on the source, which reaches
        // 1380; a key never set reads 0.
        Assert.Equal(380, copy.GetValue(CharIntAttr.AttrType.MaxHP));
        Assert.Equal(7, copy.GetValue(CharIntAttr.AttrType.Aggro));
        Assert.Equal(0, copy.GetValue(CharIntAttr.AttrType.MaxMP));
        Assert.Equal(1380, attr.GetValue(CharIntAttr.AttrType.MaxHP));
    }

    [Fact]
    public void The_path_finder_heap_hands_back_grids_cheapest_first_by_cost_so_far_plus_estimate()
    {
        BinaryHeap<Grid> heap = new BinaryHeap<Grid>();
        float[][] costs = { new[] { 4f, 5f }, new[] { 1f, 1f }, new[] { 0f, 9.5f }, new[] { 3f, 0f }, new[] { 6f, 0.5f } };
        for (int i = 0; i < costs.Length; i++)
        {
            Grid grid = new Grid(i, new Vector3(i, 0f, 0f), Vector3.one, null);
            grid.gValue = costs[i][0];
            grid.hValue = costs[i][1];
            heap.addNode(grid);
        }

        int[] order = new int[costs.Length];
        for (int i = 0; i < order.Length; i++)
        {
            order[i] = heap.popRoot().Index;
        }
        // Each grid's score is g + h: 9, 2, 9.5, 3 and 6.5 for indices 0 to 4, so cheapest first
        // pops 1, 3, 4, 0, 2, leaving the heap empty.
        Assert.Equal(new[] { 1, 3, 4, 0, 2 }, order);
        Assert.Equal(0, heap.count);
    }

    [Fact]
    public void Server_dates_turn_into_unix_times_and_back_whatever_the_local_zone()
    {
        // DateTime.Parse turns a GMT-marked string into local time, so the conversion must undo
        // the local zone to get 100 seconds.
        Assert.Equal(100, GUtTime.DataTimeToUnixTime(DateTime.Parse("Thu, 01 Jan 1970 00:01:40 GMT")));
        Assert.Equal(86400, GUtTime.DataTimeToUnixTime(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc)));

        DateTime local = GUtTime.UnixTimeToDateTime(1800000000);
        Assert.Equal(DateTimeKind.Local, local.Kind);
        Assert.Equal(new DateTime(2027, 1, 15, 8, 0, 0, DateTimeKind.Utc), local.ToUniversalTime());
        Assert.Equal(1800000000, GUtTime.DataTimeToUnixTime(local));
    }

    [Fact]
    public void Circles_touch_on_the_ground_plane_and_push_apart_from_the_second_to_the_first()
    {
        Vector3 normal;
        // The first centre sits (3, 4) from the origin on the ground plane, its height ignored,
        // length 5: radii 2 + 3 = 5 touch, with normal (0.6, 0, 0.8), while 1.9 + 3 = 4.9 falls
        // short.
        Assert.True(FightingFomula.CircleToCircle(new Vector3(3f, 5f, 4f), 2f, Vector3.zero, 3f, out normal));
        Assert.Equal(0.6f, normal.x, 4);
        Assert.Equal(0f, normal.y, 4);
        Assert.Equal(0.8f, normal.z, 4);
        Assert.False(FightingFomula.CircleToCircle(new Vector3(3f, 0f, 4f), 1.9f, Vector3.zero, 3f));
    }
}
