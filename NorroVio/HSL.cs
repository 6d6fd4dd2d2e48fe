/*
 * Converts a Color to hue, saturation and lightness, each scaled to 0–1, and back again. The
 * constructor reads the three components from the Color, and RGBColor rebuilds an RGB color from
 * the current fields. ModifyBrightness joins the two by scaling the lightness in between.
 */
namespace NorroVio
{
    using System;
    using System.Drawing;
    using System.Linq;

    public class HSL
    {
        public Color RGBColor
        {
            get
            {
                double r = 0;
                double g = 0;
                double b = 0;
                if (0 != this.Light)
                {
                    if (0 == this.Sat)
                    {
                        r = this.Light;
                        g = this.Light;
                        b = this.Light;
                    }
                    else
                    {
                        double max;

                        if (this.Light <= 0.5)
                        {
                            // max and min are the brightest and darkest channel levels; each
                            // channel lies between them according to its hue.
                            max = this.Light * (1d + this.Sat);
                        }
                        else
                        {
                            max = this.Light + this.Sat - this.Light * this.Sat;
                        }
                        
                        double min = 2 * this.Light - max;

                        // Red, green and blue read the hue shifted by +1/3, 0 and -1/3, wrapped
                        // into 0–1. Example: pure red (Hue 0, Sat 1, Light 0.5) gives max 1, min 0
                        // and channel hues 1/3, 0 and 2/3. These land in the max, rising and min
                        // bands, so the result is 255,0,0.
                        double[] channelHue = new double[] { Hue + 1d / 3, Hue, Hue - 1d / 3 };
                        double[] rgb = new double[] { 0, 0, 0 };

                        for (int i = 0; i < 3; i++)
                        {
                            if (channelHue[i] < 0)
                                channelHue[i] += 1  ;
                            if (channelHue[i] > 1)
                                channelHue[i] -= 1;

                            if (6 * channelHue[i] < 1)
                                rgb[i] = min + (max - min) * channelHue[i] * 6;
                            else if (2 * channelHue[i] < 1)
                                rgb[i] = max;
                            else if (3 * channelHue[i] < 2)
                                rgb[i] = min + (max - min) * (2d / 3 - channelHue[i]) * 6;
                            else
                                rgb[i] = min;
                        }
                        r = rgb[0];
                        g = rgb[1];
                        b = rgb[2];
                    }
                }
                // Each channel is capped at 255, so lightness pushed above 1 saturates the
                // channels instead of making FromArgb throw.
                return Color.FromArgb(Math.Min(255, (int)(r * 255)), Math.Min(255, (int)(g * 255)), Math.Min(255, (int)(b * 255)));
            }

        }

        public double Hue;
        public double Sat;
        public double Light;
        public HSL(Color pColor)
        {
            this.Hue = pColor.GetHue() / 360.0;
            this.Sat = pColor.GetSaturation();
            this.Light = pColor.GetBrightness();
        }

        public static Color ModifyBrightness(Color color, double Change)
        {
            HSL dstCol = new HSL(color);
            // Change multiplies the lightness: values above 1 brighten, values below 1 darken, and
            // 0.5 halves it.
            dstCol.Light *= Change;
            return dstCol.RGBColor;
        }
    }
}
