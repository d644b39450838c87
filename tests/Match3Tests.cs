/*
 * Builds match-3 levels from real level files and drives them through the entity world the way a
 * player does, by screen swipes converted from tile positions. BoardTest adds the shared helpers:
 * a cell lookup into the flat tile array, painting tile colours so a chosen link matches, a
 * triggered gravity pass and the moves label. Match3Tests then check the layout read from the
 * level, gravity and refill, collectibles, linking and move counting, and lives, goals, the
 * end-game item, the avatar and tall-screen layout outside the board.
 */
using System.Linq;
using FruitSwipeMatch3Kit;
using TMPro;
using Unity.Entities;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// A started level and its board.
public abstract class BoardTest : GameTest
{
    /// <summary>
    /// The level system holds the board as flat arrays (entities, positions, slots) indexed row by
    /// row.
    /// </summary>
    protected LevelCreationSystem Level => World.DefaultGameObjectInjectionWorld.GetExistingSystem<LevelCreationSystem>();
    protected EntityManager Entities => World.DefaultGameObjectInjectionWorld.EntityManager;
    /// <summary>
    /// Cells are indexed x plus y times the width; on the 7-wide board Cell(4, 6) is entry 46. An
    /// empty cell holds Entity.Null.
    /// </summary>
    protected Entity Cell(int x, int y) => Level.TileEntities[x + y * Level.Width];

    protected void StartLevel(int width = 720, int height = 1280, int boosters = 0)
    {
        // The prefs callback runs after PlayerPrefs is opened and before the player starts, so all
        // four booster counts are in place when the level loads.
        Start(width: width, height: height, prefs: p => { for (int i = 0; i < 4; i++) PlayerPrefs.SetInt("num_boosters_" + i, boosters); });
        Frames(2);
    }

    protected void Gravity()
    {
        // Gravity runs when an entity with ApplyGravityData exists; three frames let it move tiles
        // and refill.
        Entities.CreateEntity(typeof(ApplyGravityData));
        Frames(3);
    }

    /// Presses on the first cell, moves one cell a frame and lifts on the last, as the player's swipe does.
    protected void Swipe(params (int x, int y)[] cells)
    {
        // Each cell centre is turned into a screen point through the main camera so the swipe hits
        // the board as real input would.
        Input.Swipe(cells.Select(c => Camera.main.WorldToScreenPoint(Level.TilePositions[c.x + c.y * Level.Width])).ToArray());
        Frames(cells.Length);
    }

    protected void Tap(int x, int y) => Swipe((x, y));

    protected void Paint(ColorTileType color, params (int x, int y)[] cells)
    {
        // Overwriting the tile type forces a known colour, so a link can be made to match
        // regardless of the random fill.
        foreach (var (x, y) in cells) Entities.SetComponentData(Cell(x, y), new TileData { Type = color });
    }

    protected string Moves => Find("MovesCanvas/MovesLeftBanner/AmountLabel").GetComponent<TextMeshProUGUI>().text;
}

public class Match3Tests : BoardTest
{
    /// <summary>
    /// Counts how often a tile's GameObject is told it fell, to tell moved tiles from tiles that
    /// stood still.
    /// </summary>
    class FellCounter : MonoBehaviour, IFallingTile
    {
        public int Fell;
        public void OnTileFell() => Fell++;
    }

    [Fact]
    public void TheLevelIsBuiltFromItsFileWithMovesAndPowerups()
    {
        StartLevel(boosters: 2);
        Assert.Equal((7, 8), (Level.Width, Level.Height));
        Assert.True(Entities.HasComponent<TileData>(Cell(0, 0)));
        Assert.Equal(BlockerType.Stone, Entities.GetComponentData<BlockerData>(Cell(3, 2)).Type);
        Assert.True(Find("Board/Blocker_Stone").GetComponent<Stone>());
        Assert.True(Entities.HasComponent<CollectibleData>(Cell(1, 2)));
        Assert.All(new[] { 5, 6, 7 }, y => Assert.True(Entities.HasComponent<HoleSlotData>(Cell(1, y))));
        // Cell (4, 6) holds a jelly slot and no tile entity at start, so its entry is Entity.Null.
        Assert.Equal(Entity.Null, Cell(4, 6));
        Assert.Equal(SlotType.Jelly, Level.Slots[4 + 6 * 7].GetComponent<Slot>().Type);
        Assert.Equal(SlotType.Ice, Level.Slots[4 + 5 * 7].GetComponent<Slot>().Type);
        Assert.Equal(Level.TilePositions[2 + 3 * 7], (Vector2)Level.TileGos[Cell(2, 3)].transform.position);
        Assert.Equal("20", Moves);
        Assert.Equal("2", Find("BottomBarCanvas/BuyPowerupsWidget/Swap/Amount").GetComponent<TextMeshProUGUI>().text);
        Assert.True(Find("BottomBarCanvas/BuyPowerupsWidget/Swap").GetComponent<Button>().interactable);
    }

