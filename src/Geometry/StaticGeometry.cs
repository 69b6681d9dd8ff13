using System;
using System.Linq;
using Autodesk.Revit.DB;
using TelneBex.Additional;

namespace TelneBex.Geometry
{
    /// <summary>
    /// Unit conversions and the geometry checks made on drawn device blocks.
    /// </summary>
    public static class StaticGeometry
    {
        private const double _footToMm = 304.8;

        public static double MmToFoot(double length)
        {
            return length / _footToMm;
        }

        public static double FootToMM(double length)
        {
            return length * _footToMm;
        }

        public static bool IsPointInsideExtends3d(XYZ point, BoundingBoxXYZ box)
        {
            return point.X >= box.Min.X && point.X <= box.Max.X
                && point.Y >= box.Min.Y && point.Y <= box.Max.Y
                && point.Z >= box.Min.Z && point.Z <= box.Max.Z;
        }

        /// <summary>
        /// True when the point lies on the right (output) half of the device.
        /// </summary>
        public static bool IsNormalPosition(Document doc, Group group, XYZ point)
        {
            BoundingBoxXYZ box = group.get_BoundingBox(doc.ActiveView);
            return point.X > (box.Min.X + box.Max.X) / 2;
        }

        /// <summary>
        /// A cable's start is normal on an output, its end on an input.
        /// </summary>
        public static bool IsNormalPosition(Document doc, Group group, XYZ point, string side)
        {
            return IsNormalPosition(doc, group, point) == (side == "Start");
        }

        /// <summary>
        /// The device data and the texts of the pin at the point: the connector type is written
        /// 2 mm above the pin line, its description on the line, each the nearest one in X.
        /// </summary>
        public static ConnectorInfo GetConnectorInfo(Document doc, GalririoItem item, Group group, XYZ point)
        {
            var texts = group.GetMemberIds().Select(doc.GetElement).OfType<TextNote>().ToList();
            Func<double, string> textAt = y => texts
                .Where(x => Math.Abs(x.Coord.Y - y) < MmToFoot(0.5))
                .OrderBy(x => Math.Abs(x.Coord.X - point.X))
                .Select(x => x.Text)
                .FirstOrDefault() ?? "";

            return new ConnectorInfo
            {
                Sysname = item.Sysname,
                Location = item.Location,
                Model = item.Model,
                Connector = textAt(point.Y + MmToFoot(2)),
                Description = textAt(point.Y)
            };
        }
    }
}
