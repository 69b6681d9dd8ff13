using System.Windows;

namespace TelneBex.GUI
{
    public partial class UpdateForm : Window
    {
        public UpdateForm(string serverVersion)
        {
            InitializeComponent();

            VersionTextBlock.Text = $"Version {serverVersion} is available.";
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // The address is handed to the shell, which opens it in the default program for links.
            System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
        }
    }
}
