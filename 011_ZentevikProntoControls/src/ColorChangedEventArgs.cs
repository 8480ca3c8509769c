namespace Zentevik.Pronto.Controls
{
    using System;
    using System.Drawing;

    /// <summary>
    /// Event Args that is being passed from FavoriteColors to attached Controls/entities
    /// </summary>
    public class ColorChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Stored in a field so handlers can change the color after the args are created.
        /// </summary>
        private Color selectedColor;
        /// <summary>
        /// Gets or sets the color value.
        /// </summary>
        /// <value>The color.</value>
        public Color Color
        {
            get { return selectedColor; }
            set { selectedColor = value; }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ColorChangedEventArgs"/> class.
        /// </summary>
        /// <param name="clr">The color.</param>
        public ColorChangedEventArgs(Color clr)
        {
            selectedColor = clr;
        }
    }
}
