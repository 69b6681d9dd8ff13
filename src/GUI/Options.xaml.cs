/*
 * A dialog for picking options by name from a list of hard or soft options, showing each option's
 * description and building the chosen list on save. The constructor used sets the mode: only that
 * kind's lists are set, and `_hard` tells every handler which list to read. Add and Remove work
 * only on names in the selected list box. Save maps each name back to its option and sets
 * `DialogResult` true. The caller reads the matching getter after the dialog closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TelneBex.Additional;

namespace TelneBex.GUI
{
  /// <summary>
  /// Lógica de interacción para Options.xaml
  /// </summary>
  public partial class Options : Window
  {

    private List<HardOption> _hol;
    private List<SoftOption> _sol;
    private List<HardOption> _holSel;
    private List<SoftOption> _solSel;
    /// <summary>
    /// Stays false unless the hard-option constructor ran, so a soft-option window reads `_sol` and
    /// `_solSel` everywhere.
    /// </summary>
    private bool _hard = false;


    public Options(List<HardOption> hol, string title)
    {
      InitializeComponent();

      PossibleOptionsListBox.ItemsSource = hol.Select(x => x.OptName).ToList();
      _hol = hol;
      _hard = true;
      _holSel = new List<HardOption>();
      this.Title = title;
    }

    public Options(List<SoftOption> sol, string title)
    {
      InitializeComponent();

      PossibleOptionsListBox.ItemsSource = sol.Select(x => x.OptName).ToList();
      _sol = sol;
      _solSel = new List<SoftOption>();
      this.Title = title;
    }



    /// <summary>
    /// Looks up the description by the selected name; with duplicate names the first match wins.
    /// With nothing selected no name matches and the description is cleared.
    /// </summary>
    private void PossibleOptionsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (_hard)
      {
        DescriptionTextBox.Text = _hol.Where(x => x.OptName == PossibleOptionsListBox.SelectedItem?.ToString()).Select(x => x.Comment).FirstOrDefault();
      }
      else
      {
        DescriptionTextBox.Text = _sol.Where(x => x.OptName == PossibleOptionsListBox.SelectedItem?.ToString()).Select(x => x.Comment).FirstOrDefault();
      }

    }

    private void AddBTN_Click(object sender, RoutedEventArgs e)
    {
      if (PossibleOptionsListBox.SelectedItem == null) return;
      // Nothing stops adding the same name twice, and each copy produces its own entry in the
      // saved list.
      SelectedOptionsTextBox.Items.Add(PossibleOptionsListBox.SelectedItem.ToString());
    }

    private void RemoveBTN_Click(object sender, RoutedEventArgs e)
    {
      if (SelectedOptionsTextBox.SelectedIndex < 0) return;
      SelectedOptionsTextBox.Items.RemoveAt(SelectedOptionsTextBox.SelectedIndex);
      SelectedOptionsTextBox.SelectedIndex = -1;
    }

    /// <summary>
    /// Returns null for a window built with soft options, because only the hard-option constructor
    /// creates this list.
    /// </summary>
    public List<HardOption> GetSelectedHardOptions()
    {
      return _holSel;
    }

    public List<SoftOption> GetSelectedSoftOptions()
    {
      return _solSel;
    }

    private void SaveBTN_Click(object sender, RoutedEventArgs e)
    {

      // The loops below still run in this handler, so the selected list is complete by the time
      // the caller sees the true result.
      DialogResult = true;

      if (_hard)
      {
        foreach (var item in SelectedOptionsTextBox.Items)
        {
          var selected = item.ToString();
          // With duplicate option names the first match is taken; a name always matches because
          // every entry came from the same list.
          _holSel.Add(_hol.Where(x => x.OptName == selected).ElementAt(0));
        }
      }
      else
      {
        foreach (var item in SelectedOptionsTextBox.Items)
        {
          _solSel.Add(_sol.Where(x => x.OptName == item.ToString()).First());
        }
      }


    }
  }

}
