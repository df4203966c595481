// Stand-in for Xceed.Wpf.Toolkit.ColorItem of the Extended WPF Toolkit, which NuGet does not serve here:
// only the members Infinity calls, a color with its display name.
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A color with its display name.
    /// </summary>
    public class ColorItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColorItem"/> class.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <param name="name">The display name.</param>
        public ColorItem(Color color, string name)
        {
            this.Color = color;
            this.Name = name;
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        public string Name { get; set; }
    }
}
