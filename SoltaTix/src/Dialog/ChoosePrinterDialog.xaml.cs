/*
 * Chooses the default printer: on each load it lists the local print queues and marks the one
 * whose name equals the printer stored in ConfigManage. When the user checks a radio button, it
 * saves the checked printer back to the config and closes with true. The items collection is bound
 * once in the constructor and refilled in place, so the view follows it without rebinding.
 */
using System.Linq;
using System.Windows;
using System.Printing;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// ChoosePrinterDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ChoosePrinterDialog : BaseDialog
    {
        private ObservableCollection<Printer> items = new ObservableCollection<Printer>();
        public ChoosePrinterDialog()
        {          
            InitializeComponent();
            this.itemsControl.ItemsSource = items;
            this.Loaded += ChoosePrinterDialog_Loaded;
        }

        private void ChoosePrinterDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing first keeps a repeated Loaded event from listing each printer twice.
            items.Clear();
            string currentPrinter = DAL.ConfigManage.GetPrintName();

            foreach (string printer in GetPrintList())
            {
                this.items.Add(new Printer() { name = printer, isChecked = currentPrinter == printer });
            }
        }

        private List<string> GetPrintList()
        {
            List<string> list = new List<string>();

            using (LocalPrintServer localPrintServer = new LocalPrintServer())
            using (PrintQueueCollection printQueuesOnLocalServer = localPrintServer.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local }))
                foreach (PrintQueue printer in printQueuesOnLocalServer)
                    list.Add(printer.Name);

            return list;
        }

        private class Printer : DAL.Model.NotifyProperty
        {
            private bool _isChecked;

            public string name { get; set; }

            public bool isChecked
            {
                get
                {
                    return _isChecked;
                }
                set
                {
                    _isChecked = value;
                    // Raising the change lets a binding on the row update when isChecked is set;
                    // name raises nothing, as it is only set when the row is created.
                    this.onPropertyChanged(new PropertyChangedEventArgs("isChecked"));
                }
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            if (((RadioButton)sender).IsChecked == true)
            {
                // Looks up the row whose isChecked is true rather than reading the sender; if none
                // is flagged, nothing is saved and the dialog stays open.
                Printer printer = items.SingleOrDefault(p => p.isChecked == true);

                if (printer != null)
                {
                    DAL.ConfigManage.SetPrinter(printer.name);
                    DialogResult = true;
                }
            }
        }
    }
}
