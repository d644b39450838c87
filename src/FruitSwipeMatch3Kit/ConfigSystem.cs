/*
 * Shared types for a match-3 board built on Unity Entities. Component structs attach tile,
 * blocker, collectible, booster and position data to entities, and event components carry the type
 * of a destroyed or collected item. Match components carry a match's size, index and direction for
 * applying gravity, filling empty slots and adding boosters. Enums name tile kinds, colors, slots,
 * goals and powerups, and two interfaces let objects react to a restart or a fallen tile.
 */
using System;
using Unity.Collections;
using Unity.Entities;
using UnityEngine;
using Random = UnityEngine.Random;

namespace FruitSwipeMatch3Kit
{
    public interface IRestartable
    {
        void OnGameRestarted();
    }

    /// <summary>
    /// The first four members share their order and values (0 to 3) with the first four of
    /// BoosterType, so a direction and its line booster have the same underlying value.
    /// </summary>
    public enum MoveDirection
    {
        Horizontal ,
        Vertical,
        DiagonalLeft,
        DiagonalRight
    }
    
    [Serializable]
    public struct BlockerData : IComponentData
    {
        public BlockerType Type;
    }

    public enum BlockerType
    {
        Grass,
        Stone,
        Wood
    }

    public struct BlockerDestroyedEvent : IComponentData
    {
        public BlockerType Type;
    }

    public struct BoosterData : IComponentData
    {
        public BoosterType Type;
    }

    public enum BoosterType
    {
        Horizontal,
        Vertical,
        DiagonalLeft,
        DiagonalRight,
        Cross,
        Star
    }
    
    /// <summary>
    /// Six sizes ordered from smallest to largest, valued 0 to 5.
    /// </summary>
    public enum CoinIcon
    {
        VerySmall, Small, MediumSmall, MediumLarge, Large, VeryLarge
    }
    
    public struct CollectibleCollectedEvent : IComponentData
    {
        public CollectibleType Type;
    }

    [Serializable]
    public struct CollectibleData : IComponentData
    {
        public CollectibleType Type;
    }

    public enum CollectibleType
    {
        Cake,
        Cupcake,
        Donut
    }

    public enum ColorTileType
    {
        Color1,
        Color2,
        Color3,
        Color4,
        Color5,
        Color6
    }

    /// <summary>
    /// Number is the level to create.
    /// </summary>
    public struct CreateLevelEvent : IComponentData
    {
        public int Number;
    }

    public struct ApplyGravityData : IComponentData
    {
        public int MatchSize;
        public int MatchIndex;
        public MoveDirection MatchDirection;
    }

    public struct FillEmptySlotsData : IComponentData
    {
        public int MatchIndex;
        public int MatchSize;
        public MoveDirection MatchDirection;
    }

    public struct AddBoosterData : IComponentData
    {
        public int MatchSize;
        public MoveDirection MatchDirection;
    }
    
    public enum GoalType
    {
        CollectTiles,
        CollectRandomTiles,
        CollectSlots,
        CollectBlockers,
        CollectCollectibles
    }

    public interface IFallingTile
    {
        void OnTileFell();
    }

    public enum PowerupType
    {
        Crusher,
        Bomb,
        Swap,
        ColorBomb

    }
    
    /// <summary>
    /// Mirrors ColorTileType one to one by value, 0 to 5.
    /// </summary>
    public enum RandomColorTileType
    {
        RandomColor1,
        RandomColor2,
        RandomColor3,
        RandomColor4,
        RandomColor5,
        RandomColor6
    }

    public struct SlotDestroyedEvent : IComponentData
    {
        public SlotType Type;
    }

    public enum SlotType
    {
        Normal,
        Ice,
        Jelly
    }
    
    [Serializable]
    public struct TileData : IComponentData
    {
        public ColorTileType Type;
    }

    public struct TileDestroyedEvent : IComponentData
    {
        public ColorTileType Type;
    }

    /// <summary>
    /// Integer board cell coordinates; no range is enforced here.
    /// </summary>
    [Serializable]
    public struct TilePosition : IComponentData
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// The default value is Color, because it is member 0.
    /// </summary>
    public enum TileType
    {
        Color,
        RandomColor,
        Blocker,
        Collectible,
        Hole,
        Empty
    }
}
