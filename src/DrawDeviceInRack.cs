/*
 * Draws a device outline of the given height and width inside an existing rack group at a chosen
 * unit, then groups the outline with a centred name note and attaches the item data to that group.
 * The rectangle's bottom-left corner is placed from the rack group's bounding box in the active
 * view: 1.5 mm in from the right side, and 1.5 mm plus one unit step per unit above the bottom. In
 * a side view with front set, the rack depth parsed from the rack's own description sets the x
 * position. After the transaction commits, the front-view case also asks DrawCardInChassis to
 * update cables for the device.
 */
using Autodesk.Revit.DB;
using TelneBex.Additional;
using TelneBex.Revit;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Group = Autodesk.Revit.DB.Group;

namespace TelneBex
{
    /// <summary>
    /// Draws a device outline inside an existing rack group at a chosen unit, either in the front
    /// view or in a side view, and groups it as "GALRIRIO_DeviceInRack".
    /// </summary>
    class DrawDeviceInRack
    {
		const double _inchToMm = 25.4;
		const double _footToMm = 12 * 2.54 * 10; //Feets to mm converter
		const double _blockWidth = 32;
		const double _connectorLength = 6; // mm
		/// <summary>
		/// Vertical step per rack unit, multiplied by (selectedUnit − 1) to raise the device.
		/// </summary>
		const double _rackUnit = 44.0 / 10; // mm
		const double _unitSign = 2; // mm

