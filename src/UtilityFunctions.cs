/*
 * Small static helpers: a random opaque colour, a 2D segment intersection test with a 3D wrapper
 * that works in the XY plane, and helpers that tint, show or hide arrays of ImageAnimator objects.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public static class UtilityFunctions
{
    #region Intersect
    /// <summary>
    /// Each channel is drawn independently from 0 to 1; the three-argument Color constructor sets
    /// alpha to 1.
    /// </summary>
    public static Color RandomColor()
    {
        return new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
    }

    /// <summary>
    /// Tests finite segments P1P2 and P3P4: first rejects when their bounding boxes do not overlap,
    /// then checks that the crossing lies within both segments, then computes the point.
    /// </summary>
    public static bool LineIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, out Vector2 intersection)
    {
        intersection = new Vector2();

        float xD1, yD1, xD2, yD2, xD3, yD3;
        float dot, deg;
        float div;
        float minX1, minX2, minY1, minY2, tempVal;
        // 如果线段AB的X坐标小于CD中的X坐标，则线段AB不相交

        // 判断P1P2和P3P4两条线段是否相交
        // Determination of boxing
        xD1 = p2.x - p1.x;
        xD2 = p3.x - p4.x;

        // minX1 receives the smaller and minX2 the larger x of P1P2; the y block below does the
        // same.
        if (xD1 < 0)
        {
            minX1 = p2.x;
            minX2 = p1.x;
        }
        else
        {
            minX2 = p2.x;
            minX1 = p1.x;
        }
        // The sign of xD2 tells which of p3 and p4 has the larger x; segments that only touch at
        // an end still pass.
        if (xD2 > 0)
        {
            if (minX2 < p4.x || p3.x < minX1)
            {
                return false;
            }
        }
        else
        {
            if (minX2 < p3.x || p4.x < minX1)
            {
                return false;
            }
        }
        yD1 = p2.y - p1.y;
        yD2 = p3.y - p4.y;

        if (yD1 < 0)
        {
            minY1 = p2.y;
            minY2 = p1.y;
        }
        else
        {
            minY2 = p2.y;
            minY1 = p1.y;
        }
        if (yD2 > 0)
        {
            if (minY2 < p4.y || p3.y < minY1)
            {
                return false;
            }
        }
        else
        {
            if (minY2 < p3.y || p4.y < minY1)
            {
                return false;
            }
        }

        //线段P1P2和P3P4确实在不同的方向上不相交
        xD3 = p1.x - p3.x;
        yD3 = p1.y - p3.y;
        // dot divided by div is the crossing's position along P1P2, from 0 at p1 to 1 at p2;
        // comparing against div with its sign avoids dividing before the range test.
        dot = yD2 * xD3 - xD2 * yD3;
        div = yD1 * xD2 - xD1 * yD2;
        if (div > 0)
        {
            if (dot < 0 || dot > div)
            {
                return false;
            }
        }
        else
        {
            if (dot > 0 || dot < div)
            {
                return false;
            }
        }

        //线段P1P2和P3P4确实在不同的方向上不相交
        deg = xD1 * yD3 - yD1 * xD3;
        // deg divided by div is the same position along P3P4, also limited to 0 through 1.
        if (div > 0)
        {
            if (deg < 0 || deg > div)
            {
                return false;
            }
        }
        else
        {
            if (deg > 0 || deg < div)
            {
                return false;
            }
        }

        // Parallel or collinear segments give div 0 and are reported as not intersecting.
        if (div == 0)
        {
            return false;
        }

        // For P1 (0,0), P2 (2,2), P3 (0,2), P4 (2,0): dot is -4, div is -8, so x = 0 + (-4*2)/(-8)
        // = 1 and y = 1.
        tempVal = dot * xD1;
        intersection.x = p1.x + tempVal / div;
        tempVal = dot * yD1;
        intersection.y = p1.y + tempVal / div;

        return true;
    }

    /// <summary>
    /// Only x and y of the four points are used; the result takes its z from ps1.
    /// </summary>
    public static bool LineIntersectionPoint3D(Vector3 ps1, Vector3 pe1, Vector3 ps2, Vector3 pe2, out Vector3 intersection)
    {
        Vector2 ps1V2 = new Vector2(ps1.x, ps1.y), pe1V2 = new Vector2(pe1.x, pe1.y);
        Vector2 ps2V2 = new Vector2(ps2.x, ps2.y), pe2V2 = new Vector2(pe2.x, pe2.y);
        Vector2 interV2;
        if (LineIntersection(ps1V2, pe1V2, ps2V2, pe2V2, out interV2))
        {
            intersection = new Vector3(interV2.x, interV2.y, ps1.z);
            return true;
        }
        intersection = new Vector3();
        return false;
    }
    #endregion

    #region function of images effect
    public static void SetImageAnimatorsColor(ImageAnimator[] imgAnimatorArray, Color color)
    {
        foreach(var imgAni in imgAnimatorArray)
        {
            // Each animator's object must carry an Image component for the colour to be set.
            imgAni.GetComponent<Image>().color = color;
        }
    }

    public static void ShowImagesEffect(ImageAnimator[] imageEffectArray, bool bEnable)
    {
        foreach (ImageAnimator imgAni in imageEffectArray)
            ShowImageEffect(imgAni, bEnable);
    }

    /// <summary>
    /// Activates or deactivates the animator's object, and calls Play(0) only when enabling.
    /// </summary>
    public static void ShowImageEffect(ImageAnimator imageEffect, bool bEnable)
    {
        imageEffect.gameObject.SetActive(bEnable);
        if (bEnable)
            imageEffect.Play(0);
    }
    #endregion
}
