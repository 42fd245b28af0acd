using System;
using Assets.Scripts.utility.Singleton;
using Core.Events;
using UnityEngine;
using UnityEngine.UI;
using EventType = Core.Events.EventType;

/// <summary>
/// Counts the number in its Text to the score that MainPanel sends with UI_OnNumberScroll while it is active,
/// over half a second; a number set by anyone else meanwhile stops the count.
/// </summary>
public class NumberScroll : MonoBehaviour
{
    private const float Duration = 0.5f;
    private float elapsed = Duration;
    private int from;
    private int to;
    private string written;

    void OnEnable()
    {
        TSingleton<EventManager>.Instance.RegisterEventHandler<Action<int>>(EventType.UI_OnNumberScroll, OnNumberScroll);
    }

    void OnDisable()
    {
        TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<int>>(EventType.UI_OnNumberScroll, OnNumberScroll);
    }

    void Update()
    {
        Text text = GetComponent<Text>();
        if (elapsed >= Duration || (written != null && text.text != written))
        {
            return;
        }
        elapsed += Time.deltaTime;
        float t = Mathf.Clamp(elapsed / Duration, 0f, 1f);
        text.text = written = ((int)Math.Round(from + (to - from) * t)).ToString();
    }

    private void OnNumberScroll(int number)
    {
        int.TryParse(GetComponent<Text>().text, out from);
        to = number;
        elapsed = 0f;
        written = null;
    }
}
