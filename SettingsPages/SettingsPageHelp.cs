using System.Windows.Controls;

namespace SettingsPages
{
    /// <summary>
    /// Class SettingsPageHelp is the help page for the settings plug-in.
    /// </summary>
    public partial class SettingsPageHelp : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsPageHelp" /> class.
        /// </summary>
        public SettingsPageHelp()
        {
            // Loads this page's XAML markup; without this call the help content is never created.
            this.InitializeComponent();
        }
    }
}
