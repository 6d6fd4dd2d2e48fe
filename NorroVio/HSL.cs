namespace NorroVio
{
    using System;
    using System.Drawing;
    using System.Linq;

    /// <summary>
    /// Hue, saturation and lightness all in 0..1; built from System.Drawing's hue (degrees, divided
    /// by 360), saturation and brightness.
    /// </summary>
    public class HSL
    {
        public Color RGBColor
        {
            get
            {
                double r = 0;
                double g = 0;
                double b = 0;
                // Zero lightness yields black regardless of hue and saturation.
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
                        double input;

                        if (this.Light <= 0.5)
                        {
                            input = this.Light * (1d + this.Sat);
                        }
                        else
                        {
                            input = this.Light + this.Sat - this.Light * this.Sat;
                        }
                        
                        double input2 = 2 * this.Light - input;

                        // Red, green and blue sample the hue shifted by +1/3, 0 and -1/3, wrapped
                        // into 0..1 below.
                        double[] t3 = new double[] { Hue + 0.3333333333333333d, Hue, Hue - 0.3333333333333333d };
                        double[] clr = new double[] { 0, 0, 0 };
                        double[] t3rgd = clr;

                        for (int i = 0; i < 3; i++)
                        {
                            if (t3[i] < 0)
                                t3[i] += 1  ;
                            if (t3[i] > 1)
                                t3[i] -= 1;

                            if (6 * t3[i] < 1)
                                t3rgd[i] = input2 + (input - input2) * t3[i] * 6;
                            else if (2 * t3[i] < 1)
                                t3rgd[i] = input;
                            else if (3 * t3[i] < 2)
                                t3rgd[i] = input2 + (input - input2) * (0.6666666666666666d - t3[i]) * 6;
                            else
                                t3rgd[i] = input2;
                        }
                        r = t3rgd[0];
                        g = t3rgd[1];
                        b = t3rgd[2];
                    }
                }
                // Min(255) guards against values above 1, e.g. after ModifyBrightness scales Light
                // by more than 1.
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
            // Change is a factor, e.g. 0.8 darkens by 20%; the result is capped at white by
            // RGBColor.
            dstCol.Light *= Change;
            return dstCol.RGBColor;
        }
    }
}
