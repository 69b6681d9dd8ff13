/*
 * Declares an internal class that holds no state and offers only an empty parameterless
 * constructor.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TelneBex.Additional;
using TelneBex.Revit;
using TelneBex.SQLite;
using TelneBex.Tables;
using System.Text.RegularExpressions;
using System.Windows;
using DotNetKit.Windows.Controls;
using Group = Autodesk.Revit.DB.Group;

namespace TelneBex
{
    class HUH_Slots
    {
        public HUH_Slots()
        {
        }
    }
}
