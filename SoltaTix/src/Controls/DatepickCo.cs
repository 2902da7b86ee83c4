/*
 * Replaces the picker's template in code with a DockPanel holding two step buttons and a centred
 * label bound to SelectedDate. The template has no calendar drop-down, and the picker starts on
 * the first of the current month.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SoltaTix.Controls
{
    /// <summary>
    /// The month form of a DatePicker: the two buttons step SelectedDate one month back or on,
    /// raising SelectedDateChanged; Text reads and shows the month as "yyyy年MM月".
    /// </summary>
    public class DatepickCo : DatePicker
    {
        private const string format = "yyyy年MM月";

        public DatepickCo()
        {
            var label = new FrameworkElementFactory(typeof(TextBlock));
            label.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            label.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            // TemplatedParent binds the label to this picker's own SelectedDate, and it uses the
            // same format as Text, so both read alike.
            label.SetBinding(TextBlock.TextProperty, new Binding("SelectedDate") { RelativeSource = RelativeSource.TemplatedParent, StringFormat = format });
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(StepButton("<", -1, Dock.Left));
            panel.AppendChild(StepButton(">", 1, Dock.Right));
            // Because it is added last, the label fills the panel's middle (LastChildFill defaults
            // to true).
            panel.AppendChild(label);
            Template = new ControlTemplate(typeof(DatePicker)) { VisualTree = panel };
            // Every value set here or through Text falls on day 1, so stepping never clips a day
            // the way 31 January plus one month lands on 28 or 29 February.
            SelectedDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        }

        private FrameworkElementFactory StepButton(string content, int months, Dock dock)
        {
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(ContentControl.ContentProperty, content);
            button.SetValue(WidthProperty, 24.0);
            button.SetValue(DockPanel.DockProperty, dock);
            // SelectedDate.Value throws if the date has been cleared to null.
            button.AddHandler(Button.ClickEvent, new RoutedEventHandler((s, e) => SelectedDate = SelectedDate.Value.AddMonths(months)));
            return button;
        }

        /// <summary>
        /// The new keyword hides DatePicker.Text, so code that holds this control as a DatePicker
        /// reaches the base property instead.
        /// </summary>
        public new string Text
        {
            get { return SelectedDate.Value.ToString(format); }
            // Text in any other form throws FormatException; a valid month text sets the first day
            // of that month.
            set { SelectedDate = DateTime.ParseExact(value, format, CultureInfo.InvariantCulture); }
        }
    }
}
