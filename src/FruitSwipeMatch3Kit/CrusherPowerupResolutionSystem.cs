/*
 * When the left mouse button goes down, raycasts from the cursor against the tile, slot and
 * blocker layers in turn and destroys the first thing found: a single tile, a slot or a blocker. A
 * later layer is tried only when the earlier raycast hit nothing at all. A tile-layer hit whose
 * object has no Tile component therefore ends the method without checking slots or blockers. Each
 * successful branch calls OnResolvedPowerup, and only the tile branch also sets
 * PlayerInputSystem.isLinkToClean.
 */
namespace FruitSwipeMatch3Kit
{
    using Unity.Entities;
    using UnityEngine;

    [AlwaysUpdateSystem]
    public class CrusherPowerupResolutionSystem : PowerupResolutionSystem
    {
        protected override void OnCreate()
        {
            base.OnCreate();
            this.query = this.GetEntityQuery(ComponentType.ReadOnly<ResolveCrusherPowerupEvent>());
        }

        /// <summary>
        /// Resolve the Crusher powerup
        /// </summary>
        protected override void ResolvePowerup()
        {
            // Acts only on the frame the button is pressed.
            if (!Input.GetMouseButtonDown(0))
            {
                return;
            }

            Vector2 rayOrigin = this.mainCamera.ScreenToWorldPoint(Input.mousePosition);

            //check tile
            int numHits = Physics2D.RaycastNonAlloc(rayOrigin, Vector3.forward, this.raycastResults,
                                                    Mathf.Infinity, this.tileLayer);

            // This branch owns any tile-layer hit, so the slot and blocker checks below run only
            // when the tile ray found nothing.
            if (numHits > 0)
            {
                RaycastHit2D hit = this.raycastResults[0];
                GameObject hitGo = hit.collider.gameObject;

                if (hitGo.GetComponent<Tile>() != null)
                {
                    GameObjectEntity colliderEntity = hit.collider.GetComponent<GameObjectEntity>();
                    Entity e = colliderEntity.Entity;
                    // The grid position is read through the GameObjectEntity's own EntityManager.
                    TilePosition tilePos = colliderEntity.EntityManager.GetComponentData<TilePosition>(e);
                    ParticlePools particlePools = Object.FindObjectOfType<ParticlePools>();
                    // Converts X and Y to a row-major index, e.g. width 7, X 2, Y 4 gives 2 + 4 *
                    // 7 = 30.
                    TileUtils.DestroyTile(tilePos.X + tilePos.Y * this.levelCreationSystem.Width,
                                          this.levelCreationSystem.TileEntities, this.levelCreationSystem.TileGos,
                                          this.levelCreationSystem.Slots, particlePools, true);
                    this.OnResolvedPowerup();

                    this.World.GetExistingSystem<PlayerInputSystem>().isLinkToClean = true;
                    return;
                }
            }
            else
            {
                //check slot
                numHits = Physics2D.RaycastNonAlloc(rayOrigin, Vector3.forward, this.raycastResults, Mathf.Infinity,
                                                    this.slotLayer);

                // Reached only when the tile ray had zero hits.
                if (numHits > 0)
                {
                    RaycastHit2D hit = this.raycastResults[0];
                    GameObject hitGo = hit.collider.gameObject;
                    Slot slot = hitGo.GetComponent<Slot>();

                    if (slot != null)
                    {
                        ParticlePools particlePools = Object.FindObjectOfType<ParticlePools>();
                        // The slot is addressed by its GameObject, together with the level's Slots
                        // and TilePositions collections.
                        TileUtils.DestroySlot(slot.gameObject, this.levelCreationSystem.Slots,
                                              this.levelCreationSystem.TilePositions, particlePools);
                        // Unlike the tile branch, destroying a slot leaves isLinkToClean
                        // unchanged.
                        this.OnResolvedPowerup();
                        return;
                    }
                }
                else
                {
                    //check blocker
                    numHits = Physics2D.RaycastNonAlloc(rayOrigin, Vector3.forward, this.raycastResults, Mathf.Infinity,
                                                        this.blockerLayer);

                    // Reached only when both the tile and slot rays had zero hits.
                    if (numHits > 0)
                    {
                        RaycastHit2D hit = this.raycastResults[0];
                        GameObject hitGo = hit.collider.gameObject;

                        if (hitGo.GetComponent<Blocker>() != null)
                        {
                            GameObjectEntity colliderEntity = hit.collider.GetComponent<GameObjectEntity>();
                            Entity e = colliderEntity.Entity;
                            TilePosition tilePos = colliderEntity.EntityManager.GetComponentData<TilePosition>(e);
                            ParticlePools particlePools = Object.FindObjectOfType<ParticlePools>();
                            // Uses the same row-major index formula as the tile branch.
                            TileUtils.DestroyBlocker(tilePos.X + tilePos.Y * this.levelCreationSystem.Width, this.levelCreationSystem.TileEntities, this.levelCreationSystem.TileGos,
                                                     particlePools);
                            // Blocker removal also leaves isLinkToClean unchanged.
                            this.OnResolvedPowerup();
                        }
                    }
                }
            }
        }
    }
}
