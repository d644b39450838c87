/*
 * Sets up four powerup buttons for a level. Button i gets sprite i, the count saved in PlayerPrefs
 * as num_boosters_i (0 when unsaved), and the level's availability flag, in the order crusher,
 * bomb, swap, color bomb.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FruitSwipeMatch3Kit
{
    public class BuyPowerupsWidget : MonoBehaviour
    {
        [SerializeField] private GameScreen gameScreen;
        [SerializeField] private List<Sprite> boosterSprites;
        [SerializeField] private List<PowerupButton> buttons;

        /// <summary>
        /// Both serialized lists need at least four entries, or indexing throws. PowerupCanvas
        /// reads these keys back by casting the powerup type to int.
        /// </summary>
        public void Initialize(LevelData levelData)
        {
            buttons[0].Initialize(
                gameScreen,
                boosterSprites[0],
                PlayerPrefs.GetInt("num_boosters_0"),
                levelData.IsCrusherAvailable
            );
            
            buttons[1].Initialize(
                gameScreen,
                boosterSprites[1],
                PlayerPrefs.GetInt("num_boosters_1"),
                levelData.IsBombAvailable
            );
            
            buttons[2].Initialize(
                gameScreen,
                boosterSprites[2],
                PlayerPrefs.GetInt("num_boosters_2"),
                levelData.IsSwapAvailable
            );
            
            buttons[3].Initialize(
                gameScreen,
                boosterSprites[3],
                PlayerPrefs.GetInt("num_boosters_3"),
                levelData.IsColorBombAvailable
            );
        }

    }
}
