/*
 * A user control pairing a parameter name with an editable value box; the canvas editors read both
 * controls back directly.
 */
using System.Windows.Controls;

namespace TelneBex.Attributes.GUI
{
    public partial class Value
    {
        public Value(string parameter, string value)
        {
            InitializeComponent();

            ParameterTextBlock.Text = parameter;
            ValueTextBox.Text = value;
        }
    }
}
