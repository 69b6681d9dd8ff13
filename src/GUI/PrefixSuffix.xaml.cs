/*
 * A dialog that collects a prefix and a suffix. Both stay empty strings until Submit copies the
 * two text boxes and closes the dialog with a true result, after which the fields or getters
 * return them.
 */
using System.Windows;
using System.Windows.Controls;
using TelneBex.Additional;

namespace TelneBex.GUI
{
  /// <summary>
  /// Lógica de interacción para PrefixSuffix.xaml
  /// </summary>
  public partial class PrefixSuffix : Window
  {

    public string Prefix = string.Empty;
    public string Suffix = string.Empty;


    public PrefixSuffix()
    {
      InitializeComponent();
    }


    private void SubmitBTN_Click(object sender, RoutedEventArgs e)
    {
      Prefix = PrefixTextBox.Text;
      Suffix = SuffixTextBox.Text;

      DialogResult = true;

    }

    public string GetPrefix()
    {
      return Prefix;
    }

    public string GetSuffix()
    {
      return Suffix;
    }



  }
}
