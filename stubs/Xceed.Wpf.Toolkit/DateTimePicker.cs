// Stand-in for the DateTimePicker of the Xceed WPF toolkit (Xceed.Wpf.Toolkit), which no package
// registry serves here. Only what SoltaTix uses: Value, Format (Custom) and FormatString. The box
// shows Value in FormatString and reads typed text back with it; the ▼ button opens a calendar that
// sets the date and keeps the time of day.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Calendar = System.Windows.Controls.Calendar;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public enum DateTimeFormat
    {
        Custom
    }

    public class DateTimePicker : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DateTimePicker)d).OnValueChanged()));

        private readonly TextBox textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
        private readonly Calendar calendar = new Calendar();
        private readonly Popup popup = new Popup { StaysOpen = false };
        private string formatString;
        private bool typing;

        public DateTimePicker()
        {
            // Only a calendar drops down and there are no up/down spinners; the Xceed picker also
            // offers time selection and spinner buttons.
            var button = new ToggleButton { Content = "▼", Width = 24 };
            popup.PlacementTarget = this;
            popup.Child = calendar;
            button.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("IsOpen") { Source = popup, Mode = System.Windows.Data.BindingMode.TwoWay });

            var panel = new DockPanel();
            DockPanel.SetDock(button, Dock.Right);
            panel.Children.Add(button);
            panel.Children.Add(popup);
            panel.Children.Add(textBox);
            Content = panel;

            textBox.TextChanged += (s, e) => ReadText();
            textBox.LostFocus += (s, e) => ShowValue();
            calendar.SelectedDatesChanged += (s, e) =>
            {
                if (calendar.SelectedDate == null) return;
                Value = calendar.SelectedDate.Value.Date + (Value?.TimeOfDay ?? TimeSpan.Zero);
                popup.IsOpen = false;
            };
        }

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Format is stored but never read, so the box always uses FormatString; the Xceed picker
        /// uses FormatString only when Format is Custom and otherwise formats by Format.
        /// </summary>
        public DateTimeFormat Format { get; set; }

        public string FormatString
        {
            get { return formatString; }
            set { formatString = value; ShowValue(); }
        }

        private void OnValueChanged()
        {
            calendar.SelectedDate = Value?.Date;
            calendar.DisplayDate = Value ?? DateTime.Today;
            // While the user types, the text is theirs; it is redrawn when the box loses focus.
            if (!typing) ShowValue();
        }

        private void ShowValue()
        {
            typing = true;
            textBox.Text = Value == null ? "" : Value.Value.ToString(formatString, CultureInfo.CurrentCulture);
            typing = false;
        }

        private void ReadText()
        {
            if (typing) return;
            string text = textBox.Text.Trim();
            DateTime time;
            typing = true;
            if (text.Length == 0)
                Value = null;
            else if (formatString == null
                ? DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out time)
                : DateTime.TryParseExact(text, formatString, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out time))
                Value = time;
            typing = false;
        }
    }
}
