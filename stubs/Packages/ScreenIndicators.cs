// Stand-in for the screen indicators package (bl_IndicatorUtils, bl_IndicatorInfo,
// bl_IndicatorManager): an info per indicated object; nothing is drawn. Hide only flags the
// info as hidden, so the caller's info stays usable and can be shown again by clearing `hide`.
using System;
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
        return info;
    }
}

public static class bl_IndicatorManager
{
    public static void Hide(ref bl_IndicatorInfo info)
    {
        if (info != null)
        {
            info.hide = true;
        }
    }
}
