/*
 * Keeps the player's life count in PlayerPrefs under "num_lives" and adds, removes or refills it
 * within 0 and the configuration's MaxLives.
 */
namespace FruitSwipeMatch3Kit
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "LivesSystem",
        menuName = "Fruit Swipe Match 3 Kit/Systems/Lives system")]
    public class LivesSystem : ScriptableObject
    {
        public void AddLife(GameConfiguration gameConfig)
        {
            // PlayerPrefs.GetInt returns 0 for a key that was never saved, so a first AddLife
            // stores 1 when MaxLives is at least 1.
            int lives = PlayerPrefs.GetInt("num_lives");
            lives++;
            if (lives > gameConfig.MaxLives)
                lives = gameConfig.MaxLives;

            PlayerPrefs.SetInt("num_lives", lives);
        }

        public void RemoveLife(GameConfiguration gameConfig)
        {
            int lives = PlayerPrefs.GetInt("num_lives");
            lives--;
            if (lives < 0)
                lives = 0;

            PlayerPrefs.SetInt("num_lives", lives);
        }
        public void Refill(GameConfiguration gameConfig)
        {
            int lives = gameConfig.MaxLives;

            PlayerPrefs.SetInt("num_lives", lives);
        }
    }
}
