/*
 * Builds one row of buttons for a device's output (right-side) connector list. The constructor
 * enables buttons by row index. Each click edits the shared list at this row's position, joins the
 * list into the device's OUTs string and asks the owning AddSpaceWpf to redraw. The row index is
 * read from the control's position in its canvas. The window is reached through a fixed Canvas,
 * Grid, ScrollViewer, StackPanel parent chain, so changing that XAML nesting makes every click
 * throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AddSpace
{
    /// <summary>
    /// Interaction logic for UcAddsBtnRight.xaml
    /// </summary>
    public partial class UcAddsBtnRight : UserControl
    {
        private TelneBex.Additional.Device DV=new TelneBex.Additional.Device();
        private List<string> rs = new List<string>();
        private List<string> ls = new List<string>();
        public UcAddsBtnRight(TelneBex.Additional.Device dv, List<string> RS, int i, List<string>LS)
        {
            // Held by reference, so edits here change the window's own lists.
            rs = RS;
            DV = dv;
            ls = LS;
            this.InitializeComponent();

            try
            {
                // The row at index Count is the extra one past the end; only Plus stays enabled,
                // and adding there appends.
                if (i == rs.Count())
                {
                    AddsBtnRtoL.IsEnabled = false;
                    AddSRightBTNMinus.IsEnabled = false;
                }
                if ((i == 0) || (i == rs.Count()))
                {
                    AddsBtnRightUp.IsEnabled = false;
                }
                if ((i == rs.Count()) || (i == rs.Count() - 1))
                {
                    AddsBtnRightDown.IsEnabled = false;
                }

                // On the extra row ElementAt throws, and the empty catch keeps the states set
                // above. A SPACE placeholder row can only be removed.
                if (RS.ElementAt(i) == "AudioA:1_SPACE(SPACE\\")
                {
                    AddSRightBTNMinus.IsEnabled = true;
                    AddsBtnRightUp.IsEnabled = false;
                    AddsBtnRightDown.IsEnabled = false;
                    AddsBtnRtoL.IsEnabled = false;
                }
            }
            catch { }
        }


        private void AddSRightBTNPlus_Click(object sender, RoutedEventArgs e)
        {
            UpdateRightSide("Add");
        }
        
        private void AddSRightBTNMinus_Click(object sender, RoutedEventArgs e)
        {
            UpdateRightSide("Remove");
        }

        private void AddsBtnRightUp_Click(object sender, RoutedEventArgs e)
        {
            UpdateRightSide("Up");

        }
        
        private void AddsBtnRightDown_Click(object sender, RoutedEventArgs e)
        {
            UpdateRightSide("Down");
        }

        private void UpdateRightSide(string command)
        {
            var canvas = (Canvas)this.Parent;
            // Canvas order matches list order because rows are added in list order, so this is the
            // list index.
            int i = canvas.Children.IndexOf(this);

            string stringToInsert = null;

            if (command == "Add")
            {
                stringToInsert = "AudioA:1_SPACE(SPACE\\";
                // Inserting at i puts the new entry before this row; on the extra row, i equals
                // Count and the entry is appended.
                rs.Insert(i, stringToInsert);
            }
            else if (command == "Remove")
            {
                rs.RemoveAt(i);
            }
            else if (command == "Up")
            {
                stringToInsert = rs.ElementAt(i);
                rs.RemoveAt(i);
                rs.Insert(i-1, stringToInsert);
            }
            else if (command == "Down")
            {
                stringToInsert = rs.ElementAt(i);
                rs.RemoveAt(i);
                rs.Insert(i+1, stringToInsert);
            }

            string joinedOutputs = null;

            for (int j = 0; j < rs.Count(); j++)
            {
                // Each entry ends with a backslash, so plain concatenation separates them.
                // Example: "A:1_x(y\\" and "B:2_z(w\\" give "A:1_x(y\\B:2_z(w" once the last
                // character is cut.
                joinedOutputs += rs.ElementAt(j);
            }

            if (joinedOutputs != null)
            {
                joinedOutputs = joinedOutputs.Substring(0, joinedOutputs.Length - 1);
            }
            else
            {
                // An empty list gives null after the loop and is stored as "No".
                joinedOutputs = "No";
            }
            DV.OUTs = joinedOutputs;

            var grid = (Grid)canvas.Parent;
            var scrollViewer = (ScrollViewer)grid.Parent;
            var stackPanel = (StackPanel)scrollViewer.Parent;
            var window = (AddSpaceWpf)stackPanel.Parent;

            window.RefreshBlock(joinedOutputs, rs, "OUT");
        }

        private void AddsBtnRtoL_Click(object sender, RoutedEventArgs e)
        {
            var canvas = (Canvas)this.Parent;
            int i = canvas.Children.IndexOf(this);

            // The entry is read before the removal shifts the list.
            var item = rs.ElementAt(i);

            // The removal redraws the right column and detaches this control, but the captured
            // canvas is still in the window, so its parent chain below still resolves.
            UpdateRightSide("Remove");

            // A moved entry is appended at the end of the input list and joined by the same rule.
            ls.Add(item);

            string joinedInputs = null;

            for (int j = 0; j < ls.Count(); j++)
            {
                joinedInputs += ls.ElementAt(j);
            }

            if (joinedInputs != null)
            {
                joinedInputs = joinedInputs.Substring(0, joinedInputs.Length - 1);
            }
            else
            {
                joinedInputs = "No";
            }

            var grid = (Grid)canvas.Parent;
            var scrollViewer = (ScrollViewer)grid.Parent;
            var stackPanel = (StackPanel)scrollViewer.Parent;
            var window = (AddSpaceWpf)stackPanel.Parent;

            window.RefreshBlock(joinedInputs, ls, "IN");
        }
    }
}
