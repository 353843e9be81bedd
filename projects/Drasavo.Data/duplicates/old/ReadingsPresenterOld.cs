/*
 * Maps weather readings to translucent SkiaSharp colours for rain, swell height and temperature.
 * Rain is scaled and sorted into eleven blue bands whose edges double each step. Swell and
 * temperature are first converted to other units, rounded to a whole number and looked up in a
 * table. Each table is built on its method's first call and then kept in a field for later calls.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;

namespace old
{
    public class ReadingsPresenterOld
    {
        private SKColor cBlueT = FromArgb(0, 255,255,255);
        /// <summary>
        /// Rain palette from pale to deep blue: the first eight colours use alpha 150 and the last
        /// three use 200, so heavy rain draws more opaque.
        /// </summary>
        private SKColor cBlue1 = FromArgb(150, 230, 240, 255);
        private SKColor cBlue2 = FromArgb(150, 204, 224, 255);
        private SKColor cBlue3 = FromArgb(150, 179, 209, 255);
        private SKColor cBlue4 = FromArgb(150, 153, 194, 255);
        private SKColor cBlue5 = FromArgb(150, 128, 179, 255);
        private SKColor cBlue6 = FromArgb(150, 102, 163, 255);
        private SKColor cBlue7 = FromArgb(150, 77, 148, 255);
        private SKColor cBlue8 = FromArgb(150, 51, 133, 255);
        private SKColor cBlue9 = FromArgb(200, 26, 117, 255);
        private SKColor cBlue10 = FromArgb(200, 0, 102, 255);
        private SKColor cBlue11 = FromArgb(200, 0, 64, 255);




        /// <summary>
        /// Takes alpha first but passes it last, because the SKColor constructor expects red,
        /// green, blue, then alpha.
        /// </summary>
        public static SKColor FromArgb(byte alpha, byte red, byte green, byte blue)
        {
            return new SKColor(red, green, blue,alpha);
        }
        /// <summary>
        /// Picks a colour by walking a chain of bands rather than looking one up in a table. The
        /// result depends only on the scaled value, never on earlier calls.
        /// </summary>
        public SKColor GetRainColour(double rainValue)
        {
            // Scaling lets the band edges be written as small decimals; for example, 0.00003
            // becomes 3.0, which lies between 1.6 and 3.2 and gets cBlue6.
            double multiplyer = 100000.0;
            rainValue *= multiplyer;
            SKColor colour = SKColors.Transparent;

            // Zero, negative and NaN readings all fail this test and return transparent.
            if (rainValue > 0)
            {
                
                // Edges double from 0.1 up to 51.2, and anything above 51.2 takes cBlue11. Each
                // later lower-bound check is already implied by the branch before it.
                if (rainValue <= 0.1)
                {
                    colour = cBlue1;
                }
                else if (rainValue > 0.1 && rainValue <= 0.2)
                {
                    colour = cBlue2;
                }
                else if (rainValue > 0.2 && rainValue <= 0.4)
                {
                    colour = cBlue3;
                }
                else if (rainValue > 0.4 && rainValue <= 0.8)
                {
                    colour = cBlue4;
                }
                else if (rainValue > 0.8 && rainValue <= 1.6)
                {
                    colour = cBlue5;
                }
                else if (rainValue > 1.6 && rainValue <= 3.2)
                {
                    colour = cBlue6;
                }
                else if (rainValue > 3.2 && rainValue <= 6.4)
                {
                    colour = cBlue7;
                }
                else if (rainValue > 6.4 && rainValue <= 12.8)
                {
                    colour = cBlue8;
                }
                else if (rainValue > 12.8 && rainValue <= 25.6)
                {
                    colour = cBlue9;
                }
                else if (rainValue > 25.6 && rainValue <= 51.2)
                {
                    colour = cBlue10;
                }
                else if (rainValue > 51.2)
                {
                    colour = cBlue11;
                }
            }
            return colour;
        }

        /// <summary>
        /// Keyed by whole feet from 1 to 74 and filled on the first call to GetSwellColour.
        /// </summary>
        private Dictionary<int, SKColor> swellColourDictionary;
        /// <summary>
        /// Converts metres to feet, rounds to the nearest foot and reads the colour from the lazily
        /// built table.
        /// </summary>
        public SKColor GetSwellColour(double readingValue)
        {
            byte alpha = 150;
            // convert metres to feet
            readingValue = readingValue / .3048;
            SKColor colour = SKColors.Transparent;
            if (swellColourDictionary == null)
            {
                swellColourDictionary = new Dictionary<int, SKColor>();
                // Keys run from 1 to 74. The loop reuses the local colour, so after the fill it
                // holds the colour of the last key.
                for (int i = 1; i < 75; i++)
                {
                    // Only key 1 falls in this first band.
                    if (i <= 1)
                    {
                        colour = FromArgb(alpha,0, 0, 200);
                    }
                    else if (i > 1 && i <= 5)
                    {
                        colour = FromArgb(alpha,0, 100, 255);
                    }
                    else if (i > 5 && i <= 7)
                    {
                        colour = FromArgb(alpha,0, 200, 255);
                    }
                    else if (i > 7 && i <= 9)
                    {
                        colour = FromArgb(alpha,0, 255, 150);
                    }
                    else if (i > 9 && i <= 12)
                    {
                        colour = FromArgb(alpha,50, 255, 0);
                    }
                    else if (i > 12 && i <= 16)
                    {
                        colour = FromArgb(alpha,200, 255, 0);
                    }
                    else if (i > 16 && i <= 20)
                    {
                        colour = FromArgb(alpha,255, 175, 0);
                    }
                    else if (i > 20 && i <= 30)
                    {
                        colour = FromArgb(alpha,255, 75, 0);
                    }
                    else if (i > 30 && i <= 40)
                    {
                        colour = FromArgb(alpha,200, 30, 30);
                    }
                    else if (i > 40 && i <= 75)
                    {
                        // Keys 41 to 74 all map to black.
                        colour = FromArgb(alpha,0, 0, 0);
                    }                 
                    swellColourDictionary.Add(i, colour);
                }
            }
            if (readingValue > 0)
            {
                // Math.Round rounds halves to even by default; for example, 2.0 m is about 6.56
                // ft, which rounds to 7 and gets (0, 200, 255).
                var index = (int)Math.Round(readingValue);
                // When the key is missing, such as 0 or 75 and above, TryGetValue sets colour to
                // the default SKColor, with every component zero.
                swellColourDictionary.TryGetValue((int)index, out colour);
            }
            return colour;

            
        }

        /// <summary>
        /// Keyed by whole degrees Celsius from -49 to 50 and filled on the first call to
        /// GetTemperatureColour.
        /// </summary>
        private Dictionary<int, SKColor> temperatureDictionary;
        /// <summary>
        /// Converts kelvins to Celsius, rounds the result and looks it up. Values that round
        /// outside the table are clamped to a colour at one end of the scale.
        /// </summary>
        public SKColor GetTemperatureColour(double readingValue)
        {
            byte alpha = 200;
            // convert kelvins to celcius
            readingValue -= 273;
            // The offset is 273 rather than 273.15, so 273.15 K becomes 0.15 and rounds to key 0.
            SKColor colour = SKColors.Transparent;
            if (temperatureDictionary == null)
            {
                temperatureDictionary = new Dictionary<int, SKColor>();
                // The lowest key is -49, so a rounded -50 misses the table and falls through to
                // the cold fallback below.
                for (int i = -49; i <= 50; i++)
                {
                    // The outer tests split the keys into 35 cold, 30 mild and 35 warm ones. The
                    // inner tests then pick bands three to five degrees wide.
                    if (i > -50 && i <= -15)
                    {
                        if (i > -50 && i <= -45)
                            colour = FromArgb(alpha, 39, 60, 140);
                        else if (i > -45 && i <= -40)
                            colour = FromArgb(alpha, 38, 70, 150);
                        else if (i > -40 && i <= -36)
                            colour = FromArgb(alpha, 35, 80, 160);
                        else if (i > -36 && i <= -32)
                            colour = FromArgb(alpha, 31, 90, 170);
                        else if (i > -32 && i <= -28)
                            colour = FromArgb(alpha, 26, 100, 180);
                        else if (i > -28 && i <= -24)
                            colour = FromArgb(alpha, 19, 110, 200);
                        else if (i > -24 && i <= -21)
                            colour = FromArgb(alpha, 12, 120, 225);
                        else if (i > -21 && i <= -18)
                            colour = FromArgb(alpha, 3, 130, 230);
                        else if (i > -18 && i <= -15)
                            colour = FromArgb(alpha, 0, 145, 240);
                    }
                    else if (i > -15 && i <= 15)
                    {
                        if (i > -15 && i <= -12)
                            colour = FromArgb(alpha, 0, 158, 225);
                        else if (i > -12 && i <= -9)
                            colour = FromArgb(alpha, 0, 160, 220);
                        else if (i > -9 && i <= -6)
                            colour = FromArgb(alpha, 0, 178, 215);
                        else if (i > -6 && i <= -3)
                            colour = FromArgb(alpha, 0, 190, 210);
                        else if (i > -3 && i <= 0)
                            colour = FromArgb(alpha, 40, 200, 200);
                        else if (i > 0 && i <= 3)
                            colour = FromArgb(alpha, 120, 210, 170);
                        else if (i > 3 && i <= 6)
                            colour = FromArgb(alpha, 140, 220, 120);
                        else if (i > 6 && i <= 9)
                            colour = FromArgb(alpha, 160, 235, 95);
                        else if (i > 9 && i <= 12)
                            colour = FromArgb(alpha, 200, 245, 80);
                        else if (i > 12 && i <= 15)
                            colour = FromArgb(alpha, 243, 251, 2);
                    }
                    else if (i > 15 && i <= 50)
                    {
                        if (i > 15 && i <= 18)
                            colour = FromArgb(alpha, 255, 237, 0);
                        else if (i > 18 && i <= 21)
                            colour = FromArgb(alpha, 255, 221, 0);
                        else if (i > 21 && i <= 24)
                            colour = FromArgb(alpha, 255, 201, 0);
                        else if (i > 24 && i <= 28)
                            colour = FromArgb(alpha, 255, 171, 0);
                        else if (i > 28 && i <= 32)
                            colour = FromArgb(alpha, 255, 129, 0);
                        else if (i > 32 && i <= 36)
                            colour = FromArgb(alpha, 241, 120, 12);
                        else if (i > 36 && i <= 40)
                            colour = FromArgb(alpha, 226, 106, 35);
                        else if (i > 40 && i <= 45)
                            colour = FromArgb(alpha, 213, 69, 60);
                        else if (i > 45 && i <= 50)
                            colour = FromArgb(alpha, 181, 60, 89);
                    }

                    temperatureDictionary.Add(i, colour);
                }
            }
            if (readingValue > -999)
            {
                // For example, 300 K becomes 27, which lies between 24 and 28 and gets (255, 171,
                // 0).
                var index = (int)Math.Round(readingValue);
                if(!temperatureDictionary.TryGetValue((int)index, out colour))
                {
                    // Values above 50 get a separate hot colour. Values below the table reuse the
                    // coldest band's colour.
                    if(readingValue > 50)
                    {
                        colour = FromArgb(alpha, 150, 50, 110);
                    }
                    else
                    {
                        colour = FromArgb(alpha, 39, 60, 140);
                    }
                }
            }
            return colour;
        }

    }
}
