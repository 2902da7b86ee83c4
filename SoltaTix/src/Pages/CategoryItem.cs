/*
 * View-model types for a category list: CategoryItem holds one category with its sub-items and a
 * selection flag that notifies bindings when it changes, and NodeItem wraps a Node with the style,
 * brush and z-order used to display it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using DAL.Model;
namespace SoltaTix.Pages
{
    /// <summary>
    /// 分类和工具 列表
    /// </summary>
    public class CategoryItem : DAL.Model.NotifyProperty
    {
        private bool _isCheck;
        public int id { get; set; }
        public string name { get; set; }
        public List<NodeItem> subNodes { get; set; }
        /// <summary>
        /// 是否选中的分类
        /// </summary>
        public bool isCheck
        {
            get
            {
                return _isCheck;
            }
            set
            {
                _isCheck = value;
                // The notification is raised on every assignment, even when the value is
                // unchanged, so bindings refresh each time.
                this.onPropertyChanged(new PropertyChangedEventArgs("isCheck"));
            }
        }
        /// <summary>
        /// 购买数量
        /// </summary>
        public int buyCount { get; set; }
        /// <summary>
        /// 分类是否线上菜
        /// </summary>
        public bool online { get; set; }
    }
    /// <summary>
    /// Plain holder with no change notification, so changes to its properties after binding are not
    /// reported to the view.
    /// </summary>
    public class NodeItem
    {
        /// <summary>
        /// 项目对象
        /// </summary>
        public Node data { get; set; }
        /// <summary>
        /// 样式类型
        /// </summary>
        public Style style { get; set; }
        /// <summary>
        /// 项目显示类型
        /// </summary>
        public bool isProject { get; set; }
        /// <summary>
        /// 背景色
        /// </summary>
        public System.Windows.Media.SolidColorBrush color { get; set; }
        /// <summary>
        /// 控件层级
        /// </summary>
        public int zIndex { get; set; }
    }
}
