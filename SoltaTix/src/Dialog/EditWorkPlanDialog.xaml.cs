/*
 * Edits an existing work plan, or creates a new one when no record is passed in. The constructor
 * only stores the record and sets the title, and the Loaded handler fills the fields.
 * Confirm_Click then sends the fields to App.admin.EditWorkPlan while the main window shows a
 * loading overlay.
 */
using SoltaTix.Apis;
using NLog;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace SoltaTix.Dialog
{
    /// <summary>
    /// EditWorkPlanDialog.xaml 的交互逻辑
    /// </summary>
    public partial class EditWorkPlanDialog : BaseDialog
    {
        private DAL.Model.RaceWorkPlanResult data;
        Regex regex = new Regex(@"\d");

        public EditWorkPlanDialog(DAL.Model.RaceWorkPlanResult data = null)
        {
            InitializeComponent();
            timePicker.Format = Xceed.Wpf.Toolkit.DateTimeFormat.Custom;
            timePicker.FormatString = "yyyy年MM月dd日 HH:mm";
             this.data = data;

            tbTitle.Text = (data == null ? "新增" : "修改") + "工作计划";
            this.Loaded += EditWorkPlanDialog_Loaded;
        }

        private void EditWorkPlanDialog_Loaded(object sender, RoutedEventArgs e)
        {
            if (data != null)
            {
                
                timePicker.Value = data.appointTime;
                txtMobile.Text = data.mobile;
                txtCoach.Text = data.coach;
                txtHorse.Text = data.horse;
                txtRemark.Text = data.remark;
            }
            else
            {
                // New plans default to midnight at the start of tomorrow, since DateTime.Today
                // carries no time of day.
                timePicker.Value = DateTime.Today.AddDays(1);//默认明天
            }
        }

        async private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            DateTime? time = timePicker.Value;
            if (time == null)
            {
                MessageBox.Show("必须选择时间");
                return;
            }

            try
            {
                App.mainWindow.LoadingShow("提交中");
                //关掉但留一个正常的窗体不关，要不都关了App.mainWindow就为null啦
                this.Opacity = 0;

                // Without a record the id sent is 0, and the dialog closes only after the call
                // completes without throwing.
                await App.admin.EditWorkPlan(data?.id ?? 0, timePicker.Value.Value, txtMobile.Text, txtCoach.Text, txtHorse.Text, txtRemark.Text);

                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                // On failure the dialog is made visible again so the user can correct the fields
                // and retry; the finally block hides the overlay in both cases.
                this.Opacity = 1;
                MessageBox.Show(ex.Message, "发生错误");
            }
            finally { App.mainWindow.LoadingHide(); }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void txtMobile_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks a text input event whose text contains no digit.
            if (!regex.IsMatch(e.Text)) e.Handled = true;
        }

        async private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
