using System.Windows;
using System.Windows.Controls;
using System;


namespace System.Windows.Controls
{
    /// <summary>
    /// Enum for determining in which direction the contents of a ViewBox will
    /// be resized.  Relative to ViewBox.StretchDirection.
    /// </summary>
    public enum StretchDirection
    {
        /// <summary>
        /// Will only resize content to make it bigger.
        /// </summary>
        UpOnly,

        /// <summary>
        /// Will only resize content to make it smaller.
        /// </summary>
        DownOnly,

        /// <summary>
        /// Will resize content in all directions to fill the ViewBox.
        /// </summary>
        Both,
    }
}
