/*
 * Four guide states, Never through Finish; the default value is Never.
 */
using UnityEngine;
using UnityEngine.UI;
using Casual;
using UnityEngine.EventSystems;

public enum NewUserGuideStatus
{
    Never,
    Being,
    Hide,
    Finish,
}
