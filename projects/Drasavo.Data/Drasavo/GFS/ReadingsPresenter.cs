/*
 * Turns a reading into a translucent colour for rain, swell, temperature or wind; each method has
 * the OnGetColour shape, so it can serve as ReadingsInterpolator.GetColour. Rain walks a fixed
 * chain of doubling thresholds. Swell, temperature and wind each build an integer-keyed table on
 * their first call, keep it in an instance field, and afterwards only round the scaled reading to
 * a key. Readings that are NaN, not positive or have no matching key give a transparent colour;
 * temperature readings outside its table instead take an edge colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

namespace Drasavo.GFS;

public class ReadingsPresenter
{
    /// <summary>
    /// Rain palette in red, green, blue, alpha order; alpha rises from 0 to 200 as the blue
    /// deepens, so light rain is faint.
    /// </summary>
    private readonly SKColor cBlue0 = new SKColor(230, 240, 255, 0);
    private readonly SKColor cBlue1 = new SKColor(230, 240, 255, 45);
    private readonly SKColor cBlue10 = new SKColor(23, 81, 255, 200);
    private readonly SKColor cBlue11 = new SKColor(0, 64, 255, 200);
    private readonly SKColor cBlue2 = new SKColor(207, 222, 255, 65);
    private readonly SKColor cBlue3 = new SKColor(184, 204, 255, 80);
    private readonly SKColor cBlue4 = new SKColor(161, 187, 255, 95);
    private readonly SKColor cBlue5 = new SKColor(138, 169, 255, 110);
    private readonly SKColor cBlue6 = new SKColor(115, 152, 255, 125);
    private readonly SKColor cBlue7 = new SKColor(92, 134, 255, 140);
    private readonly SKColor cBlue8 = new SKColor(69, 116, 255, 155);
    private readonly SKColor cBlue9 = new SKColor(46, 99, 255, 170);

    /// <summary>
    /// Scales by 100000, and each band then doubles the previous bound. Example: 0.00002 becomes
    /// 2.0, which falls between 1.6 and 3.2, giving cBlue6. Zero, negative and NaN values stay
    /// transparent, and scaled values up to 0.001 get cBlue0, whose alpha is 0.
    /// </summary>
    public SKColor GetRainColour(double rainValue)
    {
        double precision = 100000;

        rainValue *= precision;
        var c = SKColors.Transparent;

        if (rainValue > 0)
        {
            if (rainValue <= 0.001)
                c = cBlue0;
            else if (rainValue > 0.001 && rainValue <= 0.1)
                c = cBlue1;
            else if (rainValue > 0.1 && rainValue <= 0.2)
                c = cBlue2;
            else if (rainValue > 0.2 && rainValue <= 0.4)
                c = cBlue3;
            else if (rainValue > 0.4 && rainValue <= 0.8)
                c = cBlue4;
            else if (rainValue > 0.8 && rainValue <= 1.6)
                c = cBlue5;
            else if (rainValue > 1.6 && rainValue <= 3.2)
                c = cBlue6;
            else if (rainValue > 3.2 && rainValue <= 6.4)
                c = cBlue7;
            else if (rainValue > 6.4 && rainValue <= 12.8)
                c = cBlue8;
            else if (rainValue > 12.8 && rainValue <= 25.6)
                c = cBlue9;
            else if (rainValue > 25.6 && rainValue <= 51.2)
                c = cBlue10;
            else if (rainValue > 51.2) c = cBlue11;
        }

        return c;
    }

    /// <summary>
    /// Built on the first GetSwellColour call and reused by later calls.
    /// </summary>
    private Dictionary<int, SKColor>? swellColourDictionary;

    public SKColor GetSwellColour(double readingValue)
    {
        byte alpha = 200;
        readingValue /= 0.3048;

        SKColor c = SKColors.Transparent;

        // Parsed on every call, but only read while the dictionary is being built.
        var colours = new List<string>
            {
                "#2BCDFF",
                "#3694FF",
                "#4361EE",
                "#3F37C9",
                "#520EBF",
                "#7209B7",
                "#9410AB",
                "#B5179E",
                "#D61E92",
                "#F72585",
                "#F77225",
                "#FFA024",
                "#FFC830"
            }.Select(color => SKColor.Parse(color).WithAlpha(alpha))
            .ToList();

        if (swellColourDictionary == null)
        {
            swellColourDictionary = new Dictionary<int, SKColor>();

            // Keys run from 1 to 74: 41 to 50 take the tenth colour and 51 to 74 the eleventh.
            for (int i = 1; i < 75; i++)
            {
                if (i <= 1)
                    c = colours[0];
                else if (i > 1 && i <= 5)
                    c = colours[1];
                else if (i > 5 && i <= 7)
                    c = colours[2];
                else if (i > 7 && i <= 9)
                    c = colours[3];
                else if (i > 9 && i <= 12)
                    c = colours[4];
                else if (i > 12 && i <= 16)
                    c = colours[5];
                else if (i > 16 && i <= 20)
                    c = colours[6];
                else if (i > 20 && i <= 30)
                    c = colours[7];
                else if (i > 30 && i <= 40)
                    c = colours[8];
                else if (i > 40 && i <= 50)
                    c = colours[9];
                else if (i > 40 && i <= 75)
                    c = colours[10];
                else if (i > 75)
                    c = colours[11];

                swellColourDictionary.Add(i, c);
            }
        }

        if (readingValue > 0)
        {
            // Math.Round rounds halves to even. A scaled value that rounds to 0 or to 75 or more
            // misses the table, and TryGetValue then sets c to default, which is fully
            // transparent. Example: 1.2 / 0.3048 is about 3.94, which is key 4, the second colour.
            var index = (int)Math.Round(readingValue);
            swellColourDictionary.TryGetValue(index, out c);
        }

        return c;
    }


    private Dictionary<int, SKColor>? temperatureDictionary;

    public SKColor GetTemperatureColour(double readingValue)
    {
        byte alpha = 200;
        // Lowered by 273 so the table keys -49 to 50 apply; example: 293.4 becomes 20.4, which is
        // key 20, colour (255, 221, 0).
        readingValue -= 273;

        SKColor c = new SKColor(255, 255, 255, 0);

        if (temperatureDictionary == null)
        {
            temperatureDictionary = new Dictionary<int, SKColor>();

            // Every key from -49 to 50 falls in one of the three nested bands, so each entry gets
            // a band colour rather than the starting transparent white.
            for (int i = -49; i <= 50; i++)
            {
                if (i > -50 && i <= -15)
                {
                    if (i > -50 && i <= -45)
                        c = new SKColor(39, 60, 140, alpha);
                    else if (i > -45 && i <= -40)
                        c = new SKColor(38, 70, 150, alpha);
                    else if (i > -40 && i <= -36)
                        c = new SKColor(35, 80, 160, alpha);
                    else if (i > -36 && i <= -32)
                        c = new SKColor(31, 90, 170, alpha);
                    else if (i > -32 && i <= -28)
                        c = new SKColor(26, 100, 180, alpha);
                    else if (i > -28 && i <= -24)
                        c = new SKColor(19, 110, 200, alpha);
                    else if (i > -24 && i <= -21)
                        c = new SKColor(12, 120, 225, alpha);
                    else if (i > -21 && i <= -18)
                        c = new SKColor(3, 130, 230, alpha);
                    else if (i > -18 && i <= -15) c = new SKColor(0, 145, 240, alpha);
                }
                else
                {
                    if (i > -15 && i <= 15)
                    {
                        if (i > -15 && i <= -12)
                            c = new SKColor(0, 158, 225, alpha);
                        else if (i > -12 && i <= -9)
                            c = new SKColor(0, 160, 220, alpha);
                        else if (i > -9 && i <= -6)
                            c = new SKColor(0, 178, 215, alpha);
                        else if (i > -6 && i <= -3)
                            c = new SKColor(0, 190, 210, alpha);
                        else if (i > -3 && i <= 0)
                            c = new SKColor(40, 200, 200, alpha);
                        else if (i > 0 && i <= 3)
                            c = new SKColor(120, 210, 170, alpha);
                        else if (i > 3 && i <= 6)
                            c = new SKColor(140, 220, 120, alpha);
                        else if (i > 6 && i <= 9)
                            c = new SKColor(160, 235, 95, alpha);
                        else if (i > 9 && i <= 12)
                            c = new SKColor(200, 245, 80, alpha);
                        else if (i > 12 && i <= 15) c = new SKColor(243, 251, 2, alpha);
                    }
                    else
                    {
                        if (i > 15 && i <= 50)
                        {
                            if (i > 15 && i <= 18)
                                c = new SKColor(255, 237, 0, alpha);
                            else if (i > 18 && i <= 21)
                                c = new SKColor(255, 221, 0, alpha);
                            else if (i > 21 && i <= 24)
                                c = new SKColor(255, 201, 0, alpha);
                            else if (i > 24 && i <= 28)
                                c = new SKColor(255, 171, 0, alpha);
                            else if (i > 28 && i <= 32)
                                c = new SKColor(255, 129, 0, alpha);
                            else if (i > 32 && i <= 36)
                                c = new SKColor(241, 120, 12, alpha);
                            else if (i > 36 && i <= 40)
                                c = new SKColor(226, 106, 35, alpha);
                            else if (i > 40 && i <= 45)
                                c = new SKColor(213, 69, 60, alpha);
                            else if (i > 45 && i <= 50) c = new SKColor(181, 60, 89, alpha);
                        }
                    }
                }

                temperatureDictionary.Add(i, c);
            }
        }

        // NaN fails this check and returns the transparent white set above.
        if (readingValue > -999)
        {
            var index = (int)Math.Round(readingValue);

            // A rounded value outside -49 to 50 takes an edge colour: above 50 it gets (150, 50,
            // 110); otherwise it gets the colour of keys -49 to -45, so -49.6 rounds to -50 and
            // takes (39, 60, 140).
            if (!temperatureDictionary.TryGetValue(index, out c))
            {
                if (readingValue > 50)
                    c = new SKColor(150, 50, 110, alpha);
                else
                    c = new SKColor(39, 60, 140, alpha);
            }
        }

        return c;
    }

    private Dictionary<int, SKColor>? windColourDictionary;

    public SKColor GetWindColour(double readingValue)
    {
        byte alpha = 200;
        SKColor c = SKColors.Transparent;

        if (windColourDictionary == null)
        {
            windColourDictionary = new Dictionary<int, SKColor>();

            // Parsed only when the table is first built; the first two entries are the same, and
            // so are the last three.
            var colours = new List<string>
                {
                    "#4c257e",
                    "#4c257e",
                    "#574fe2",
                    "#21a7c3",
                    "#14f2c3",
                    "#fdffc6",
                    "#ffcaa2",
                    "#ff9999",
                    "#da3b6e",
                    "#da3b6e",
                    "#da3b6e"
                }.Select(color => SKColor.Parse(color).WithAlpha(alpha))
                .ToList();

            // Keys 1 to 79 in bands of five: 1 to 5 take the second colour, 36 to 40 the ninth,
            // and 41 to 79 the tenth.
            for (int i = 1; i < 80; i++)
            {
                if (i <= 0)
                    c = colours[0];
                else if (i <= 5)
                    c = colours[1];
                else if (i <= 10)
                    c = colours[2];
                else if (i <= 15)
                    c = colours[3];
                else if (i <= 20)
                    c = colours[4];
                else if (i <= 25)
                    c = colours[5];
                else if (i <= 30)
                    c = colours[6];
                else if (i <= 35)
                    c = colours[7];
                else if (i <= 40)
                    c = colours[8];
                else
                    c = colours[9];

                windColourDictionary.Add(i, c);
            }
        }

        // Example: 12.6 rounds to 13 and takes the fourth colour. Readings at or below 0, NaN, or
        // values that round to 0 or to 80 and above come back transparent.
        if (readingValue > 0)
        {
            var index = (int)Math.Round(readingValue);
            windColourDictionary.TryGetValue(index, out c);
        }

        return c;
    }
}
