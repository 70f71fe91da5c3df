/*
 * Picks display colours for the program. GetNextColor draws from a fixed palette and favours the
 * entries used least so far. GetNextRandomColor picks any known system colour. The palette entries
 * are shared mutable state: each GetNextColor call that finds a candidate raises that entry's
 * usage count, so successive calls cycle through the whole palette before any colour repeats.
 */
using System;
using System.Collections.Generic;
using Avalonia.Media;

namespace SyvaRa;

public static class RandomColors
{
    public static Color GetNextColor()
    {
        // The minimum starts at 10, so an entry whose count is 10 or more never lowers it; with
        // counts {3, 5, 3} the minimum ends at 3.
        var min = 10;
        foreach (var color in Colors)
        {
            if (color.CountUsing < min)
            {
                min = color.CountUsing;
            }
        }


        // The candidates are every entry tied at the minimum; with counts {3, 5, 3} both entries
        // at 3 qualify, and one is chosen at random.
        var list = new List<ColorWithCountUsing>();
        foreach (var color in Colors)
        {
            if (color.CountUsing <= min)
            {
                list.Add(color);
            }
        }

        var rnd = new Random();
        if (list.Count > 0)
        {
            var value = rnd.Next(list.Count);
            list[value].CountUsing++;
            return list[value].Color;
        }

        // Reached only once every count is above 10. The entry is then chosen uniformly, and its
        // count is left unchanged.
        return Colors[rnd.Next(Colors.Count)].Color;
    }

    public class ColorWithCountUsing
    {
        public readonly Color Color;
        public int CountUsing;

        public ColorWithCountUsing(Color color, int countUsing)
        {
            Color = color;
            CountUsing = countUsing;
        }
    }

    public static List<ColorWithCountUsing> Colors = new()
    {
        new ColorWithCountUsing(Color.Parse("#b00020"), 0),
        new ColorWithCountUsing(Color.Parse("#e054b8"), 0),
        new ColorWithCountUsing(Color.Parse("#309054"), 0),
        new ColorWithCountUsing(Color.Parse("#008fff"), 0),
        new ColorWithCountUsing(Color.Parse("#ff5436"), 0),
        new ColorWithCountUsing(Color.Parse("#6200ee"), 0),
        new ColorWithCountUsing(Color.Parse("#e39801"), 0),
        new ColorWithCountUsing(Color.Parse("#692FFF"), 0),
        new ColorWithCountUsing(Color.Parse("#C146FE"), 0),
        new ColorWithCountUsing(Color.Parse("#C53C3C"), 0),
        new ColorWithCountUsing(Color.Parse("#F1DD0F"), 0),
        new ColorWithCountUsing(Color.Parse("#bb86fc"), 0),
        new ColorWithCountUsing(Color.Parse("#a5c53c"), 0),
        new ColorWithCountUsing(Color.Parse("#8eaf20"), 0)
    };

    public static Color GetNextRandomColor()
    {
        var rnd = new Random();
        // Every KnownColor value is a candidate. The channels are copied one to one into an
        // Avalonia colour, and the palette counts are not touched.
        var names = (System.Drawing.KnownColor[])Enum.GetValues(typeof(System.Drawing.KnownColor));
        var drawColor = System.Drawing.Color.FromKnownColor(names[rnd.Next(names.Length)]);
        return new Color(drawColor.A, drawColor.R, drawColor.G, drawColor.B);
    }
}
