// Stand-in for the screen indicators package (bl_IndicatorUtils, bl_IndicatorInfo,
// bl_IndicatorManager): keeps one info per indicated object; nothing is drawn. Hide only flags the
// info as hidden, so the caller's info stays usable and can be shown again by clearing `hide`.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class bl_IndicatorInfo
{
    public GameObject Target;
    public Sprite Icon;
    public Color Color = Color.white;
    public Vector2 Size;
    public bool ShowDistance;
    public bool isInActiveAlphaDistance;
    public bool hide;
}

public static class bl_IndicatorUtils
{
    public static bl_IndicatorInfo SetIndicator(GameObject target, bool visible, Sprite icon)
    {
        return SetIndicator(target, visible, icon, Color.white);
    }

    public static bl_IndicatorInfo SetIndicator(GameObject target, bool visible, Sprite icon, Color color)
    {
        bl_IndicatorInfo info = new bl_IndicatorInfo();
        info.Target = target;
        info.Icon = icon;
        info.Color = color;
        info.hide = !visible;
        bl_IndicatorManager.Add(info);
        return info;
    }
}

public static class bl_IndicatorManager
{
    private static readonly List<bl_IndicatorInfo> indicators = new List<bl_IndicatorInfo>();

    /// <summary>The indicators kept, hidden ones included (those of destroyed targets are dropped).</summary>
    public static IReadOnlyList<bl_IndicatorInfo> Indicators
    {
        get { return indicators; }
    }

    public static void Hide(ref bl_IndicatorInfo info)
    {
        if (info != null)
        {
            info.hide = true;
        }
    }

    internal static void Add(bl_IndicatorInfo info)
    {
        indicators.RemoveAll(i => !UnityEngine.Object.IsAlive(i.Target));
        indicators.Add(info);
    }

    internal static void ResetState()
    {
        indicators.Clear();
    }
}
