// Stand-in for the Xceed WPF toolkit: maps its XAML namespace to the two controls the program
// uses, BusyIndicator and DateTimeUpDown, in their plainest working form.
using System;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Shows its content; no busy overlay is drawn.
    /// </summary>
    public class BusyIndicator : ContentControl
    {
    }

    /// <summary>
    /// A text box holding a date and time: Value is the text parsed in the current culture, or
    /// null when the text is not a date.
    /// </summary>
    public class DateTimeUpDown : TextBox
    {
        public DateTime? Value
        {
            get
            {
                DateTime value;
                return DateTime.TryParse(Text, out value) ? value : (DateTime?)null;
            }
            set { Text = value.HasValue ? value.Value.ToString() : string.Empty; }
        }
    }
}
