/*
 * Resolves the Swap powerup over two taps on different colour tiles. It exchanges the two tiles'
 * entities in LevelCreationSystem's tile array and swaps their TilePosition and Translation
 * components, then calls the base OnResolvedPowerup. The first tap is kept in a field across
 * frames, so cancelling must clear it as well as end the event.
 */
namespace FruitSwipeMatch3Kit
{
    using Unity.Entities;
    using Unity.Transforms;

    public class SwapPowerupResolutionSystem : PowerupResolutionSystem
    {
        /// <summary>
        /// Board index of the first tapped tile, or -1 while none is chosen; it is reset after a
        /// swap or a cancel.
        /// </summary>
        private int firstIndex = -1;

        protected override void OnCreate()
        {
            base.OnCreate();
            // The base OnUpdate calls ResolvePowerup only while an entity matching this query
            // exists, so taps are read only after a Swap button press.
            this.query = this.GetEntityQuery(ComponentType.ReadOnly<ResolveSwapPowerupEvent>());
        }

        /// <summary>
        /// The first tapped tile is kept; the second tapped tile changes places with it.
        /// </summary>
        protected override void ResolvePowerup()
        {
            int index = this.GetTappedTileIndex();
            // Tapping the first tile again is ignored rather than unselecting it.
            if (index < 0 || index == this.firstIndex)
            {
                return;
            }
            if (this.firstIndex < 0)
            {
                this.firstIndex = index;
                return;
            }

            // Swapping the array entries keeps index = X + Y * width true for both tiles, matching
            // the swapped TilePosition below. For example, on a board of width 8, the tiles at 3
            // and 11 trade places and positions (3,0) and (3,1).
            var tiles = this.levelCreationSystem.TileEntities;
            Entity first = tiles[this.firstIndex];
            Entity second = tiles[index];
            tiles[this.firstIndex] = second;
            tiles[index] = first;

            TilePosition firstPos = this.EntityManager.GetComponentData<TilePosition>(first);
            this.EntityManager.SetComponentData(first, this.EntityManager.GetComponentData<TilePosition>(second));
            this.EntityManager.SetComponentData(second, firstPos);
            // Translation is swapped as well, so each entity's world position matches its new
            // cell.
            Translation firstTranslation = this.EntityManager.GetComponentData<Translation>(first);
            this.EntityManager.SetComponentData(first, this.EntityManager.GetComponentData<Translation>(second));
            this.EntityManager.SetComponentData(second, firstTranslation);

            // Cleared before OnResolvedPowerup destroys the event entity, so the next Swap starts
            // with no tile chosen.
            this.firstIndex = -1;
            this.OnResolvedPowerup();
        }

        public override void canclePowerup()
        {
            base.canclePowerup();
            this.firstIndex = -1;
        }
    }
}
