// Small replacement for DotNetKit.Wpf.AutoCompleteComboBox, which isn't served here: an editable
// ComboBox whose drop-down shows only the items that contain the typed text.
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DotNetKit.Windows.Controls
{
    public class AutoCompleteComboBox : ComboBox
    {
        public AutoCompleteComboBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = false;
            AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnTextChanged));
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (SelectedItem != null && Text == GetItemText(SelectedItem))
            {
                return;
            }
            string text = Text;
            Items.Filter = item => string.IsNullOrEmpty(text) || GetItemText(item).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
            IsDropDownOpen = !string.IsNullOrEmpty(text) && !Items.IsEmpty;
        }

        private string GetItemText(object item)
        {
            return item?.ToString() ?? "";
        }
    }
}
