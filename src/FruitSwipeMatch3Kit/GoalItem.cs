/*
 * Shows a goal tile's sprite and its amount as text, with the number written as given and no
 * formatting.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FruitSwipeMatch3Kit
{
    public class GoalItem : MonoBehaviour
    {
        [SerializeField] private Image tileImage;
        [SerializeField] private TextMeshProUGUI amountText;

        public void Initialize(Sprite sprite, int amount)
        {
            tileImage.sprite = sprite;
            amountText.text = amount.ToString();
        }
    }
}
