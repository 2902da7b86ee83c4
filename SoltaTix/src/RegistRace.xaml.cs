/*
 * A startup window for machine registration: it skips itself when an access key already exists,
 * and otherwise lets the user bind the machine with a key before moving on to StartWindow.
 */
using DAL;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SoltaTix
{
    /// <summary>
    /// RegistRace.xaml 的交互逻辑
    /// </summary>
    public partial class RegistRace : Window
    {
        public RegistRace()
        {
            // If already registered, the controls are never built and this window hands over to
            // StartWindow at once.
            if(!checkRaceRegisted())
            {
                InitializeComponent();
            }
            else
            {
                new StartWindow().Show();
                this.Close();
            }
        }

        private bool checkRaceRegisted()
        {
            // Any non-empty access key counts as registered; its content is not checked.
            if (string.IsNullOrEmpty(KnightRequest.accessKey))
                return false;
            else
                return true;
        }

        private void btCommit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If BindMachine throws, the next two lines are skipped and this window stays
                // open, so the user can correct the key and retry.
                KnightRequest.BindMachine(tbBindingKey.Text);
                new StartWindow().Show();
                this.Close();
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
        }
    }
}
