/*
 * Button that is hidden while NativeDataManager reports review mode; pressing it opens the super
 * award popup through CasualOpenPop.
 */
using Casual;
using UnityEngine;

namespace Casual
{

public class SuperAward : MonoBehaviour
{
    public void Start()
    {
        if(NativeDataManager.GetInstance().getIsInReview()) {
            gameObject.SetActive(false);
        }
    }

    public void openSuperAward()
    {
        CasualOpenPop.OpenSuperAward();
    }
}
}
