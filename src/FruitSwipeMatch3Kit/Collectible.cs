/*
 * When a collectible tile finishes falling and only hole slots lie below it in its column, it is
 * destroyed, a vertical gravity pass is queued and a sound plays. Board data comes from the
 * LevelCreationSystem in the default world, and input is locked through PlayerInputSystem before
 * the tile is removed.
 */
namespace FruitSwipeMatch3Kit
{
    using Unity.Collections;
    using Unity.Entities;
    using UnityEngine;

    public class Collectible : MonoBehaviour, IFallingTile
    {
        public void OnTileFell()
        {
            var entity = GetComponent<GameObjectEntity>();
            var entityMgr = entity.EntityManager;

            var fallCandidate = entity.Entity;
            var gravityArchetype = entityMgr.CreateArchetype(
                typeof(ApplyGravityData)
                );
            var pos = entityMgr.GetComponentData<TilePosition>(fallCandidate);

            var level = World.DefaultGameObjectInjectionWorld.GetExistingSystem<LevelCreationSystem>();
            var input = World.DefaultGameObjectInjectionWorld.GetExistingSystem<PlayerInputSystem>();
            var tiles = level.TileEntities;
            var width = level.Width;
            var height = level.Height;

            if (IsBottomPosition(pos, width, height, tiles, entityMgr))
            {
                input.LockInput();

                var particlePool = FindObjectOfType<ParticlePools>();
                // Board slots are row-major, so a tile at (3, 6) on a width-8 board is index 3 +
                // 6*8 = 51.
                TileUtils.DestroyTile(pos.X + pos.Y * width, level.TileEntities, level.TileGos, level.Slots, particlePool, true);

                // The gravity request is skipped while a booster explosion is running.
                if (!input.IsBoosterExploding())
                {
                    // Apply gravity for current column
                    Entity gravity = entityMgr.CreateEntity(gravityArchetype);
                    entityMgr.SetComponentData(gravity, new ApplyGravityData
                    {
                        MatchSize = 0,
                        MatchIndex = 0,
                        MatchDirection = MoveDirection.Vertical
                    });
                }

                SoundPlayer.PlaySoundFx("Collectable");
            }
        }

        /// <summary>
        /// True when every slot from the row below the tile to the last row holds a hole; on the
        /// last row the loop does not run and the result is true.
        /// </summary>
        private bool IsBottomPosition(TilePosition tilePos, int width, int height, NativeArray<Entity> tiles, EntityManager entityMgr)
        {
            for (int y = tilePos.Y + 1; y < height; y++)
            {
                var slotIndex = tilePos.X + y * width;
                if (!entityMgr.HasComponent<HoleSlotData>(tiles[slotIndex]))
                    return false;
            }

            return true;
        }
    }
}