		// constructor method
		public DrawDeviceInRack(GalririoItem rack, Autodesk.Revit.UI.UIDocument uidoc, double height, double width, Group rackGroup, double selectedUnit, bool side, bool front, string location)
		{
			Document doc = uidoc.Document;
			// Lines, name note, group and stored data share one transaction; the cable update runs
			// only after Commit.
			using (Transaction t = new Transaction(doc, "DrawLines"))
			{
				t.Start();
				View ogView = doc.ActiveView;

				var rackElements = new System.Collections.Generic.List<ElementId>();


				try
				{
					TextNoteTypeMethods.CreateTextNoteType(doc, t, "GALRIRIO2.5", 2.5);
				}
				catch (Exception)
				{
					;
				}
				var textType2_5 = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO2.5").First();
				TextNoteOptions psop2_5 = new TextNoteOptions();
				psop2_5.HorizontalAlignment = HorizontalTextAlignment.Center;
				psop2_5.VerticalAlignment = VerticalTextAlignment.Middle;
				psop2_5.TypeId = textType2_5.Id;

				try
				{
					TextNoteTypeMethods.CreateTextNoteType(doc, t, "GALRIRIO1.5", 1.5);
				}
				catch (Exception)
				{
					;
				}
				var textType1_5 = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();

				TextNoteOptions cop1_5 = new TextNoteOptions();
				cop1_5.HorizontalAlignment = HorizontalTextAlignment.Right;
				cop1_5.VerticalAlignment = VerticalTextAlignment.Middle;
				cop1_5.TypeId = textType1_5.Id;

				TextNoteOptions lopts1_5 = new TextNoteOptions();
				lopts1_5.HorizontalAlignment = HorizontalTextAlignment.Left;
				lopts1_5.VerticalAlignment = VerticalTextAlignment.Middle;
				lopts1_5.TypeId = textType1_5.Id;

				TextNoteOptions popts1_5 = new TextNoteOptions();
				popts1_5.HorizontalAlignment = HorizontalTextAlignment.Center;
				popts1_5.VerticalAlignment = VerticalTextAlignment.Middle;
				popts1_5.TypeId = textType1_5.Id;

				// Height and width are divided by 10 before conversion to feet; height 440 gives
				// 44 mm ≈ 0.144 ft.
				double rHeight = MmToFoot(height / 10);
				double rWidth = MmToFoot(width / 10);

				// Draw rack
				if (!side)
                {
					// Positions are measured from the rack group's extents as seen in the active
					// view.
					BoundingBoxXYZ cabox = rackGroup.get_BoundingBox(uidoc.Document.ActiveView);
					// Example: selectedUnit 3 puts the bottom edge at Min.Y + 2 × 4.4 + 1.5 = 10.3
					// mm, and the right edge 1.5 mm left of the box's Max.X.
					XYZ point1 = new XYZ(cabox.Max.X - rWidth - MmToFoot(1.5), cabox.Min.Y + MmToFoot(_rackUnit * (selectedUnit - 1)) + MmToFoot(1.5), 0);
					XYZ point2 = new XYZ(point1.X, point1.Y + rHeight, 0);
					XYZ point3 = new XYZ(point1.X + rWidth, point1.Y + rHeight, 0);
					XYZ point4 = new XYZ(point1.X + rWidth, point1.Y, 0);

					rackElements.Add(CreateLine(doc, point1, point2, ogView));
					rackElements.Add(CreateLine(doc, point2, point3, ogView));
					rackElements.Add(CreateLine(doc, point3, point4, ogView));
					rackElements.Add(CreateLine(doc, point4, point1, ogView));

					TextNote noteDevName = TextNote.Create(doc, ogView.Id, new XYZ((point1.X + point1.X + rWidth) / 2, (point1.Y + point1.Y + rHeight) / 2, 0), rack.Sysname, psop2_5);
					rackElements.Add(noteDevName.Id);

					Group deviceGroup = GroupClass.MakeGroup(doc, "GALRIRIO_DeviceInRack", rackElements);
					GroupClass.StoreData(deviceGroup, rack);
				}
				else
                {
					BoundingBoxXYZ cabox = rackGroup.get_BoundingBox(uidoc.Document.ActiveView);

					// Capture group 12 holds the digits after "depth"; "Rack, width 600, 42 units,
					// depth 800" yields "800".
					Regex rackSpecific = new Regex(@"(Rack, )(width)( )(\d+)(, )(\d+)( )(units)(, )(depth)( )(\d+)");
					GalririoItem rackItem = GroupClass.GetDataGalririoItem(rackGroup);
					var pointRack = new XYZ();
					if (rackSpecific.IsMatch(rackItem.Description))
					{
						var m = rackSpecific.Match(rackItem.Description);
						var depth = Convert.ToDouble(m.Groups[12].Value);
						// The front branch offsets x by depth/10 instead of the device width (800
						// gives 80 mm), while the rectangle itself is still rWidth wide; the other
						// branch matches the front-view placement.
						if (front)
						{
							pointRack = new XYZ(cabox.Max.X - MmToFoot(depth / 10) - MmToFoot(1.5), cabox.Min.Y + MmToFoot(_rackUnit * (selectedUnit - 1)) + MmToFoot(1.5), 0);
						}
						else
						{
							pointRack = new XYZ(cabox.Max.X - rWidth - MmToFoot(1.5), cabox.Min.Y + MmToFoot(_rackUnit * (selectedUnit - 1)) + MmToFoot(1.5), 0);
						}
					}
					XYZ point1 = pointRack;
					XYZ point2 = new XYZ(point1.X, point1.Y + rHeight, 0);
					XYZ point3 = new XYZ(point1.X + rWidth, point1.Y + rHeight, 0);
					XYZ point4 = new XYZ(point1.X + rWidth, point1.Y, 0);

					rackElements.Add(CreateLine(doc, point1, point2, ogView));
					rackElements.Add(CreateLine(doc, point2, point3, ogView));
					rackElements.Add(CreateLine(doc, point3, point4, ogView));
					rackElements.Add(CreateLine(doc, point4, point1, ogView));

					TextNote noteDevName = TextNote.Create(doc, ogView.Id, new XYZ((point1.X + point1.X + rWidth) / 2, (point1.Y + point1.Y + rHeight) / 2, 0), rack.Sysname, psop2_5);
					rackElements.Add(noteDevName.Id);

					Group deviceGroup = GroupClass.MakeGroup(doc, "GALRIRIO_DeviceInRack", rackElements);
					GroupClass.StoreData(deviceGroup, rack);
				}
				t.Commit();
			}

			// Runs after the using block, so the cable update sees the committed group; side-view
			// drawings skip it.
			if (!side)
			{
				DrawCardInChassis.UpdateCables(uidoc.Application, rack.Sysname, location);
			}
        }

		// converts mm to feet
		private static double MmToFoot(double length)
		{
			// Same 304.8 mm-per-foot conversion used for every offset above.
			return length / _footToMm;
		}

		// create line between two points
		private ElementId CreateLine(Document doc, XYZ P1, XYZ P2, View vd)
		{
			Line line = Line.CreateBound(P1, P2);
			DetailCurve regLine = doc.Create.NewDetailCurve(vd, line);

			return regLine.Id;
		}
	}
}
