using System;
using Assets.Scripts.utility.Singleton;
using Core.Events;
using UnityEngine;
using UnityEngine.UI;
using EventType = Core.Events.EventType;

/// <summary>
/// Shows in its Text the score that MainPanel sends with UI_OnNumberScroll while it is active.
/// </summary>
public class NumberScroll : MonoBehaviour
{
    void OnEnable()
    {
        TSingleton<EventManager>.Instance.RegisterEventHandler<Action<int>>(EventType.UI_OnNumberScroll, OnNumberScroll);
    }

    void OnDisable()
    {
        TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<int>>(EventType.UI_OnNumberScroll, OnNumberScroll);
    }

    private void OnNumberScroll(int number)
    {
        GetComponent<Text>().text = number.ToString();
    }
}
