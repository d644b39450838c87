/*
 * Award popup whose confirm button runs every subscribed callback and then destroys it. The close
 * button only destroys it, and OnDestroy clears all subscriptions.
 */
using Casual;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Casual
{
public class SuperAwardView : MonoBehaviour
{
    [SerializeField]
    public Text content;

    public Action callback;

    void Awake()
    {

    }

    public void Subscribe(Action call)
    {
        // Subscriptions stack, so subscribing the same action twice runs it twice.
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
            callback?.Invoke();
        }
        Close();
    }

    public void OnCloseButtonPressed()
    {
        Close();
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
