/*
 * Keeps one entry of a device's input list in sync with a row of buttons on a canvas. The
 * constructor enables or disables the buttons from the row's position and entry. Each click edits
 * the shared list in place: it inserts the space marker, removes, moves up or down, or moves the
 * entry to the output list. It then rebuilds a joined string and passes it, with the list, to the
 * owning window's RefreshBlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TelneBex;
using AddSpace;

namespace AddSpace
{
    /// <summary>
    /// Interaction logic for UC_AddS_BTN.xaml
    /// </summary>
    public partial class UC_AddS_BTN : UserControl
    {
        TelneBex.Additional.Device DV = new TelneBex.Additional.Device();
        /// <summary>
        /// The constructor replaces these initial lists with the caller's lists, so every edit here
        /// changes the caller's input and output lists directly.
        /// </summary>
        List<string> _ls = new List<string>();
        List<string> rs = new List<string>();
        /// <summary>
        /// i is the row's position in LS; i equal to LS.Count marks a row placed after the last
        /// entry, which keeps only the Add button usable.
        /// </summary>
        public UC_AddS_BTN(TelneBex.Additional.Device dv ,List<string> LS,int i, List<String>RS)
        {
            _ls = LS;
            DV= dv;
            rs = RS;
            InitializeComponent();

            try
            {
                if(i == _ls.Count)
                {
                    AddsBtnLtoR.IsEnabled = false;
                    AddS_BTNMinus.IsEnabled = false;
                }
                if (i == 0 || i == _ls.Count)
                {
                    AddsBtnLeftUp.IsEnabled = false;
                }
                if (i == _ls.Count || i == _ls.Count - 1)
                {
                    AddsBtnLeftDown.IsEnabled= false;
                }

                // For the row after the last entry, ElementAt throws and the empty catch swallows
                // it, so the disabling above must run first to take effect. Space-marker rows can
                // only be removed.
                if (_ls.ElementAt(i) == "AudioA:1_SPACE(SPACE\\")
                {
                    AddS_BTNMinus.IsEnabled = true;
                    AddsBtnLeftUp.IsEnabled = false;
                    AddsBtnLeftDown.IsEnabled = false;
                    AddsBtnLtoR.IsEnabled = false;

                }
            }
            catch
            { }


        }

        private void AddS_BTN_Click(object sender, RoutedEventArgs e)
        {
            UpdateLeftSide("Add");       
        }

        private void AddS_BTNMinus_Click(object sender, RoutedEventArgs e)
        {
            UpdateLeftSide("Remove");       
        }

        private void AddsBtnLeftUp_Click(object sender, RoutedEventArgs e)
        {
            UpdateLeftSide("Up");       
        }

        private void AddsBtnLeftDown_Click(object sender, RoutedEventArgs e)
        {
            UpdateLeftSide("Down"); 
        }

        /// <summary>
        /// The control's index among the Canvas children is used as its index in _ls, so the canvas
        /// must hold the rows in list order with nothing before them.
        /// </summary>
        private void UpdateLeftSide(string command)
        {
            var parentCanvas = Parent as Canvas;
            int elementIndex = parentCanvas.Children.IndexOf(this);
            string element = null;
            if(command == "Add")
            {
                 element = "AudioA:1_SPACE(SPACE\\";
                _ls.Insert(elementIndex, element);
            }
            else if(command == "Remove")
            {
                _ls.RemoveAt(elementIndex);
            }
            else if(command == "Up")
            {
                element = _ls.ElementAt(elementIndex);
                _ls.RemoveAt(elementIndex);
                // Removing and reinserting at index - 1 swaps the entry with the one above it;
                // index 0 would throw, which is why Up is disabled for the first row.
                _ls.Insert(elementIndex - 1, element);
            }
            else if(command == "Down")
            {
                element = _ls.ElementAt(elementIndex);
                _ls.RemoveAt(elementIndex);
                // After removal the list is one shorter, so index + 1 is only valid up to the old
                // Count - 1; Down is therefore disabled on the last entry.
                _ls.Insert(elementIndex + 1, element);
            }
            string joinedInputs = null;
            for (int i = 0; i <_ls.Count();i++)
            {
                 joinedInputs += _ls.ElementAt(i) + "";
            }
            // joinedInputs stays null only when _ls is empty, giving "No"; otherwise the final
            // character of the concatenation is cut off.
            if (joinedInputs != null)
            {
                joinedInputs = joinedInputs.Substring(0, joinedInputs.Length - 1);
            }
            else
            {
                joinedInputs = "No";
            }
            DV.INs = joinedInputs;

            // The owning window is found by walking up Canvas, Grid, ScrollViewer and StackPanel;
            // any other nesting makes one of these casts null and the next access throws.
            var grid = parentCanvas.Parent as Grid;
            var scrollViewer = grid.Parent as ScrollViewer;
            var stackPanel = scrollViewer.Parent as StackPanel;    
            var window = stackPanel.Parent as AddSpaceWpf;
            window.RefreshBlock(joinedInputs, _ls, "IN");
            
        }

        private void AddsBtnLtoR_Click(object sender, RoutedEventArgs e)
        {
            var parentCanvas = Parent as Canvas;

            int elementIndex = parentCanvas.Children.IndexOf(this);
            // The entry is read before Remove because Remove shifts _ls and already refreshes the
            // input side.
            string element = _ls.ElementAt(elementIndex);
            UpdateLeftSide("Remove");

            // The entry is appended at the end of rs. The joined output string is only passed to
            // RefreshBlock; DV is not updated on this side.
            rs.Add(element);
            string joinedOutputs = null;
            for (int i = 0; i < rs.Count(); i++)
            {
                joinedOutputs += rs.ElementAt(i) + "";
            }
            
            if (joinedOutputs != null)
            {
                joinedOutputs = joinedOutputs.Substring(0, joinedOutputs.Length - 1);
            }
            else
            {
                joinedOutputs = "No";
            }

            var grid = parentCanvas.Parent as Grid;
            var scrollViewer = grid.Parent as ScrollViewer;
            var stackPanel = scrollViewer.Parent as StackPanel;
            var window = stackPanel.Parent as AddSpaceWpf;
            window.RefreshBlock(joinedOutputs, rs, "OUT");


        }

    }
}
