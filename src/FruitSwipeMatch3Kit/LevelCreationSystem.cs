/*
 * Turns a CreateLevelEvent into a board. It loads the numbered LevelData asset and builds a
 * GameObject and entity for each tile, blocker and collectible, a bare entity for each hole and a
 * GameObject for each special slot. It records them all in per-cell tables that gravity, refill,
 * input and powerups read, then switches gravity on.
 */
namespace FruitSwipeMatch3Kit
{
    using System.Collections.Generic;
    using Unity.Collections;
    using Unity.Entities;
    using Unity.Transforms;
    using UnityEngine;

    /// <summary>
    /// Builds the board of the level that a CreateLevelEvent names. Cells are row-major, x + y * Width,
    /// with y = 0 the top row. An empty cell holds Entity.Null and a hole an entity with HoleSlotData.
    /// </summary>
    public class LevelCreationSystem : ComponentSystem
    {
        /// <summary>
        /// Used both as the world distance between cell centres and as the side of each cell's
        /// collider, so neighbouring colliders touch edge to edge.
        /// </summary>
        private const float spriteHeight = 0.75f;

        /// <summary>
        /// One entry per cell, allocated persistently; entries start as Entity.Null, and empty
        /// cells keep that value.
        /// </summary>
        public NativeArray<Entity> TileEntities;
        public Dictionary<Entity, GameObject> TileGos = new Dictionary<Entity, GameObject>();
        /// <summary>
        /// Parallel to the cells, with null for normal slots and for holes.
        /// </summary>
        public List<GameObject> Slots = new List<GameObject>();
        public List<Vector2> TilePositions = new List<Vector2>();
        public int Width;
        public int Height;

        private EntityQuery query;
        private GameObject board;

        protected override void OnCreate()
        {
            this.query = this.GetEntityQuery(ComponentType.ReadOnly<CreateLevelEvent>());
        }

        /// <summary>
        /// A ComponentSystem runs this only while its query matches, so one board is built per
        /// event; if several events are queued, only the first number is used and all of them are
        /// destroyed.
        /// </summary>
        protected override void OnUpdate()
        {
            var events = this.query.ToComponentDataArray<CreateLevelEvent>(Allocator.TempJob);
            int number = events[0].Number;
            events.Dispose();
            this.EntityManager.DestroyEntity(this.query);

            this.CreateLevel(Resources.Load<LevelData>("Levels/" + number));
            // Gravity is enabled only after the board tables are filled.
            this.World.GetExistingSystem<GravitySystem>().Enabled = true;
        }

        public float GetSpriteHeight()
        {
            return spriteHeight;
        }

        private void CreateLevel(LevelData level)
        {
            this.Width = level.Width;
            this.Height = level.Height;
            this.TileEntities = new NativeArray<Entity>(this.Width * this.Height, Allocator.Persistent);
            this.TileGos.Clear();
            this.Slots.Clear();
            this.TilePositions.Clear();
            // If no Board object exists, cell objects are created at the scene root.
            this.board = GameObject.Find("Board");

            for (int y = 0; y < this.Height; y++)
            {
                for (int x = 0; x < this.Width; x++)
                {
                    int index = x + y * this.Width;
                    // level.Tiles needs at least Width × Height entries in the same row-major
                    // order.
                    LevelTileData cell = level.Tiles[index];
                    // Centres the board on the origin, with y flipped so that row 0 is on top:
                    // with Width 7 and Height 9, cell (0,0) sits at (-2.25, 3) and cell (3,4) at
                    // (0,0).
                    this.TilePositions.Add(new Vector2((x - (this.Width - 1) / 2f) * spriteHeight, ((this.Height - 1) / 2f - y) * spriteHeight));
                    this.Slots.Add(cell.Slot == SlotType.Normal || cell.Type == TileType.Hole ? null : this.CreateSlot(x, y, cell.Slot));

                    switch (cell.Type)
                    {
                        case TileType.Color:
                            this.CreateTile(x, y, cell.Color);
                            break;
                        case TileType.RandomColor:
                            this.CreateTile(x, y, RandomColor());
                            break;
                        case TileType.Blocker:
                            this.CreateBlocker(x, y, cell.Blocker);
                            break;
                        case TileType.Collectible:
                            this.CreateCollectible(x, y, cell.Collectible);
                            break;
                        case TileType.Hole:
                            // A hole gets an entity but no GameObject, so it is absent from
                            // TileGos, and ApplyGravityJob passes over it.
                            Entity hole = this.EntityManager.CreateEntity(typeof(HoleSlotData), typeof(TilePosition));
                            this.EntityManager.SetComponentData(hole, new TilePosition { X = x, Y = y });
                            this.TileEntities[index] = hole;
                            break;
                    }
                }
            }
        }

