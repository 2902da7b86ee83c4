using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace SoltaTix.Controls
{
    /// <summary>
    /// A month picker: the two buttons step one month back or on; Text holds the month as "yyyy年MM月".
    /// </summary>
    public class DatepickCo : UserControl
    {
        private const string format = "yyyy年MM月";
        private readonly TextBlock label = new TextBlock { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
        private DateTime month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        public DatepickCo()
        {
            var prev = new Button { Content = "<", Width = 24 };
            var next = new Button { Content = ">", Width = 24 };
            prev.Click += (s, e) => Text = month.AddMonths(-1).ToString(format);
            next.Click += (s, e) => Text = month.AddMonths(1).ToString(format);
            DockPanel.SetDock(prev, Dock.Left);
            DockPanel.SetDock(next, Dock.Right);
            var panel = new DockPanel();
            panel.Children.Add(prev);
            panel.Children.Add(next);
            panel.Children.Add(label);
            Content = panel;
            label.Text = month.ToString(format);
        }

        public string Text
        {
            get { return label.Text; }
            set
            {
                month = DateTime.ParseExact(value, format, CultureInfo.InvariantCulture);
                label.Text = value;
            }
        }
    }
}
