/*
 * Holds a color as hue, saturation, brightness and alpha, each in 0..1 with hue as a fraction of a
 * full turn, and converts to and from Unity's RGB Color. FromColor and ToColor map between the two
 * spaces through six 60-degree hue sectors, and Lerp blends two colors in HSB space, going round
 * the hue circle the short way.
 */
using System;
using UnityEngine;

[System.Serializable]
public struct HSBColor
{
    public float h;
    public float s;
    public float b;
    public float a;

    public HSBColor(float h, float s, float b, float a) {
        this.h = h;
        this.s = s;
        this.b = b;
        this.a = a;
    }

    public HSBColor(float h, float s, float b) {
        this.h = h;
        this.s = s;
        this.b = b;
        this.a = 1f;
    }

    public HSBColor(Color col) {
        var temp = FromColor(col);
        h = temp.h;
        s = temp.s;
        b = temp.b;
        a = temp.a;
    }

    public static HSBColor FromColor(Color color) {
        var ret = new HSBColor(0f, 0f, 0f, color.a);

        float r = color.r;
        float g = color.g;
        float b = color.b;

        var max = Mathf.Max(r, Mathf.Max(g, b));

        // Black keeps hue, saturation and brightness at 0 and only alpha is kept; returning here
        // also avoids dividing by max below.
        if (max <= 0) {
            return ret;
        }

        var min = Mathf.Min(r, Mathf.Min(g, b));
        var dif = max - min;

        // E.g. green (0,1,0) takes the g branch: 0*60+120 = 120 degrees, 1/3 after scaling;
        // (1,0,0.5) has red as max with b>g: -0.5*60+360 = 330 degrees, about 0.917.
        if (max > min) {
            if (g == max) {
                ret.h = (b - r) / dif * 60f + 120f;
            } else if (b == max) {
                ret.h = (r - g) / dif * 60f + 240f;
            } else if (b > g) {
                ret.h = (g - b) / dif * 60f + 360f;
            } else {
                ret.h = (g - b) / dif * 60f;
            }
            if (ret.h < 0) {
                ret.h = ret.h + 360f;
            }
        } else {
            // Gray has equal channels, so hue is 0 and saturation works out to 0.
            ret.h = 0;
        }

        ret.h *= 1f / 360f;
        ret.s = (dif / max) * 1f;
        ret.b = max;

        return ret;
    }

    public static Color ToColor(HSBColor hsbColor) {
        float r = hsbColor.b;
        float g = hsbColor.b;
        float b = hsbColor.b;

        // With zero saturation all channels equal the brightness, giving a gray.
        if (hsbColor.s != 0) {
            var max = hsbColor.b;
            var dif = hsbColor.b * hsbColor.s;
            var min = hsbColor.b - dif;

            var h = hsbColor.h * 360f;

            // E.g. h 0.5, s 1, b 1: max 1, min 0, h 180 falls in the fourth sector, so r = 0, g =
            // 60/60 = 1, b = 1, which is cyan.
            if (h < 60f) {
                r = max;
                g = h * dif / 60f + min;
                b = min;
            } else if (h < 120f) {
                r = -(h - 120f) * dif / 60f + min;
                g = max;
                b = min;
            } else if (h < 180f) {
                r = min;
                g = max;
                b = (h - 120f) * dif / 60f + min;
            } else if (h < 240f) {
                r = min;
                g = -(h - 240f) * dif / 60f + min;
                b = max;
            } else if (h < 300f) {
                r = (h - 240f) * dif / 60f + min;
                g = min;
                b = max;
            } else if (h <= 360f) {
                r = max;
                g = min;
                b = -(h - 360f) * dif / 60f + min;
            } else {
                r = 0;
                g = 0;
                b = 0;
            }
        }

        return new Color(Mathf.Clamp01(r), Mathf.Clamp01(g), Mathf.Clamp01(b), hsbColor.a);
    }

    public Color ToColor() {
        return ToColor(this);
    }

    public override string ToString() {
        return "H:" + h + " S:" + s + " B:" + b;
    }

    public static HSBColor Lerp(HSBColor a, HSBColor b, float t) {
        float h, s;

        //check special case where a or b is 0 in brightness (black)
        if (a.b == 0) {
            h = b.h;
            s = b.s;
        } else if (b.b == 0) {
            h = a.h;
            s = a.s;
        } else {
            // A gray end has no meaningful hue, so only the saturated end's hue is used while
            // saturation still blends.
            if (a.s == 0) {
                h = b.h;
            } else if (b.s == 0) {
                h = a.h;
            } else {
                // keeps the interpolated angle within 0..360
                float circle = Mathf.LerpAngle(a.h * 360f, b.h * 360f, t);
                while (circle < 0) circle += 360f;
                while (circle > 360) circle -= 360f;
                h = circle / 360f;
            }
            s = Mathf.Lerp(a.s, b.s, t);
        }

        return new HSBColor(h,
            s,
            Mathf.Lerp(a.b, b.b, t),
            Mathf.Lerp(a.a, b.a, t));
    }
}