        public static ColorTileType RandomColor()
        {
            // Random.Range with int arguments excludes its maximum, so this yields 0 to count − 1
            // and relies on ColorTileType values running consecutively from 0.
            return (ColorTileType)Random.Range(0, System.Enum.GetValues(typeof(ColorTileType)).Length);
        }

        /// <summary>
        /// Public so that FillEmptySlotsSystem can refill cell i at (i % Width, i / Width).
        /// </summary>
        public void CreateTile(int x, int y, ColorTileType color)
        {
            GameObject go = this.CreateCellObject("Tile_" + color, x, y, "Tile");
            go.AddComponent<Tile>();
            Entity entity = this.Join(go, x, y);
            this.EntityManager.AddComponentData(entity, new TileData { Type = color });
        }

        private void CreateBlocker(int x, int y, BlockerType type)
        {
            GameObject go = this.CreateCellObject("Blocker_" + type, x, y, "Blocker");
            System.Type component = type == BlockerType.Grass ? typeof(Grass) : type == BlockerType.Stone ? typeof(Stone) : typeof(Wood);
            ((Blocker)go.AddComponent(component)).Type = type;
            Entity entity = this.Join(go, x, y);
            this.EntityManager.AddComponentData(entity, new BlockerData { Type = type });
        }

        private void CreateCollectible(int x, int y, CollectibleType type)
        {
            // On the Tile layer, so input raycasts can hit it, but without TileData it cannot join
            // a link.
            GameObject go = this.CreateCellObject("Collectible_" + type, x, y, "Tile");
            go.AddComponent<Collectible>();
            Entity entity = this.Join(go, x, y);
            this.EntityManager.AddComponentData(entity, new CollectibleData { Type = type });
        }

        private GameObject CreateSlot(int x, int y, SlotType type)
        {
            GameObject go = this.CreateCellObject("Slot_" + type, x, y, "Slot");
            ((Slot)go.AddComponent(type == SlotType.Ice ? typeof(Ice) : typeof(Jelly))).Type = type;
            return go;
        }

        private GameObject CreateCellObject(string name, int x, int y, string layer)
        {
            GameObject go = new GameObject(name);
            if (this.board != null)
            {
                go.transform.SetParent(this.board.transform, false);
            }
            // Set after parenting, so it is a world position wherever the Board sits.
            go.transform.position = this.TilePositions[x + y * this.Width];
            go.layer = LayerMask.NameToLayer(layer);
            go.AddComponent<BoxCollider2D>().size = new Vector2(spriteHeight, spriteHeight);
            return go;
        }

        /// <summary>
        /// Joins the object to its entity and puts the entity in the cell.
        /// </summary>
        private Entity Join(GameObject go, int x, int y)
        {
            // Adding GameObjectEntity gives the object its entity. Translation starts at the
            // object's world position, and ApplyGravityJob later lowers it by spriteHeight for
            // each row fallen.
            Entity entity = go.AddComponent<GameObjectEntity>().Entity;
            this.EntityManager.AddComponentData(entity, new TilePosition { X = x, Y = y });
            this.EntityManager.AddComponentData(entity, new Translation { Value = go.transform.position });
            this.TileEntities[x + y * this.Width] = entity;
            this.TileGos[entity] = go;
            return entity;
        }
    }
}
