using System.Windows.Controls;

namespace SierraControls
{
    /// <summary>
    /// The button used throughout Infinity's pages and title bar.
    /// </summary>
    public class SierraButton : Button
    {
    }
}
