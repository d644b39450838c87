namespace FruitSwipeMatch3Kit
{
    using Unity.Entities;
    using UnityEngine;

    /// <summary>
    /// Base of the powerup systems: while its event exists, each frame it tries to resolve the
    /// powerup with the player's tap on the board.
    /// </summary>
    public abstract class PowerupResolutionSystem : ComponentSystem
    {
        protected EntityQuery query;
        protected Camera mainCamera;
        protected RaycastHit2D[] raycastResults = new RaycastHit2D[8];
        protected int tileLayer;
        protected int slotLayer;
        protected int blockerLayer;
        protected LevelCreationSystem levelCreationSystem;

        protected override void OnCreate()
        {
            this.tileLayer = LayerMask.GetMask("Tile");
            this.slotLayer = LayerMask.GetMask("Slot");
            this.blockerLayer = LayerMask.GetMask("Blocker");
            this.levelCreationSystem = this.World.GetOrCreateSystem<LevelCreationSystem>();
        }

        protected override void OnUpdate()
        {
            if (this.query.IsEmptyIgnoreFilter)
            {
                return;
            }
            if (this.mainCamera == null)
            {
                this.mainCamera = Camera.main;
            }
            this.ResolvePowerup();
        }

        protected abstract void ResolvePowerup();

        /// <summary>
        /// Ends the event, hides the powerup canvas and lets the tiles fall into the cleared cells;
        /// input is locked until they have.
        /// </summary>
        protected void OnResolvedPowerup()
        {
            this.EntityManager.DestroyEntity(this.query);
            PowerupCanvas powerupCanvas = Object.FindObjectOfType<PowerupCanvas>();
            if (powerupCanvas != null)
            {
                powerupCanvas.gameObject.SetActive(false);
            }

            PlayerInputSystem input = this.World.GetExistingSystem<PlayerInputSystem>();
            input.LockInput();
            if (!input.IsBoosterExploding())
            {
                Entity gravity = this.EntityManager.CreateEntity(typeof(ApplyGravityData));
                this.EntityManager.SetComponentData(gravity, new ApplyGravityData
                {
                    MatchSize = 0,
                    MatchIndex = 0,
                    MatchDirection = MoveDirection.Vertical
                });
            }
        }

        /// <summary>
        /// Ends the event without resolving it.
        /// </summary>
        public virtual void canclePowerup()
        {
            this.EntityManager.DestroyEntity(this.query);
        }

        /// <summary>
        /// The board index of the colour tile under the tap, or -1.
        /// </summary>
        protected int GetTappedTileIndex()
        {
            if (!Input.GetMouseButtonDown(0))
            {
                return -1;
            }

            return TileUtils.GetTileIndexAt(Input.mousePosition, this.mainCamera, this.raycastResults, this.tileLayer,
                                            this.levelCreationSystem.Width);
        }
    }
}
