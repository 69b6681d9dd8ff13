/*
 * A user control showing one parameter name as text beside a text box pre-filled with its value.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelneBex.Attributes.GUI
{
    /// <summary>
    /// Interaction logic for ParameterValueSmall.xaml
    /// </summary>
    public partial class ParameterValueSmall : UserControl
    {
        public ParameterValueSmall(string parameter, string value)
        {
            InitializeComponent();

            ParameterTextBlock.Text = parameter;
            ValueTextBox.Text = value;
        }
    }
}
