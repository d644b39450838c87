/*
 * Shows a panel for a chosen powerup button and undoes that choice when the panel is hidden.
 * setShow makes the panel interactable, activates it and remembers the button. setHide deactivates
 * the panel, shows that button's saved count plus one, and cancels the pending powerup in the
 * matching resolution system of the default Entities world. setHide needs powerupButton set first,
 * as setShow does.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace FruitSwipeMatch3Kit
{
    public class PowerupCanvas : MonoBehaviour
    {
        public PowerupButton powerupButton;
        [SerializeField] private Button powerPanel;
        public void setShow(PowerupButton button)
        {
            powerPanel.interactable = true;
            gameObject.SetActive(true);
            powerupButton = button;
        }

        public void setHide()
        {
            gameObject.SetActive(false);
            PowerupType type = powerupButton.getPowerupType();
            var num = PlayerPrefs.GetInt($"num_boosters_{(int)type}");
            // Only the label changes here; the count saved in PlayerPrefs stays as it was.
            powerupButton.UpdateAmount(num+1);
            var defaultGameObjectInjectionWorld = Unity.Entities.World.DefaultGameObjectInjectionWorld;
                
            // Powerup types other than these four cancel nothing.
            switch (type)
                    {
                        case PowerupType.Crusher:
                            defaultGameObjectInjectionWorld.GetExistingSystem<CrusherPowerupResolutionSystem>().canclePowerup();
                            break;
        
                        case PowerupType.Bomb:
                            defaultGameObjectInjectionWorld.GetExistingSystem<BombPowerupResolutionSystem>().canclePowerup();
                            break;
        
                        case PowerupType.Swap:
                            defaultGameObjectInjectionWorld.GetExistingSystem<SwapPowerupResolutionSystem>().canclePowerup();
                            break;
            
                        case PowerupType.ColorBomb:
                            defaultGameObjectInjectionWorld.GetExistingSystem<ColorBombPowerupResolutionSystem>().canclePowerup();
                            break;
                    }
            
        }
    }
}
