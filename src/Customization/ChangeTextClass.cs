/*
 * Helpers for the block and cable tools. They provide a multi-value converter that returns true
 * when any bound value is true, and a test for whether any text note in a group is hidden in the
 * active view. A third helper ungroups a group, wraps a cable's system name in its text notes with
 * a prefix and suffix, then regroups all former members in a second transaction and stores the
 * wrapped cable number on the new group.
 */
using TelneBex.Additional;
using TelneBex.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;

namespace TelneBex.Customization
{
    public class CheckBoxesToButtonEnabledConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Each value is cast to Boolean, so every binding must supply a bool; an empty values
        /// array gives false.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            foreach (var value in values)
            {
                if ((Boolean)value)
                {
                    return true;
                }
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    static class CheckIfTextIsHidden
    {
        /// <summary>
        /// Returns true at the first TextNote member hidden in the active view; non-text members
        /// and members that fail to read are skipped, so a group with no text notes gives false.
        /// </summary>
        internal static bool IsTextHidden(Group group, UIApplication _uiapp)
        {
            bool isHidden = false;
            foreach (var id in group.GetMemberIds())
            {
                try
                {
                    if (!(_uiapp.ActiveUIDocument.Document.GetElement(id) is TextNote text)) continue;

                    if (text.IsHidden(_uiapp.ActiveUIDocument.ActiveView))
                    {
                        isHidden = true;
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }
            return isHidden;
        }
    }

    public static class TextReplacement
    {
        /// <summary>
        /// A note starting with SysnameOut has every occurrence of SysnameOut wrapped; otherwise a
        /// note starting with SysnameIn has SysnameIn wrapped, so Out wins when both match.
        /// Example: prefix "A-", suffix "-1", SysnameOut "SW1" turns "SW1 P3" into "A-SW1-1 P3".
        /// </summary>
        public static void ChangeText(Group group, UIApplication _uiapp, string prefix, string suffix, GalririoCable cable)
        {
            List<ElementId> memberIds = new List<ElementId>();
            using (Transaction transaction = new Transaction(_uiapp.ActiveUIDocument.Document,
                "CopyElementsWithPrefixSuffix"))
            {
                transaction.Start();
                var ungroupedElements = group.UngroupMembers();
                foreach (ElementId memberId in ungroupedElements)
                {
                    var element = _uiapp.ActiveUIDocument.Document.GetElement(memberId);
                    // The exact-type test excludes subclasses, but every member id, text or not,
                    // is still collected for regrouping.
                    if (element.GetType() == typeof(TextNote))
                    {
                        TextNote text = (TextNote)_uiapp.ActiveUIDocument.Document.GetElement(element.Id);
                        if (text.Text.StartsWith(cable.SysnameOut))
                        {
                            text.Text = text.Text.Replace(cable.SysnameOut, prefix + cable.SysnameOut + suffix);
                        }
                        else if (text.Text.StartsWith(cable.SysnameIn))
                        {
                            text.Text = text.Text.Replace(cable.SysnameIn, prefix + cable.SysnameIn + suffix);
                        }
                    }
                    memberIds.Add(element.Id);
                }

                transaction.Commit();
            }
            // groups the ungrouped elements again
            using (Transaction transaction = new Transaction(_uiapp.ActiveUIDocument.Document, "Create new groups"))
            {
                transaction.Start();
                if (memberIds.Count > 0)
                {
                    var newCableGroup = GroupClass.MakeGroup(_uiapp.ActiveUIDocument.Document, "GALRIRIO_AdvancedCabling",
                                    memberIds);
                    // Stores prefix, cable number and suffix joined, so "A-", "12" and "-1" store
                    // "A-12-1".
                    GroupClass.StoreData("GALRIRIO_AdvancedCabling", $"{prefix + cable.CableNumber + suffix}", newCableGroup);
                }
                transaction.Commit();
            }
        }
    }
}
