/*
 * Uses each of the four boosters on a started level through the bottom powerup widget: a button
 * press takes one from the stored count and opens the powerup canvas, a tap on the board applies
 * it, and the board then refills. Counts live in PlayerPrefs as num_boosters_ plus an index,
 * Crusher being 0 and Swap 2 as the tests show. The last tests check that cancelling refunds the
 * booster and that a powerup unavailable in the level or with none stored does nothing.
 */
using System.Linq;
using FruitSwipeMatch3Kit;
using TMPro;
using Unity.Entities;
using UnityEngine;
using Xunit;

public class PowerupTests : BoardTest
{
    /// <summary>
    /// Booster buttons sit under this path, each with an Amount label.
    /// </summary>
    const string Widget = "BottomBarCanvas/BuyPowerupsWidget/";

    string Amount(string button) => Find(Widget + button + "/Amount").GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void TheCrusherBreaksASlotABlockerAndATileThenTheBoardRefills()
    {
        StartLevel(boosters: 3);
        var jelly = Level.Slots[4 + 6 * 7];
        // Pressing the button takes the booster at once, both on the label and in PlayerPrefs,
        // before any tap.
        Click(Widget + "Crusher");
        Assert.True(Find("PowerupCanvas"));
        Assert.Equal("2", Amount("Crusher"));
        Assert.Equal(2, PlayerPrefs.GetInt("num_boosters_0"));
        // Crushing the jelly cell removes its slot object and closes the canvas; the cell then
        // refills.
        Tap(4, 6);
        Assert.Null(Level.Slots[4 + 6 * 7]);
        Assert.False(jelly);
        Assert.Null(Find("PowerupCanvas"));
        Frames(3);
        Assert.True(Entities.HasComponent<TileData>(Cell(4, 6)));

        Click(Widget + "Crusher");
        // On the stone at (3, 2) the crusher removes the blocker and the cell refills.
        Tap(3, 2);
        Frames(3);
        Assert.Null(Find("Board/Blocker_Stone"));
        Assert.True(Entities.HasComponent<TileData>(Cell(3, 2)));

        var tile = Cell(4, 5);
        var ice = Level.Slots[4 + 5 * 7];
        Click(Widget + "Crusher");
        // On the ice cell (4, 5) the tile and the ice slot go together.
        Tap(4, 5);
        Assert.False(Entities.Exists(tile));
        Assert.False(ice);
        Frames(3);
        Assert.DoesNotContain(Entity.Null, Level.TileEntities);
        // Three uses took all three boosters.
        Assert.Equal("0", Amount("Crusher"));
    }

    [Fact]
    public void TheColorBombRemovesEveryTileOfTheTappedColour()
    {
        StartLevel(boosters: 1);
        var color = Entities.GetComponentData<TileData>(Cell(0, 0)).Type;
        // Every tile of the colour at (0, 0) is recorded before the bomb, to check all of them are
        // removed.
        var same = Level.TileEntities.Where(e => Entities.HasComponent<TileData>(e) && Entities.GetComponentData<TileData>(e).Type == color).ToList();
        Click(Widget + "ColorBomb");
        Tap(0, 0);
        Assert.All(same, e => Assert.False(Entities.Exists(e)));
        Frames(3);
        Assert.DoesNotContain(Entity.Null, Level.TileEntities);
    }

    [Fact]
    public void TheBombRemovesTheTappedTileAndItsNeighbours()
    {
        StartLevel(boosters: 1);
        // Tapping (3, 1) covers columns 2 to 4 of rows 0 to 2; the stone at (3, 2) inside that
        // square survives, as does (5, 1) outside it.
        var around = (from y in new[] { 0, 1, 2 } from x in new[] { 2, 3, 4 } select Cell(x, y)).ToList();
        var blocker = Cell(3, 2);
        Click(Widget + "Bomb");
        Tap(3, 1);
        Assert.All(around.Where(e => e != blocker), e => Assert.False(Entities.Exists(e)));
        Assert.True(Entities.Exists(blocker));
        Assert.True(Entities.Exists(Cell(5, 1)));
    }

    [Fact]
    public void TheSwapExchangesTwoTappedTiles()
    {
        StartLevel(boosters: 1);
        var a = Cell(0, 0);
        var b = Cell(5, 3);
        var bPosition = Level.TileGos[b].transform.position;
        Click(Widget + "Swap");
        Tap(0, 0);
        // The first tap only selects; the canvas stays open for the second.
        Assert.True(Find("PowerupCanvas"));
        Tap(5, 3);
        Assert.Equal(b, Cell(0, 0));
        Assert.Equal(a, Cell(5, 3));
        // Entities, their stored positions and, two frames later, their GameObjects trade places.
        Assert.Equal(new TilePosition { X = 5, Y = 3 }, Entities.GetComponentData<TilePosition>(a));
        Frames(2);
        Assert.Equal(bPosition, Level.TileGos[a].transform.position);
    }

    [Fact]
    public void CancellingRefundsAndNoLaterTapResolves()
    {
        StartLevel(boosters: 1);
        Click(Widget + "Crusher");
        Assert.Equal("0", Amount("Crusher"));
        // Clicking the panel cancels: the booster goes back to label and prefs, and the armed
        // crusher is gone, so the next tap leaves the tile.
        Click("PowerupCanvas/PowerPanel");
        Assert.Null(Find("PowerupCanvas"));
        Assert.Equal("1", Amount("Crusher"));
        Assert.Equal(1, PlayerPrefs.GetInt("num_boosters_0"));
        var tile = Cell(2, 2);
        Tap(2, 2);
        Assert.True(Entities.Exists(tile));
    }

    [Fact]
    public void AnUnavailablePowerupOrOneWithNoneStoredDoesNothing()
    {
        // Only Swap has a stored booster, and the level asset is edited before the frames that
        // load it, so Swap is unavailable while Bomb has none.
        Start(prefs: p => PlayerPrefs.SetInt("num_boosters_2", 1));
        Resources.Load<LevelData>("Levels/1").IsSwapAvailable = false;
        Frames(2);
        var tile = Cell(2, 2);
        foreach (var button in new[] { "Bomb", "Swap" })
        {
            Click(Widget + button);
            Assert.Null(Find("PowerupCanvas"));
            Tap(2, 2);
        }
        Assert.Equal("0", Amount("Bomb"));
        Assert.Equal("1", Amount("Swap"));
        Assert.True(Entities.Exists(tile));
    }
}