    [Fact]
    public void GravityDropsTheTilesAboveAGapStopsAtBlockersAndRefills()
    {
        StartLevel();
        var above = Cell(0, 6);
        var aboveBlocker = Cell(3, 1);
        var y = Level.TileGos[above].transform.position.y;
        // Index 0 + 7 * 7 = 49 is cell (0, 7), the bottom of column 0; 3 + 3 * 7 = 24 is cell (3,
        // 3), just under the stone at (3, 2).
        TileUtils.DestroyTile(0 + 7 * 7, Level.TileEntities, Level.TileGos, Level.Slots, null, true);
        TileUtils.DestroyTile(3 + 3 * 7, Level.TileEntities, Level.TileGos, Level.Slots, null, true);
        Gravity();
        // Rows grow downward: the tile from (0, 6) falls one row into (0, 7).
        Assert.Equal(above, Cell(0, 7));
        Assert.Equal(7, Entities.GetComponentData<TilePosition>(above).Y);
        // One row of fall moves the GameObject down 0.75 world units.
        Assert.Equal(y - 0.75f, Level.TileGos[above].transform.position.y, 3);
        // The stone at (3, 2) stops the fall, so (3, 1) stays put and (3, 3) is refilled from the
        // new tiles instead.
        Assert.Equal(aboveBlocker, Cell(3, 1));
        Assert.True(Entities.HasComponent<TileData>(Cell(3, 3)));
        Assert.True(Entities.HasComponent<TileData>(Cell(0, 0)));
        Assert.DoesNotContain(Entity.Null, Level.TileEntities);
    }

    [Fact]
    public void ACollectibleStaysUntilTheTilesUnderItAreClearedThenFallsAndIsCollected()
    {
        StartLevel();
        var cake = Cell(1, 2);
        // Clearing a bottom row far from the collectible leaves it in place.
        Paint(ColorTileType.Color1, (4, 7), (5, 7), (6, 7));
        Swipe((4, 7), (5, 7), (6, 7));
        Frames(3);
        Assert.Equal(cake, Cell(1, 2));

        // Clearing (1, 3) and (1, 4) under the collectible at (1, 2) lets it drop two rows after
        // one frame; a few frames later it is collected, removed from the world and from TileGos,
        // and its cell refilled.
        Paint(ColorTileType.Color2, (1, 3), (1, 4), (2, 3));
        Swipe((1, 3), (1, 4), (2, 3));
        Frames(1);
        Assert.Equal(cake, Cell(1, 4));
        Frames(3);
        Assert.False(Entities.Exists(cake));
        Assert.False(Level.TileGos.ContainsKey(cake));
        Assert.True(Entities.HasComponent<TileData>(Cell(1, 4)));
    }

    [Fact]
    public void ASwipeOverThreeTilesOfOneColourClearsThemTheBoardFallsRefillsAndTakesAMove()
    {
        StartLevel();
        var linked = new[] { Cell(2, 7), Cell(3, 7), Cell(4, 7) };
        var above = Cell(2, 6);
        var fell = Level.TileGos[above].AddComponent<FellCounter>();
        var stood = Level.TileGos[Cell(0, 7)].AddComponent<FellCounter>();
        Paint(ColorTileType.Color3, (2, 7), (3, 7), (4, 7));
        Swipe((2, 7), (3, 7), (4, 7));
        // Matched tiles are removed as soon as the swipe ends, before gravity runs.
        Assert.All(linked, e => Assert.False(Entities.Exists(e)));
        Assert.Equal("19", Moves);
        var whileFalling = new[] { Cell(5, 0), Cell(6, 0), Cell(6, 1) };
        Paint(ColorTileType.Color3, (5, 0), (6, 0), (6, 1));
        // A second link while the board is still falling is ignored: its tiles stay and no move is
        // taken.
        Swipe((5, 0), (6, 0), (6, 1));
        Assert.All(whileFalling, e => Assert.True(Entities.Exists(e)));
        Assert.Equal("19", Moves);
        Frames(3);
        Assert.Equal(above, Cell(2, 7));
        // Only the tile that dropped was told it fell; the one in a column with no gap was not.
        Assert.Equal((1, 0), (fell.Fell, stood.Fell));
        Assert.DoesNotContain(Entity.Null, Level.TileEntities);

        // A four-tile link still costs one move, from 19 to 18.
        Paint(ColorTileType.Color4, (0, 0), (0, 1), (0, 2), (0, 3));
        Swipe((0, 0), (0, 1), (0, 2), (0, 3));
        Frames(3);
        Assert.Equal("18", Moves);
        // Setting the remaining moves to zero: the next link leaves the label at "0".
        World.DefaultGameObjectInjectionWorld.GetExistingSystem<UpdateRemainingMovesUiSystem>().Initialize(0);
        Paint(ColorTileType.Color4, (0, 0), (1, 0), (2, 0));
        Swipe((0, 0), (1, 0), (2, 0));
        Assert.Equal("0", Moves);
    }

