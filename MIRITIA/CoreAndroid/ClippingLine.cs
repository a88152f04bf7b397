namespace MIRITIA.CoreAndroid
{
    using Android.Graphics;
    using MIRITIA.Core;
    using System;

    /// <summary>
    /// Cohen–Sutherland line clipping, in an int version using Android screen coordinates and a
    /// double version using RectangleD.
    /// </summary>
    public class ClippingLine
    {
        /// <summary>
        /// Outcode bits: a point can have at most one horizontal and one vertical bit, so a corner
        /// region sets two.
        /// </summary>
        private const byte INSIDE = 0; //0000
        private const byte LEFT = 1;   //0001
        private const byte RIGHT = 2;  //0010
        private const byte BOTTOM = 4; //0100
        private const byte TOP = 8;    //1000

        // compute the outcode for point (x, y) code
        private static byte ComputeOutCode(Rect rect, int x, int y)
        {
            byte code = INSIDE;          
            if (x < rect.Left) code |= LEFT;
            else if (x > rect.Right) code |= RIGHT;

            // Screen coordinates grow downward, so y beyond rect.Bottom counts as BOTTOM and y
            // above rect.Top counts as TOP.
            if (y > rect.Bottom) code |= BOTTOM;
            else if (y < rect.Top) code |= TOP;
            return code;
        }

        /// <summary>
        /// Cohen–Sutherland clipping algorithm
        /// </summary>
        /// <param name="rect">area against which to verify the presence of segment</param>
        /// <param name="iX0">segment coordinate start X</param>
        /// <param name="iY0">segment coordinate start Y</param>
        /// <param name="iX1">segment coordinate end X</param>
        /// <param name="iY1">segment coordinate end Y</param>
        /// <returns>true if segment (or part of it) is in area, false if not</returns>
        public static bool Clip(Android.Graphics.Rect rect, ref int iX0, ref int iY0, ref int iX1, ref int iY1)
        {
            // compute outcodes for P0, P1, and whatever point lies outside the clip rectangle
            byte oc0 = ComputeOutCode(rect, iX0, iY0);
            // Points exactly on an edge get code 0 because the comparisons are strict, so edges
            // count as inside.
            byte oc1 = ComputeOutCode(rect, iX1, iY1);
            bool accept = false;

            // Each pass moves one outside endpoint onto a clip edge and recomputes its code, until
            // both codes are 0 or they share a bit.
            while (true)
            {
                if ((oc0 | oc1) == 0)
                {
                    // bitwise OR is 0: both points inside window; trivially accept and exit loop
                    accept = true;
                    break;
                }
                else if ((oc0 & oc1) != 0)
                {
                    // bitwise AND is not 0: both points share an outside zone (LEFT, RIGHT, TOP,
                    // or BOTTOM), so both must be outside window; exit loop (accept is false)
                    break;
                }
                else
                {
                    // failed both tests, so calculate the line segment to clip
                    // from an outside point to an intersection with clip edge
                    float x = 0, y = 0;

                    // At least one endpoint is outside the clip rectangle; pick it.
                    byte outcodeOut = oc0 != 0 ? oc0 : oc1;

                    // Now find the intersection point;
                    // use formulas y = y0 + slope * (x - x0), x = x0 + (1 / slope) * (y - y0)
                    if ((outcodeOut & TOP) != 0)
                    {
                        // point is above the clip rectangle
                        x = iX0 + 1f * (iX1 - iX0) * (rect.Top - iY0) / (iY1 - iY0);
                        // Division by (iY1 - iY0) cannot be by zero here: a TOP code on one end
                        // and no TOP code on the other means the y values differ.
                        y = rect.Top;
                    }
                    else if ((outcodeOut & BOTTOM) != 0)
                    {
                        // point is below the clip rectangle
                        x = iX0 + 1f * (iX1 - iX0) * (rect.Bottom - iY0) / (iY1 - iY0);
                        y = rect.Bottom;
                    }
                    else if ((outcodeOut & RIGHT) != 0)
                    {
                        // point is to the right of clip rectangle
                        y = iY0 + 1f * (iY1 - iY0) * (rect.Right - iX0) / (iX1 - iX0);
                        x = rect.Right;
                    }
                    else if ((outcodeOut & LEFT) != 0)
                    {
                        // point is to the left of clip rectangle
                        y = iY0 + 1f * (iY1 - iY0) * (rect.Left - iX0) / (iX1 - iX0);
                        x = rect.Left;
                    }

                    // Now we move outside point to intersection point to clip
                    // and get ready for next pass.
                    if (outcodeOut == oc0)
                    {
                        // Rounding to int can land the point one pixel off the edge; its code is
                        // recomputed so the next pass handles that.
                        iX0 = (int)Math.Round((double)x);
                        iY0 = (int)Math.Round((double)y);
                        oc0 = ComputeOutCode(rect, iX0, iY0);
                    }
                    else
                    {
                        iX1 = (int)Math.Round((double)x);
                        iY1 = (int)Math.Round((double)y);
                        oc1 = ComputeOutCode(rect, iX1, iY1);
                    }
                }
            }

            // When true, the ref arguments hold the clipped segment; when false, they may already
            // have been partly moved.
            return accept;
        }

        //***
        //*** Versioni double
        //***

        // compute the outcode for point (x, y) code
        private static byte ComputeOutCode(RectangleD rect, double x, double y)
        {
            // Here y grows upward: Y1 is the lower edge (BOTTOM) and Y2 the upper edge (TOP), the
            // reverse of the int version.
            byte code = INSIDE;          
            if (x < rect.X1) code |= LEFT;
            else if (x > rect.X2) code |= RIGHT;

            if (y < rect.Y1) code |= BOTTOM;
            else if (y > rect.Y2) code |= TOP;
            return code;
        }

        /// <summary>
        /// Cohen–Sutherland clipping algorithm
        /// </summary>
        /// <param name="rect">area against which to verify the presence of segment</param>
        /// <param name="dX0">segment coordinate start X</param>
        /// <param name="dY0">segment coordinate start Y</param>
        /// <param name="dX1">segment coordinate end X</param>
        /// <param name="dY1">segment coordinate end Y</param>
        /// <returns>true if segment (or part of it) is in area, false if not</returns>
        public static bool Clip(RectangleD rect, ref double dX0, ref double dY0, ref double dX1, ref double dY1)
        {
            // compute outcodes for P0, P1, and whatever point lies outside the clip rectangle
            byte oc0 = ComputeOutCode(rect, dX0, dY0);
            byte oc1 = ComputeOutCode(rect, dX1, dY1);
            bool accept = false;

            while (true)
            {
                if ((oc0 | oc1) == 0)
                {
                    // bitwise OR is 0: both points inside window; trivially accept and exit loop
                    accept = true;
                    break;
                }
                else if ((oc0 & oc1) != 0)
                {
                    // bitwise AND is not 0: both points share an outside zone (LEFT, RIGHT, TOP,
                    // or BOTTOM), so both must be outside window; exit loop (accept is false)
                    break;
                }
                else
                {
                    // failed both tests, so calculate the line segment to clip
                    // from an outside point to an intersection with clip edge
                    double x = 0, y = 0;

                    // At least one endpoint is outside the clip rectangle; pick it.
                    byte outcodeOut = oc0 != 0 ? oc0 : oc1;

                    // Now find the intersection point;
                    // use formulas y = y0 + slope * (x - x0), x = x0 + (1 / slope) * (y - y0)
                    if ((outcodeOut & TOP) != 0)
                    {
                        // point is above the clip rectangle
                        x = dX0 + (dX1 - dX0) * (rect.Y2 - dY0) / (dY1 - dY0);
                        y = rect.Y2;
                    }
                    else if ((outcodeOut & BOTTOM) != 0)
                    {
                        // point is below the clip rectangle
                        x = dX0 + (dX1 - dX0) * (rect.Y1 - dY0) / (dY1 - dY0);
                        y = rect.Y1;
                    }
                    else if ((outcodeOut & RIGHT) != 0)
                    {
                        // point is to the right of clip rectangle
                        y = dY0 + (dY1 - dY0) * (rect.X2 - dX0) / (dX1 - dX0);
                        x = rect.X2;
                    }
                    else if ((outcodeOut & LEFT) != 0)
                    {
                        // point is to the left of clip rectangle
                        y = dY0 + (dY1 - dY0) * (rect.X1 - dX0) / (dX1 - dX0);
                        x = rect.X1;
                    }

                    // Now we move outside point to intersection point to clip
                    // and get ready for next pass.
                    if (outcodeOut == oc0)
                    {
                        // No rounding, so the intersection stays exactly on the edge and its
                        // recomputed code drops that bit.
                        dX0 = x;
                        dY0 = y;
                        oc0 = ComputeOutCode(rect, dX0, dY0);
                    }
                    else
                    {
                        dX1 = x;
                        dY1 = y;
                        oc1 = ComputeOutCode(rect, dX1, dY1);
                    }
                }
            }

            return accept;
        }

    }
}
