/*
 * Finds the first curve in a list that touches a given curve at either end, comparing endpoints
 * with Revit's IsAlmostEqualTo tolerance. It returns null when no curve touches.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.UI.Selection;

using Autodesk.Revit.DB;

namespace TelneBex.Revit
{
    public static class LineAnalyze
    {
        /// <summary>
        /// Сравнивает конец сегмента на наличие Curve где начало равно концу
        /// </summary>
        /// <param name="l1"></param>
        /// <param name="lineList"></param>
        /// <returns></returns>
        public static Curve GetNextLine(Curve l1, List<Curve> lineList)
        {
            Curve curve;

            try
            {
                // All four endpoint pairings count, so curve direction does not matter. If l1 is
                // itself in the list, it matches itself.
                curve = lineList.Where(x => l1.GetEndPoint(0).IsAlmostEqualTo(x.GetEndPoint(0))
                || l1.GetEndPoint(0).IsAlmostEqualTo(x.GetEndPoint(1))
                || l1.GetEndPoint(1).IsAlmostEqualTo(x.GetEndPoint(0))
                || l1.GetEndPoint(1).IsAlmostEqualTo(x.GetEndPoint(1))).ElementAt(0);
            }
            catch (Exception)
            {
                // ElementAt(0) throws when nothing matches, and that case ends up here as null.
                curve = null;
            }

            return curve;
        }
    }
}
