namespace FruitSwipeMatch3Kit
{
    using System.Collections.Generic;
    using System.Linq;
    using Unity.Entities;
    using UnityEngine;

    /// <summary>
    /// The player's swipe on the board. A press on a colour tile starts a link; moving onto one of
    /// the eight neighbouring cells whose tile has the same colour adds it. On release, a link of
    /// three or more tiles is destroyed, counts as a match and lets the board fall; input is then
    /// locked until gravity and refill are done. While a powerup waits for its tap, the taps are its.
    /// </summary>
    [AlwaysUpdateSystem]
    public class PlayerInputSystem : ComponentSystem
    {
        public bool isLinkToClean;
        private bool inputLocked;

        private readonly List<int> link = new List<int>();
        private Camera mainCamera;
        private readonly RaycastHit2D[] raycastResults = new RaycastHit2D[8];
        private int tileLayer;
        private LevelCreationSystem levelCreationSystem;
        private EntityQuery gravityQuery;
        private EntityQuery fillQuery;
        private EntityQuery[] powerupQueries;

        protected override void OnCreate()
        {
            this.tileLayer = LayerMask.GetMask("Tile");
            this.levelCreationSystem = this.World.GetOrCreateSystem<LevelCreationSystem>();
            this.gravityQuery = this.GetEntityQuery(ComponentType.ReadOnly<ApplyGravityData>());
            this.fillQuery = this.GetEntityQuery(ComponentType.ReadOnly<FillEmptySlotsData>());
            this.powerupQueries = new[]
            {
                this.GetEntityQuery(ComponentType.ReadOnly<ResolveCrusherPowerupEvent>()),
                this.GetEntityQuery(ComponentType.ReadOnly<ResolveBombPowerupEvent>()),
                this.GetEntityQuery(ComponentType.ReadOnly<ResolveSwapPowerupEvent>()),
                this.GetEntityQuery(ComponentType.ReadOnly<ResolveColorBombPowerupEvent>())
            };
        }

        public void LockInput()
        {
            inputLocked = true;
        }

        /// <summary>
        /// No booster explodes in this layer: GravitySystem marks a tile with AddBoosterData, but
        /// nothing here sets it off.
        /// </summary>
        public bool IsBoosterExploding()
        {
            return false;
        }

        protected override void OnUpdate()
        {
            if (this.inputLocked && this.gravityQuery.IsEmptyIgnoreFilter && this.fillQuery.IsEmptyIgnoreFilter)
            {
                this.inputLocked = false;
            }
            if (this.isLinkToClean || this.inputLocked || this.powerupQueries.Any(q => !q.IsEmptyIgnoreFilter))
            {
                this.isLinkToClean = false;
                this.link.Clear();
                return;
            }
            if (this.mainCamera == null)
            {
                this.mainCamera = Camera.main;
            }

            if (Input.GetMouseButtonDown(0))
            {
                this.link.Clear();
                this.AddToLink(this.GetPointedTileIndex());
            }
            else if (this.link.Count > 0 && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)))
            {
                this.AddToLink(this.GetPointedTileIndex());
            }

            if (Input.GetMouseButtonUp(0))
            {
                if (this.link.Count >= 3)
                {
                    this.ResolveLink();
                }
                this.link.Clear();
            }
        }

        private int GetPointedTileIndex()
        {
            return TileUtils.GetTileIndexAt(Input.mousePosition, this.mainCamera, this.raycastResults, this.tileLayer,
                                            this.levelCreationSystem.Width);
        }

        /// <summary>
        /// A colour tile starts the link, or joins it when it neighbours the last tile and has its colour.
        /// </summary>
        private void AddToLink(int index)
        {
            var tiles = this.levelCreationSystem.TileEntities;
            if (index < 0 || this.link.Contains(index) || !this.EntityManager.HasComponent<TileData>(tiles[index]))
            {
                return;
            }
            if (this.link.Count > 0)
            {
                int last = this.link[this.link.Count - 1];
                int width = this.levelCreationSystem.Width;
                if (System.Math.Abs(index % width - last % width) > 1 || System.Math.Abs(index / width - last / width) > 1 ||
                    this.EntityManager.GetComponentData<TileData>(tiles[index]).Type != this.EntityManager.GetComponentData<TileData>(tiles[last]).Type)
                {
                    return;
                }
            }
            this.link.Add(index);
        }

        /// <summary>
        /// Destroys the linked tiles, counts the match and asks for gravity at the last tile, in the
        /// direction of the last step.
        /// </summary>
        private void ResolveLink()
        {
            int width = this.levelCreationSystem.Width;
            int last = this.link[this.link.Count - 1];
            int before = this.link[this.link.Count - 2];
            int dx = last % width - before % width;
            int dy = last / width - before / width;
            MoveDirection direction = dy == 0 ? MoveDirection.Horizontal
                : dx == 0 ? MoveDirection.Vertical
                : dx == dy ? MoveDirection.DiagonalLeft : MoveDirection.DiagonalRight;

            TileUtils.DestroyTiles(this.link, this.levelCreationSystem.TileEntities, this.levelCreationSystem.TileGos,
                                   this.levelCreationSystem.Slots, Object.FindObjectOfType<ParticlePools>(), width,
                                   this.levelCreationSystem.Height);
            this.EntityManager.CreateEntity(typeof(MatchHappenedEvent));
            Entity gravity = this.EntityManager.CreateEntity(typeof(ApplyGravityData));
            this.EntityManager.SetComponentData(gravity, new ApplyGravityData
            {
                MatchSize = this.link.Count,
                MatchIndex = last,
                MatchDirection = direction
            });
            this.LockInput();
        }
    }
}
