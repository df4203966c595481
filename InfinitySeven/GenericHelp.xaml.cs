namespace InfinitySeven
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// The help shown for a page that has none of its own.
    /// </summary>
    public partial class GenericHelp : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenericHelp"/> class.
        /// </summary>
        public GenericHelp()
        {
            this.InitializeComponent();
            // The title and blocks are read from resources once, at construction.
            this.HelpTitle.Text = Properties.Resources.GenericHelpTitle;
            // The six help blocks appear in this fixed order, each as its own wrapping text with a
            // 10-unit gap below it.
            foreach (var block in new[]
            {
                Properties.Resources.GenericHelpBlock1, Properties.Resources.GenericHelpBlock2, Properties.Resources.GenericHelpBlock3,
                Properties.Resources.GenericHelpBlock4, Properties.Resources.GenericHelpBlock5, Properties.Resources.GenericHelpBlock6
            })
            {
                this.HelpBlocks.Children.Add(new TextBlock { Text = block, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) });
            }
        }
    }
}