    [Fact]
    public void ShortLinksOtherColoursGapsBlockersAndAWaitingPowerupMakeNoMatch()
    {
        StartLevel(boosters: 1);
        // Each swipe fails one rule: two tiles only, a different colour at (2, 0), non-adjacent
        // cells, the stone at (3, 2), and a link made while Swap is waiting for its taps.
        Paint(ColorTileType.Color1, (0, 0), (1, 0), (3, 0), (2, 1), (4, 1), (2, 2), (4, 2), (4, 3), (5, 3), (6, 3));
        Paint(ColorTileType.Color2, (2, 0));
        var board = Level.TileEntities.ToArray();
        Swipe((0, 0), (1, 0));
        Swipe((0, 0), (1, 0), (2, 0), (3, 0));
        Swipe((0, 0), (2, 1), (4, 1));
        Swipe((2, 2), (3, 2), (4, 2));
        Click("BottomBarCanvas/BuyPowerupsWidget/Swap");
        Swipe((4, 3), (5, 3), (6, 3));
        Frames(3);
        // No link matched, so every entity is still in its cell and no move was taken.
        Assert.Equal(board, Level.TileEntities.ToArray());
        Assert.Equal("20", Moves);
    }

    [Fact]
    public void LivesAddUpToTheMaximumNeverGoBelowZeroAndRefill()
    {
        Start();
        var lives = ScriptableObject.CreateInstance<LivesSystem>();
        var config = new GameConfiguration { MaxLives = 2 };
        // Fresh prefs start with no lives, so removing one keeps zero.
        lives.RemoveLife(config);
        Assert.Equal(0, PlayerPrefs.GetInt("num_lives"));
        lives.AddLife(config);
        // Three adds against MaxLives 2 stop at 2; a refill after a loss goes back to 2.
        lives.AddLife(config);
        lives.AddLife(config);
        Assert.Equal(2, PlayerPrefs.GetInt("num_lives"));
        lives.RemoveLife(config);
        lives.Refill(config);
        Assert.Equal(2, PlayerPrefs.GetInt("num_lives"));
    }

    [Fact]
    public void AGoalCountsDownClampsCompletesAndRestartsFull()
    {
        var goal = new LevelGoal(new LevelGoalData { Type = GoalType.CollectCollectibles, Amount = 3 });
        // 3 - 2 leaves 1, not complete; a further -5 clamps at 0 and completes; a restart restores
        // the full 3.
        goal.UpdateAmount(-2);
        Assert.False(goal.IsCompleted);
        goal.UpdateAmount(-5);
        Assert.Equal(0, goal.Amount);
        Assert.True(goal.IsCompleted);
        goal.OnGameRestarted();
        Assert.Equal(3, goal.Amount);
        Assert.False(goal.IsCompleted);
    }

    [Fact]
    public void TheEndGameItemAndTheAvatar()
    {
        Start();
        var item = new GameObject("item").AddComponent<EndGameGoalItem>();
        var images = new[] { "tile", "tick", "cross" }.Select(n => new GameObject(n).AddComponent<Image>()).ToArray();
        // The item's image fields are private, so they are set by reflection before Initialize.
        foreach (var (field, image) in new[] { "tileImage", "tickImage", "crossImage" }.Zip(images))
            typeof(EndGameGoalItem).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(item, image);
        // An incomplete goal hides the tick and shows the cross.
        item.Initialize(new Sprite(), false);
        Assert.False(images[1].enabled);
        Assert.True(images[2].enabled);

        var avatar = new GameObject("avatar").AddComponent<LevelAvatar>();
        Frames(5);
        // The avatar stays still until its floating animation is started.
        Assert.Equal(0, avatar.transform.position.y);
        avatar.StartFloatingAnimation();
        Frames(5);
        Assert.NotEqual(0, avatar.transform.position.y);
    }

    [Theory]
    [InlineData(1080, 2340, -84.6f, 208.8f)]
    [InlineData(720, 1280, 0f, 0f)]
    public void TallScreensMoveTheBannersAndGrowTheBackgrounds(int width, int height, float shift, float grow)
    {
        StartLevel(width, height);
        // Top widgets move by the shift and bottom widgets by its negative; on 720 x 1280 both
        // shift and growth are zero.
        Assert.Equal(560 + shift, Find("MovesCanvas/MovesLeftBanner").transform.localPosition.y, 2);
        Assert.Equal(480 + shift, Find("GoalsCanvas/GoalsWidget").transform.localPosition.y, 2);
        Assert.Equal(600 + shift, Find("ScoreCanvas/Score").transform.localPosition.y, 2);
        Assert.Equal(-560 - shift, Find("BottomBarCanvas/BuyPowerupsWidget").transform.localPosition.y, 2);
        Assert.Equal(-560 - shift, Find("Canvas/UIRedCoin").transform.localPosition.y, 2);
        Assert.Equal(480 + shift, Find("TopBackgroundCanvas/Girl").transform.localPosition.y, 2);
        Assert.Equal(100 + grow, Find("TopBackgroundCanvas/Background").GetComponent<RectTransform>().sizeDelta.y, 1);
    }
}
