/*
 * Shows one goal's tile sprite with a tick if it was completed or a cross if not.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FruitSwipeMatch3Kit
{
    public class EndGameGoalItem : MonoBehaviour
    {
        [SerializeField] private Image tileImage;
        [SerializeField] private Image tickImage;
        [SerializeField] private Image crossImage;

        public void Initialize(Sprite sprite, bool completed)
        {
            tileImage.sprite = sprite;
            // Exactly one of the two marks is visible at a time.
            tickImage.enabled = completed;
            crossImage.enabled = !completed;
        }
    }
}
