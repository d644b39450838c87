/*
 * Static helpers that load UI prefabs from Resources and attach them to a scene canvas. Most go
 * through OpenPop, which parents the prefab under the GameObject named "Canvas" and can add a
 * fading backdrop. Wrappers then fetch a component on the new instance to pass in text, amounts or
 * callbacks, so each prefab must carry the component its wrapper asks for. OpenLoginNotice repeats
 * the load itself under the "CasualLoading" object, for screens where "Canvas" does not yet exist.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;


namespace Casual
{
    public class CasualOpenPop : MonoBehaviour
    {
   

        //红包红作弊
        public static void OpenRedRob()
        {
            OpenPop("RedRob/RedRobMain");
        }


        //红包红记录弹窗
        public static void OpenRedRobRecord()
        {
            OpenPop("RedRob/RedRobRecord");
        }

        //红包响应弹窗
        public static void OpenRedRobPop(int suffererId, bool isSuccess, int amount)
        {
            GameObject pop = OpenPop("RedRob/RobPop");
            pop.GetComponent<UIRedRobPop>().OnInit(suffererId, isSuccess, amount);
        }

        //公共提示弹窗
        public static void OpenCommonNotice(string txt,Action callback = null,bool isHideClose = false)
        {
            GameObject pop = OpenPop("CasualCommon/CommonNotice");
            pop.GetComponent<CommonNotice>().SetText(txt);
            // The callback is subscribed only when one is given; otherwise the notice just shows
            // the text.
            if (callback != null)
            {
                pop.GetComponent<CommonNotice>().Subscribe(callback);
            }
            if (isHideClose)
            {
                pop.GetComponent<CommonNotice>().setCloseHide();
            }
        }

        //公共提示弹窗companion,因登录页canvas还没创建
        public static void OpenLoginNotice(string txt, Action callback = null, bool isHideClose = false)
        {
            GameObject canvas = GameObject.Find("CasualLoading");
            GameObject pop = Instantiate(Resources.Load("CasualCommon/CommonNotice", typeof(GameObject))) as GameObject;
            pop.GetComponent<RectTransform>().SetParent(canvas.transform, false);
            pop.GetComponent<CommonNotice>().SetText(txt);
            if (callback != null)
            {
                pop.GetComponent<CommonNotice>().Subscribe(callback);
            }
            if (isHideClose)
            {
                pop.GetComponent<CommonNotice>().setCloseHide();
            }
        }



        //开启大奖赛
        public static void OpenSuperAward()
        {
            OpenPop("SuperAward/SpuerAwardView");
        }


        //公共toast
        public static void OpenToast(string txt)
        {
            // Toasts are opened without the backdrop panel, so nothing is placed behind them.
            GameObject pop = OpenPop("CasualCommon/CommonToast", false);
            pop.GetComponent<CommonToast>().SetText(txt);
        }


        //红包结果弹窗
        public static void OpenRobResult(bool isSuccess, int amount)
        {
            if (isSuccess)
            {
                GameObject pop = OpenPop("RedRob/RobResultSuccess");
                pop.GetComponent<UIRobResult>().SetText(amount);
            }
            else
            {
                // The fail prefab takes no amount, so its instance is not touched after opening.
                GameObject pop = OpenPop("RedRob/RobResultFail");
            }
        }

        //加载ui    路径 、 是否需要遮罩
        public static GameObject OpenPop(string path, bool isAddMask = true)
        {
            GameObject canvas = GameObject.Find("Canvas");
            GameObject pop = Instantiate(Resources.Load(path, typeof(GameObject))) as GameObject;
            // SetParent with false keeps the prefab's local layout rather than its world position,
            // so its anchors and offsets apply inside the canvas.
            pop.GetComponent<RectTransform>().SetParent(canvas.transform, false);

            if (isAddMask)
            {
                // Backdrop: a black Image stretched over the pop by anchors 0..1, then enlarged
                // further by sizeDelta, starting fully transparent.
                GameObject panel = new GameObject("Panel");
                Image image = panel.AddComponent<Image>();
                Color maskColor = Color.black;
                maskColor.a = 0;
                image.color = maskColor;
                RectTransform rectTransform = panel.GetComponent<RectTransform>();
                rectTransform.anchorMin = new Vector2(0, 0);
                rectTransform.anchorMax = new Vector2(1, 1);
                rectTransform.pivot = new Vector2(0.5f, 0.5f);
                rectTransform.sizeDelta = new Vector2(144000, 228000);
                panel.transform.SetParent(pop.GetComponent<RectTransform>(), false);
                // Sibling index 0 makes the backdrop the first child, so it is drawn behind the
                // pop's own content.
                panel.transform.SetSiblingIndex(0);
                Sequence mSequence = DOTween.Sequence();
                // Fades the backdrop's alpha from 0 to 0.859375 over 0.2 s.
                mSequence.Append(image.DOFade(.859375f, 0.2f));
            }
            return pop;
        }
    }
}
