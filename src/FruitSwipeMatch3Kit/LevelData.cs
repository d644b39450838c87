namespace FruitSwipeMatch3Kit
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// One level, loaded from Resources/Levels/{number}. Tiles are row-major, x + y * Width, top row first.
    /// </summary>
    public class LevelData : ScriptableObject
    {
        public int Width;
        public int Height;
        public int Moves;
        public List<LevelTileData> Tiles = new List<LevelTileData>();
        public bool IsCrusherAvailable;
        public bool IsBombAvailable;
        public bool IsSwapAvailable;
        public bool IsColorBombAvailable;
    }

    /// <summary>
    /// One cell: what stands on it and the slot kind under it.
    /// </summary>
    [Serializable]
    public class LevelTileData
    {
        public TileType Type;
        public ColorTileType Color;
        public BlockerType Blocker;
        public CollectibleType Collectible;
        public SlotType Slot;
    }

    [Serializable]
    public class LevelGoalData
    {
        public GoalType Type;
        public int Amount;
    }

    public class GameConfiguration : ScriptableObject
    {
        public int MaxLives = 5;
    }
}
