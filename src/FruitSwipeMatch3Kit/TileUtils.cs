namespace FruitSwipeMatch3Kit
{
    using System.Collections.Generic;
    using Unity.Collections;
    using Unity.Entities;
    using UnityEngine;

    public static class TileUtils
    {
        private static EntityManager EntityManager => World.DefaultGameObjectInjectionWorld.EntityManager;

        /// <summary>
        /// Removes the tile at index: its entity, its GameObject and the cell. With destroySlot, an ice
        /// or jelly slot under it breaks too.
        /// </summary>
        public static void DestroyTile(int index, NativeArray<Entity> tileEntities, Dictionary<Entity, GameObject> tileGos,
            List<GameObject> slots, ParticlePools particlePools, bool destroySlot)
        {
            RemoveCell(index, tileEntities, tileGos);
            if (destroySlot && slots[index] != null)
            {
                Object.Destroy(slots[index]);
                slots[index] = null;
            }
        }

        /// <summary>
        /// Removes the tiles at the given indices; indices outside the board and empty cells are passed over.
        /// </summary>
        public static void DestroyTiles(List<int> indices, NativeArray<Entity> tileEntities, Dictionary<Entity, GameObject> tileGos,
            List<GameObject> slots, ParticlePools particlePools, int width, int height)
        {
            foreach (int index in indices)
            {
                if (index >= 0 && index < width * height && tileEntities[index] != Entity.Null)
                {
                    DestroyTile(index, tileEntities, tileGos, slots, particlePools, true);
                }
            }
        }

        /// <summary>
        /// Removes a slot; its cell is found by its position.
        /// </summary>
        public static void DestroySlot(GameObject slot, List<GameObject> slots, List<Vector2> tilePositions, ParticlePools particlePools)
        {
            int index = tilePositions.IndexOf(slot.transform.position);
            slots[index] = null;
            Object.Destroy(slot);
        }

        public static void DestroyBlocker(int index, NativeArray<Entity> tileEntities, Dictionary<Entity, GameObject> tileGos,
            ParticlePools particlePools)
        {
            RemoveCell(index, tileEntities, tileGos);
        }

        /// <summary>
        /// The board index of the colour tile at the screen point, by a ray cast on the tile layer, or -1.
        /// </summary>
        public static int GetTileIndexAt(Vector3 screenPoint, Camera camera, RaycastHit2D[] raycastResults, int tileLayer, int width)
        {
            Vector2 rayOrigin = camera.ScreenToWorldPoint(screenPoint);
            int numHits = Physics2D.RaycastNonAlloc(rayOrigin, Vector3.forward, raycastResults, Mathf.Infinity, tileLayer);
            if (numHits == 0 || raycastResults[0].collider.GetComponent<Tile>() == null)
            {
                return -1;
            }

            GameObjectEntity colliderEntity = raycastResults[0].collider.GetComponent<GameObjectEntity>();
            TilePosition pos = colliderEntity.EntityManager.GetComponentData<TilePosition>(colliderEntity.Entity);
            return pos.X + pos.Y * width;
        }

        private static void RemoveCell(int index, NativeArray<Entity> tileEntities, Dictionary<Entity, GameObject> tileGos)
        {
            Entity entity = tileEntities[index];
            if (tileGos.TryGetValue(entity, out GameObject go))
            {
                Object.Destroy(go);
                tileGos.Remove(entity);
            }
            EntityManager.DestroyEntity(entity);
            tileEntities[index] = Entity.Null;
        }
    }
}
