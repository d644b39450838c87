/*
 * Dialog with a text label, an optional close button and a multicast callback. The confirm button
 * runs every subscribed action and then destroys the dialog, while the close button destroys it
 * without running them; OnDestroy drops all subscriptions.
 */
using Casual;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Casual
{

    public class CommonNotice : MonoBehaviour
    {
        [SerializeField]
        public Text content;

        public Action callback;

        [SerializeField]
        public GameObject closeButton;

        void Awake()
        {

        }

        public void Subscribe(Action call)
        {
            // Subscriptions accumulate, so subscribing the same action twice runs it twice.
            callback += call;
        }

        void OnDestroy()
        {
            callback = null;
        }

        public void OnButtonPressed()
        {
            if (callback != null)
            {
                callback.Invoke();
            }
            Close();
        }

        public void OnCloseButtonPressed()
        {
            Close();
        }

        public void setCloseHide()
        {
            closeButton.SetActive(false);
        }

        public void SetText(string text)
        {
            content.text = text;
        }

        public void Close()
        {
            Destroy(gameObject);
        }
    }
}
