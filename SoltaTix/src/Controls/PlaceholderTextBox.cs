using System.Windows.Controls;

namespace SoltaTix.Controls
{
    /// <summary>
    /// The views' input box. No view sets a placeholder, so it is a plain TextBox.
    /// </summary>
    public class PlaceholderTextBox : TextBox
    {
    }
}
