/*
 * Persistent receiver for a debug callback; only for the "fruitSwipe" project, it opens a debug UI
 * prefab as a child of its own GameObject.
 */
using UnityEngine;

namespace Casual
{
    public class DebugBridge : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(this.gameObject);
        }
        public void OnDebugCallback()
        {
            Debug.Log("DebugBridge OnDebugCallback");
            if (NativeDataManager.GetInstance().getProject() == "fruitSwipe")
            {
                OpenChildUI("DebugBridge/DebugUI/FruitSwipeDebug");
            }
        }

        //新建canvas展示debug
        public GameObject OpenChildUI(string path)
        {
            GameObject pop = Instantiate(Resources.Load(path, typeof(GameObject))) as GameObject;
            // Parents to this object rather than a scene canvas, so the debug UI survives scene
            // loads along with it.
            pop.GetComponent<RectTransform>().SetParent(this.gameObject.transform, false);
            return pop;
        }
    }
}
