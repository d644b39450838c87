namespace FruitSwipeMatch3Kit
{
    using System.Collections.Generic;
    using Unity.Collections;
    using Unity.Entities;
    using Unity.Jobs;
    using Unity.Transforms;

    /// <summary>
    /// Drops the tiles of each column onto the empty cells below them. Holes are passed over and
    /// blockers stay where they are, so tiles above a blocker stop on it. Each tile that fell is
    /// marked with TileFellData, through the command buffer.
    /// </summary>
    public struct ApplyGravityJob : IJob
    {
        public EntityCommandBuffer Ecb;
        public NativeArray<Entity> Tiles;
        public ComponentDataFromEntity<TilePosition> TilePosition;
        public ComponentDataFromEntity<Translation> TranslationData;
        public int Width;
        public int Height;
        public ComponentDataFromEntity<HoleSlotData> HoleSlotData;
        public ComponentDataFromEntity<BlockerData> BlockerData;
        public float SpriteHeight;

        public void Execute()
        {
            for (int x = 0; x < this.Width; x++)
            {
                // The cells a tile can stand on, from the bottom up, until a blocker or the top.
                List<int> cells = new List<int>();
                for (int y = this.Height - 1; y >= -1; y--)
                {
                    Entity entity = y >= 0 ? this.Tiles[x + y * this.Width] : Entity.Null;
                    if (y < 0 || (entity != Entity.Null && this.BlockerData.HasComponent(entity)))
                    {
                        this.Settle(cells);
                        cells.Clear();
                    }
                    else if (entity == Entity.Null || !this.HoleSlotData.HasComponent(entity))
                    {
                        cells.Add(x + y * this.Width);
                    }
                }
            }
        }

        private void Settle(List<int> cells)
        {
            List<Entity> tiles = new List<Entity>();
            foreach (int cell in cells)
            {
                if (this.Tiles[cell] != Entity.Null)
                {
                    tiles.Add(this.Tiles[cell]);
                }
            }

            for (int i = 0; i < cells.Count; i++)
            {
                Entity tile = i < tiles.Count ? tiles[i] : Entity.Null;
                if (tile != Entity.Null && this.Tiles[cells[i]] != tile)
                {
                    TilePosition pos = this.TilePosition[tile];
                    int fall = cells[i] / this.Width - pos.Y;
                    pos.Y += fall;
                    this.TilePosition[tile] = pos;
                    Translation translation = this.TranslationData[tile];
                    translation.Value.y -= fall * this.SpriteHeight;
                    this.TranslationData[tile] = translation;
                    this.Ecb.AddComponent(tile, new TileFellData());
                }
                this.Tiles[cells[i]] = tile;
            }
        }
    }
}
