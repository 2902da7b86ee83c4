/*
 * Lets the user enter a mobile number and remark for one order, optionally prefilled from an
 * existing remark. Commit sends them through App.admin.OrderRemarkCommit, copies the returned
 * record into a new OrderRemark, saves it in the local database and exposes it as Result.
 */
using DAL;
using DAL.DataContext;
using DAL.Model;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SoltaTix.Controls;
using System.Data.Entity;

namespace SoltaTix.Dialog
{
    public partial class AddRemarkDialog : BaseDialog
    {
        /// <summary>
        /// The order whose orderNO the remark is committed against, fixed when the dialog is built.
        /// </summary>
        private readonly OrderDetail _orderDetail;
        public AddRemarkDialog(OrderDetail orderDetail, OrderRemark orderRemark)
        {
            _orderDetail = orderDetail;
            InitializeComponent();
            // A null remark leaves both boxes empty, so the dialog starts as a new remark.
            if (orderRemark != null)
            {
                tbMobile.Text = orderRemark.mobile;
                tbRemark.Text = orderRemark.remark;
            }
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public OrderRemark Result { get; private set; }
        private void Commit_Click(object sender, RoutedEventArgs e)
        {
            var data = App.admin.OrderRemarkCommit(_orderDetail.orderNO, tbMobile.Text, tbRemark.Text);
            // A null reply means the remote commit failed, so nothing is stored locally and the
            // dialog stays open for another try.
            if (data == null)
            {
                MessageBox.Show("备注提交失败", "提示", MessageBoxButton.OK);
                return;
            }
            // The local row keeps the id and creation fields the server returned, so it mirrors
            // the remote record.
            var result = new OrderRemark { id = data.id, ordercode = data.ordercode, mobile = data.mobile, remark = data.remark, creator = data.creator, create_by = data.create_by, create_on = data.create_on };
            using(BaseEntities entities = BaseEntities.Create())
            {
                entities.OrderRemark.Add(result);
                entities.SaveChanges();
            }
            MessageBox.Show("备注提交成功", "提示", MessageBoxButton.OK);
            Result = result;
            DialogResult = false;
        }

    }
}
