/*
 * Shared color constants, plus a lookup from bubble color to display color that falls back to
 * white for colors without an entry.
 */
using UnityEngine;

public static class HexatizedColors
{
    public const string hexColorOrange = "FFBE3C";

    /// <summary>
    /// Same color as hexColorOrange, written as channel fractions: 0xBE is 190, and 190/255 ≈
    /// 0.745.
    /// </summary>
    public static Color colorOrange = new Color(1f, 0.745098f, 0.235294f);

    public const string hexColorViolet = "7D56C1";

    public static Color getBubbleColor(BubbleColor color)
    {
        switch(color){
            case BubbleColor.blue:
                return new Color(0.2666667f, 0.7333333f, 0.6666667f);
            case BubbleColor.orange:
                return new Color(1f, 0.8f, 0.4666667f);
            case BubbleColor.white:
                return new Color(0.8f, 0.8f, 0.8f);
            case BubbleColor.violet:
                return new Color(0.4666667f, 0.3333333f, 0.8f);
            default:
                return Color.white;
        }
    }
}
