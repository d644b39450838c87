/*
 * Resolves a bomb powerup while a ResolveBombPowerupEvent exists. It clears the colour tiles in
 * the 3×3 square around the tapped cell through TileUtils.DestroyTiles, then has PlayerInputSystem
 * discard any half-built link.
 */
namespace FruitSwipeMatch3Kit
{
    using System.Collections.Generic;
    using Unity.Entities;
    using UnityEngine;

    public class BombPowerupResolutionSystem : PowerupResolutionSystem
    {
        protected override void OnCreate()
        {
            base.OnCreate();
            this.query = this.GetEntityQuery(ComponentType.ReadOnly<ResolveBombPowerupEvent>());
        }

        /// <summary>
        /// Destroys the tapped tile and the colour tiles around it.
        /// </summary>
        protected override void ResolvePowerup()
        {
            int index = this.GetTappedTileIndex();
            if (index < 0)
            {
                return;
            }

            int width = this.levelCreationSystem.Width;
            int height = this.levelCreationSystem.Height;
            List<int> destroyTileIndicesList = new List<int>(9);
            // Covers one row and one column on each side of the tapped cell; with width 7 and
            // index 15 (column 1, row 2), that is columns 0–2 of rows 1–3.
            for (int y = index / width - 1; y <= index / width + 1; y++)
            {
                for (int x = index % width - 1; x <= index % width + 1; x++)
                {
                    // Cells off the board are skipped, so a corner tap checks only four cells;
                    // only entities with TileData, the colour tiles, are added.
                    if (x >= 0 && x < width && y >= 0 && y < height &&
                        this.EntityManager.HasComponent<TileData>(this.levelCreationSystem.TileEntities[x + y * width]))
                    {
                        destroyTileIndicesList.Add(x + y * width);
                    }
                }
            }

            TileUtils.DestroyTiles(destroyTileIndicesList, this.levelCreationSystem.TileEntities,
                                   this.levelCreationSystem.TileGos, this.levelCreationSystem.Slots,
                                   Object.FindObjectOfType<ParticlePools>(), width, height);
            this.OnResolvedPowerup();
            // On its next update, PlayerInputSystem sees this flag, clears its link and handles no
            // input.
            this.World.GetExistingSystem<PlayerInputSystem>().isLinkToClean = true;
        }
    }
}
