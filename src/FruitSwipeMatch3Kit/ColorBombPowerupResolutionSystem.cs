/*
 * When the left mouse button goes down, raycasts from the cursor onto the tile layer and, if a
 * tile is hit, destroys every tile on the board whose TileData type equals the clicked tile's
 * type, all in one TileUtils.DestroyTiles call. It then calls OnResolvedPowerup and sets
 * PlayerInputSystem.isLinkToClean.
 */
namespace FruitSwipeMatch3Kit
{
    using System.Collections.Generic;
    using Unity.Collections;
    using Unity.Entities;
    using UnityEngine;

    [AlwaysUpdateSystem]
    public class ColorBombPowerupResolutionSystem : PowerupResolutionSystem
    {
        protected override void OnCreate()
        {
            base.OnCreate();
            // Points the query at entities carrying ResolveColorBombPowerupEvent, read-only.
            this.query = this.GetEntityQuery(ComponentType.ReadOnly<ResolveColorBombPowerupEvent>());
        }

        /// <summary>
        /// Resolve the Color Bomb powerup
        /// </summary>
        protected override void ResolvePowerup()
        {
            // GetMouseButtonDown is true only on the press frame, so holding the button does not
            // fire the bomb again.
            if (!Input.GetMouseButtonDown(0))
            {
                return;
            }

            Vector2 rayOrigin = this.mainCamera.ScreenToWorldPoint(Input.mousePosition);

            // The ray starts at the cursor's world point and goes along +z, hitting only tileLayer
            // colliders; results go into the reused raycastResults buffer.
            int numHits = Physics2D.RaycastNonAlloc(rayOrigin, Vector3.forward, this.raycastResults,
                                                    Mathf.Infinity, this.tileLayer);

            if (numHits > 0)
            {
                // Only the first hit is used.
                RaycastHit2D hit = this.raycastResults[0];
                GameObject hitGo = hit.collider.gameObject;

                if (hitGo.GetComponent<Tile>() != null)
                {
                    Entity e = hit.collider.GetComponent<GameObjectEntity>().Entity;
                    ParticlePools particlePools = Object.FindObjectOfType<ParticlePools>();

                    int levelWidth = this.levelCreationSystem.Width;
                    int levelHeight = this.levelCreationSystem.Height;

                    List<int> destroyTileIndicesList = new List<int>(16);

                    var colorToDestroy = EntityManager.GetComponentData<TileData>(e).Type;

                    foreach (Entity tile in this.levelCreationSystem.TileEntities)
                    {
                        // Null entries are cells with no tile and are skipped.
                        if (tile == Entity.Null)
                        {
                            continue;
                        }

                        if (EntityManager.HasComponent<TileData>(tile) && EntityManager.GetComponentData<TileData>(tile).Type == colorToDestroy)
                        {
                            var tilePos = EntityManager.GetComponentData<TilePosition>(tile);
                            // Row-major flat index, e.g. width 8, X 3, Y 2 gives 3 + 2 * 8 = 19.
                            // The clicked tile matches its own type, so it is always included.
                            destroyTileIndicesList.Add(tilePos.X + tilePos.Y * levelWidth);
                        }
                    }

                    TileUtils.DestroyTiles(destroyTileIndicesList, this.levelCreationSystem.TileEntities,
                                           this.levelCreationSystem.TileGos, this.levelCreationSystem.Slots,
                                           particlePools, levelWidth, levelHeight);

                    this.OnResolvedPowerup();

                    this.World.GetExistingSystem<PlayerInputSystem>().isLinkToClean = true;
                }
            }
        }
    }
}
