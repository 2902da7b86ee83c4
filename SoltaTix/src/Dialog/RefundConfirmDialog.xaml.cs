/*
 * Confirms a refund of a course booking. The constructor builds allTimes from the booking itself
 * plus its sub-bookings. For continuity courses it shows the slot list, where RadioButton_Click
 * switches between refunding everything and refunding picked slots. Confirm_Click sends the order
 * code and chosen book codes to CoursesRefundAsync. On success it prints a course slip, shows the
 * refunded amount and closes with DialogResult true. The static ShowDialog dims the parent window
 * while this dialog is open.
 */
using DAL.Model;
using SoltaTix.Apis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

/// <summary>
/// RefundConfirmDialog.xaml 的交互逻辑
/// </summary>
namespace SoltaTix.Dialog
{
    public partial class RefundConfirmDialog : BaseDialog
    {
        /// <summary>
        /// Booking being refunded. Read by IsContinuityTimes, the row list and Confirm_Click.
        /// </summary>
        private CourseBookItemResult _courseBookItemData;


        /// <summary>
        /// 当前课程的预约课的集合
        /// </summary>
        private List<RefundConfimData> allTimes = new List<RefundConfimData>();

        /// <summary>
        /// Row 0 is the booking itself, followed by any sub-bookings. All rows start selected to
        /// match 全部退款 being checked. The slot list (ctTimes) appears only for continuity courses.
        /// </summary>
        public RefundConfirmDialog(CourseBookItemResult courseBookItemData)
        {
            _courseBookItemData = courseBookItemData;
            InitializeComponent();
            // Only one of ctConfirm and ctTimes is visible. The row list is built either way.
            if (IsContinuityTimes)
            {
                ctConfirm.Visibility = Visibility.Hidden;
                ctTimes.Visibility = Visibility.Visible;
            }
            else
            {
                ctConfirm.Visibility = Visibility.Visible;
                ctTimes.Visibility = Visibility.Hidden;
            }
            allTimes.Add(new RefundConfimData(_courseBookItemData) { IsSelected = true });
            // A null or empty sub-booking array adds no rows.
            if (_courseBookItemData.SubUserCourseBookItems != null && _courseBookItemData.SubUserCourseBookItems.Length > 0)
            {
                allTimes.AddRange(_courseBookItemData.SubUserCourseBookItems.Select(c => new RefundConfimData(c) { IsSelected = true }));
            }
            items.ItemsSource = allTimes;
        }


        /// <summary>
        /// 判断是否为连续课
        /// </summary>
        private bool IsContinuityTimes
        {
            // Any non-empty continuityTimes value marks the course as continuous.
            get { return !string.IsNullOrEmpty(_courseBookItemData.continuityTimes); }
        }
        private async void Confirm_Click(object sender, RoutedEventArgs e)
        {
            LoadingDialogObject ldo = null;
            try
            {
                // The loading overlay is shown before the request and released in the finally
                // block.
                ldo = LoadingDialog.ShowLoading(this, null);
                string ordercode = _courseBookItemData.ordercode;
                // By default the whole booking is refunded through its own book code. This covers
                // non-continuity courses and the "all" choice.
                string bookcodes = _courseBookItemData.bookcode;
                if (this.IsContinuityTimes)
                {
                    if (this.rbPart.IsChecked == true)
                    {
                        // Joins the selected rows' codes, for example "B2,B3". In part mode
                        // RadioButton_Click clears and locks row 0, so only sub-bookings can be
                        // chosen.
                        var courseTimeIDs = allTimes.Where(c => c.IsSelected).Select(c => c.bookcode).ToArray();
                        // No request is sent when nothing is selected. The finally block still
                        // disposes the overlay.
                        if (courseTimeIDs.Length == 0) throw new Exception("必须至少选择一个时段");
                        bookcodes = string.Join(",", courseTimeIDs);
                    }
                }
                OrderRefundResult result = await App.admin.CoursesRefundAsync(ordercode, bookcodes);
                // The overlay is closed before any result message is shown.
                ldo.Close();
                // Any status of zero or above is treated as success.
                if (result.status >= 0)
                {
                    // A null VIPBookOrderid is passed as 1. The main booking is printed even for a
                    // partial refund.
                    PrintHelper.PrintCourse(_courseBookItemData.VIPBookOrderid ?? 1, _courseBookItemData.ordercode, _courseBookItemData.dis_amount, new ICourseTimeInfo[] { _courseBookItemData }, null, true, true);

                    MessageDialog.ShowDialog(this, "退款成功", string.Format("本次实际退款金额{0}", result.refund_amount));
                    this.DialogResult = true;
                }
                else
                {
                    MessageDialog.ShowDialog(this, "失败", "退款操作失败");
                }
            }
            finally
            {
                // Runs on success, failure or exception, so the overlay never outlives the
                // request.
                if (ldo != null)
                    ldo.Dispose();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Dims the parent to 0.2 for the duration of the modal dialog and restores it afterwards.
        /// </summary>
        public static bool? ShowDialog(Window parent, CourseBookItemResult courseBookItemData)
        {
            parent.Opacity = 0.2;
            RefundConfirmDialog dialog = new RefundConfirmDialog(courseBookItemData);
            var result = dialog.ShowDialog();
            parent.Opacity = 1;
            return result;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;

            // "All" selects every row and locks it. Any other radio button clears every row and
            // unlocks it for manual picking.
            if (rb.Name == "rbAll")
            {
                foreach (var item in allTimes)
                {
                    item.IsEnable = false;
                    item.IsSelected = true;
                }
            }
            else
            {
                foreach (var item in allTimes)
                {
                    item.IsSelected = false;
                    item.IsEnable = true;
                }
                // Row 0 stays unselected and locked in part mode, so the main booking code is
                // never sent with the picked slots.
                allTimes[0].IsEnable = false;
            }
        }
    }
}
