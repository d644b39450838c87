/*
 * Shows one powerup's icon and count in the bottom bar and keeps that count in PlayerPrefs under a
 * key built from the powerup type's int value. When pressed with a count above zero, it spends
 * one, shows the powerup canvas, and creates an ECS entity holding the event component for its
 * type. The PowerupResolutionSystem subclass that queries that component then resolves the powerup
 * from taps on the board, as long as the entity exists.
 */
using TMPro;
using Unity.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace FruitSwipeMatch3Kit
{
    /// <summary>
    /// One powerup in the bottom bar. Its count is stored under "num_boosters_{(int)type}".
    /// </summary>
    public class PowerupButton : MonoBehaviour
    {
        [SerializeField] private PowerupType powerupType;
        [SerializeField] private Image icon;
        [SerializeField] private TextMeshProUGUI amountText;
        [SerializeField] private PowerupCanvas powerupCanvas;

        /// <summary>
        /// Mirror of the count shown in amountText; OnPressed reads it to refuse a press at zero or
        /// below.
        /// </summary>
        private int amount;

        /// <summary>
        /// An unavailable powerup's button cannot be pressed.
        /// </summary>
        public void Initialize(GameScreen gameScreen, Sprite sprite, int num, bool available)
        {
            icon.sprite = sprite;
            GetComponent<Button>().interactable = available;
            // Goes through UpdateAmount, so initializing also writes num back to PlayerPrefs.
            UpdateAmount(num);
        }

        public PowerupType getPowerupType()
        {
            return powerupType;
        }

        public void UpdateAmount(int num)
        {
            amount = num;
            amountText.text = num.ToString();
            // Every change is saved at once, so a spent powerup stays spent after a restart; for a
            // type whose int value is 2 and num 3, 3 is stored under num_boosters_2.
            PlayerPrefs.SetInt($"num_boosters_{(int)powerupType}", num);
        }

        /// <summary>
        /// Spends one powerup, shows the powerup canvas and waits for a tap on the board.
        /// </summary>
        public void OnPressed()
        {
            // With none left, a press does nothing: no canvas and no event entity.
            if (amount <= 0)
            {
                return;
            }
            UpdateAmount(amount - 1);
            powerupCanvas.setShow(this);

            var entityManager = World.DefaultGameObjectInjectionWorld.EntityManager;
            // Each case creates an entity carrying only its event component. A type outside these
            // four creates no event, though one powerup has already been spent and the canvas
            // shown.
            switch (powerupType)
            {
                case PowerupType.Crusher:
                    entityManager.CreateEntity(typeof(ResolveCrusherPowerupEvent));
                    break;
                case PowerupType.Bomb:
                    entityManager.CreateEntity(typeof(ResolveBombPowerupEvent));
                    break;
                case PowerupType.Swap:
                    entityManager.CreateEntity(typeof(ResolveSwapPowerupEvent));
                    break;
                case PowerupType.ColorBomb:
                    entityManager.CreateEntity(typeof(ResolveColorBombPowerupEvent));
                    break;
            }
        }
    }
}
