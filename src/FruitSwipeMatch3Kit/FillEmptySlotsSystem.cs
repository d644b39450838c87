namespace FruitSwipeMatch3Kit
{
    using Unity.Entities;

    /// <summary>
    /// After gravity, fills every empty cell with a new tile of a random colour, then tells the tiles
    /// that fell (IFallingTile) that the fall is over.
    /// </summary>
    public class FillEmptySlotsSystem : ComponentSystem
    {
        private EntityQuery query;

        protected override void OnCreate()
        {
            this.query = this.GetEntityQuery(ComponentType.ReadOnly<FillEmptySlotsData>());
        }

        protected override void OnUpdate()
        {
            this.EntityManager.DestroyEntity(this.query);
            LevelCreationSystem level = this.World.GetExistingSystem<LevelCreationSystem>();
            for (int i = 0; i < level.TileEntities.Length; i++)
            {
                if (level.TileEntities[i] == Entity.Null)
                {
                    level.CreateTile(i % level.Width, i / level.Width, LevelCreationSystem.RandomColor());
                }
            }

            this.Entities.WithAll<TileFellData>().ForEach(entity =>
            {
                this.EntityManager.RemoveComponent<TileFellData>(entity);
                foreach (IFallingTile tile in level.TileGos[entity].GetComponents<IFallingTile>())
                {
                    tile.OnTileFell();
                }
            });
        }
    }
}
