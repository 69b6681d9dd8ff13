/*
 * Code-behind for a window whose three buttons hide or restore text notes in the active Revit
 * view. Each handler hides the window, then repeats a rectangle pick until the user cancels, and
 * each pick is handled and committed in its own transaction named HideShowAttributes. Cancelling
 * raises OperationCanceledException, which ends the loop, and the window is then shown again with
 * ShowDialog. Any other exception is dropped without a message and the next pick starts.
 */
using TelneBex.Additional;
using TelneBex.Revit;
using TelneBex.SQLite;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Document = Autodesk.Revit.DB.Document;

namespace TelneBex.Customization
{
    /// <summary>
    /// Логика взаимодействия для BlockConfigurator.xaml
    /// </summary>
    public partial class BlockConfigurator : Window
    {
        #region objects
        /// <summary>
        /// Only the UIApplication constructor sets this; every handler reaches the active document,
        /// view and selection through it, so the window must be built with that constructor before
        /// a button is used.
        /// </summary>
        public UIApplication _uiapp { get; }
        #endregion
        public BlockConfigurator()
        {
            InitializeComponent();
        }
        public BlockConfigurator(UIApplication uiapp)
        {
            InitializeComponent();
            _uiapp = uiapp;
        }

        /// <summary>
        /// Hides group text notes that show the group's Sysname or power, as chosen by the two
        /// checkboxes. A note matches when its trimmed text equals the Sysname from
        /// GroupClass.GetDataGalririoItem, or equals the power followed by " W". Example: with
        /// PowerCheckBox checked and Power 250, a note reading " 250 W " is hidden, while "250W" is
        /// not.
        /// </summary>
        private void HideSysnamePowerBtn_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            while (true)
            {
                try
                {
                    // Only Group elements among the picked ones are processed below; anything else
                    // the filter lets through is skipped.
                    IList<Element> elements = _uiapp.ActiveUIDocument.Selection.PickElementsByRectangle(new SelectionFilterGroups(), "Select devices");
                    List<ElementId> textIds = new List<ElementId>();
                    using (Transaction transaction = new Transaction(_uiapp.ActiveUIDocument.Document, "HideShowAttributes"))
                    {
                        transaction.Start();
                        foreach (var element in elements)
                        {
                            if (element is Group group)
                            {
                                var groupGalririoItem = GroupClass.GetDataGalririoItem(group);

                                foreach (var id in group.GetMemberIds())
                                {
                                    // A member that fails to read is skipped so the rest of the
                                    // group is still checked.
                                    try
                                    {
                                        if (!(_uiapp.ActiveUIDocument.Document.GetElement(id) is TextNote text)) continue;

                                        if (SysnameCheckBox.IsChecked == true)
                                        {
                                            if (text.Text.Trim() == groupGalririoItem.Sysname)
                                            {
                                                textIds.Add(text.Id);
                                            }
                                        }
                                        if (PowerCheckBox.IsChecked == true)
                                        {
                                            if (text.Text.Trim() == $"{groupGalririoItem.Power} W")
                                            {
                                                textIds.Add(text.Id);
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                        // All matches from one pick are hidden in one call, inside the started
                        // transaction.
                        _uiapp.ActiveUIDocument.ActiveView.HideElements(textIds);
                        transaction.Commit();
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    break;
                }
                catch
                {
                }
            }
            ShowDialog();
        }
         
        /// <summary>
        /// Hides every picked text note in the active view with no test on its text; the TextNote
        /// check below skips anything else the filter lets through.
        /// </summary>
        private void HideSelectedBtn_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            while (true)
            {
                try
                {
                    IList<Element> elements = _uiapp.ActiveUIDocument.Selection.PickElementsByRectangle(new SelectionFilterTextNotes(), "Select Texts");
                    List<ElementId> textIds = new List<ElementId>();
                    using (Transaction transaction = new Transaction(_uiapp.ActiveUIDocument.Document, "HideShowAttributes"))
                    {
                        transaction.Start();
                        foreach (var element in elements)
                        {
                            try
                            {
                                var text = element as TextNote;
                                if (text != null)
                                {
                                    textIds.Add(text.Id);
                                }
                            }
                            catch
                            {

                            }
                        }
                        _uiapp.ActiveUIDocument.ActiveView.HideElements(textIds);
                        transaction.Commit();
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    break;
                }
                catch
                {
                }
            }
            ShowDialog();
        }

        /// <summary>
        /// Unhides all text note members of each picked group, whatever their text and whichever
        /// checkbox is set. Text notes outside any picked group, such as ones hidden by the Hide
        /// Selected button, stay hidden.
        /// </summary>
        private void RestoreBtn_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            while (true)
            {
                try
                {
                    IList<Element> elements = _uiapp.ActiveUIDocument.Selection.PickElementsByRectangle(new SelectionFilterGroups(), "Select devices");
                    List<ElementId> textIds = new List<ElementId>();
                    using (Transaction transaction = new Transaction(_uiapp.ActiveUIDocument.Document, "HideShowAttributes"))
                    {
                        transaction.Start();
                        foreach (var element in elements)
                        {
                            if (element is Group group)
                            {
                                foreach (var id in group.GetMemberIds())
                                {
                                    try
                                    {
                                        if (!(_uiapp.ActiveUIDocument.Document.GetElement(id) is TextNote text)) continue;
                                        textIds.Add(text.Id);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                        // Ids from every picked group are gathered first and unhidden in a single
                        // call.
                        _uiapp.ActiveUIDocument.ActiveView.UnhideElements(textIds);
                        transaction.Commit();
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    break;
                }
                catch
                {
                }
            }
            ShowDialog();
        }

    }
}
