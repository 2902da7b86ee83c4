/*
 * A WPF page that shows one travel order's detail for staff and lets them act on it. It loads the
 * order, its customer, crowdfunding horse entries, students and course sessions from the admin
 * API. Bind fills the page and runs again after each action that changes the order. The data field
 * it sets is the shared state the refund, confirm and print handlers read. Images are taken from a
 * cache folder under the working directory, resolved by GetCachePath, or are downloaded and handed
 * to callbacks. Refunds and trip confirmations each write balance log entries through OrderManage
 * and then print a receipt.
 */
using Common;
using DAL;
using DAL.Model;
using SoltaTix.Apis;
using SoltaTix.Dialog;
using SoltaTix.Pages;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SoltaTix.Pages
{
	/// <summary>
	/// Interaction logic for TravelVIPCourseBookDetailPage.xaml
	/// </summary>
	public partial class TravelVIPCourseBookDetailPage : Page
	{
		/// <summary>
		/// Search page instance that the back button navigates to, so the user returns to that same
		/// page object.
		/// </summary>
		private OrderSearchPage parent;
		/// <summary>
		/// Null until the first successful Bind. The refund and confirm handlers check it before
		/// use.
		/// </summary>
		private DAL.Model.TravelDetailResult data;
		private int travelId;
		private DAL.Model.v_UserInfo user;
		/// <summary>
		/// Bound once to Items in the constructor. Bind clears and refills this same collection
		/// instead of replacing the list's source.
		/// </summary>
		private ObservableCollection<DAL.Model.CourseBookItemResult> itemSource = new ObservableCollection<CourseBookItemResult>();

		public TravelVIPCourseBookDetailPage(int id, OrderSearchPage parent)
		{
			this.InitializeComponent();
			this.parent = parent;
			this.travelId = id;
			this.Items.ItemsSource = this.itemSource;
			// Loading is deferred to Loaded, so the API calls start once the page is in the visual
			// tree rather than during construction.
			this.Loaded += this.TravelVIPCourseBookDetailPage_Loaded;
		}

		private void TravelVIPCourseBookDetailPage_Loaded(object sender, RoutedEventArgs e)
		{
			this.Bind();
		}

		/// <summary>
		/// Loads the order detail and then the course sessions. It runs again after a refund, after
		/// a trip confirmation and after a session dialog returns true, which is why itemSource is
		/// cleared before it is refilled. A not-logged-in error logs out and any other error is
		/// shown; LoadingHide runs before the status check, so a failed status leaves the page
		/// unchanged.
		/// </summary>
		private async void Bind()
		{
			try
			{
				App.mainWindow.LoadingShow("加载中..");
				CallDataResult<TravelDetailResult> result = await App.admin.GetTravelDetailAsync(this.travelId);
				App.mainWindow.LoadingHide();
				if (result.status > 0)
				{
					this.data = result.data;
					this.tbArriveTime.Text = string.Concat("预计到达：", this.data.order.arrivetime);
					DateTime dateTime;
					// An arrive time that fails to parse keeps the default background. Only a
					// parsed time already in the past turns the label red.
					if (DateTime.TryParse(this.data.order.arrivetime, out dateTime) && DateTime.Now > dateTime)
					{
						this.tbArriveTime.Background = new SolidColorBrush(Color.FromRgb(255, 99, 91));
					}
					this.ordertitle.Text = this.data.order.ordertitle;
					this.tbOrderCode.Text = this.data.order.ordercode;
					this.tbOrderCreate.Text = string.Concat("预约日期：", this.data.order.appointdate.ToString("yyyy-MM-dd"));
					this.user = this.data.user;
					this.tbUserMobile.Text = this.user.mobile;
					// Only null triggers the fallback, so an empty username is still shown as is.
					this.tbUserName.Text = this.user.username ?? this.user.nickname2 ?? this.user.nickname;
					// The avatar is set through the callback. If it has to be downloaded, it can
					// arrive after Bind has finished.
					this.getBitmapImage(this.user.headurl, (BitmapImage img) => this.imgUserHead.Source = img);
					this.tbHonour.Text = this.data.honour;
					this.panelHonour.Visibility = (string.IsNullOrEmpty(this.data.honour) ? Visibility.Collapsed : Visibility.Visible);
					this.tbPrice.Text = string.Format("{0:N2}元", this.data.order.price);
					this.tbPayedAmount.Text = string.Format("{0:N2}元", this.data.order.payedAmount);
					this.tbCouponsAmount.Text = string.Format("{0:N2}元", this.data.order.coupons_amount);
					this.tbRefundAmount.Text = string.Format("{0:N2}元 (手续费：{1:N2}元)", this.data.order.refund_amount, this.data.order.deduct_amount);
					DAL.Model.v_CrowdfundingUsers[] crowdfundingUsers = this.data.crowdfundingUsers;
					// Each entry becomes an anonymous object with a single name string. "(已过期)" is
					// appended when next_brand_resettime is before today. A null array clears the
					// list.
					this.horseList.ItemsSource = crowdfundingUsers == null ? null :
						from h in crowdfundingUsers
						select new { name = string.Format("马匹「{0}」;有效期:{1:yyyy.MM.dd}{2}", h.horsename, h.next_brand_resettime, (h.next_brand_resettime < DateTime.Today ? "(已过期)" : "")) };
					// The confirm-trip button is offered only while the itinerary status is 0.
					this.btnComplate.Visibility = (this.data.travelItinerary.status == 0 ? Visibility.Visible : Visibility.Collapsed);
					// Refund is offered only when an order exists, payment_status is 2 and the
					// order is not already refunded.
					this.btnRefund.Visibility = (this.data.order == null || this.data.order.payment_status != 2 || this.data.order.refunded ? Visibility.Collapsed : Visibility.Visible);
					this.btnPrint.Visibility = Visibility.Visible;
					CallMulDataResult<CourseBookItemResult> courseBooks = await App.admin.GetOrderCourseBookListAsync(this.data.order.ordercode);
					List<TravelVIPCourseBookDetailPage.StudentInfo> studentInfos = new List<TravelVIPCourseBookDetailPage.StudentInfo>();
					// Clearing happens after the session request returns, so the old rows stay
					// visible while it is pending.
					this.itemSource.Clear();
					// A null datas array throws here and is shown as a load failure.
					foreach (CourseBookItemResult courseBookItemResult in courseBooks.datas)
					{
						this.itemSource.Add(courseBookItemResult);
					}
					foreach (DAL.Model.v_StudentInfo v_StudentInfo in this.data.students)
					{
						studentInfos.Add(new TravelVIPCourseBookDetailPage.StudentInfo(v_StudentInfo));
					}
					this.Students.ItemsSource = studentInfos;
				}
			}
			catch (KnightNotLoginException)
			{
				App.Unlogin();
			}
			catch (Exception exception)
			{
				App.mainWindow.LoadingHide();
				MessageBox.Show(exception.Message, "加载失败", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// Maps 1 and 2 to the two ride-card owner labels. Any other value gives "-".
		/// </summary>
		private string GetRideCardOwnerDisplay(int val)
		{
			switch (val)
			{
				case 1:
				{
					return "骑行券本人";
				}
				case 2:
				{
					return "非骑行券本人";
				}
			}
			return "-";
		}

		private void btnBack_MouseDown(object sender, MouseButtonEventArgs e)
		{
			App.mainWindow.navigate(this.parent);
		}

		private async void Confirm_Click(object sender, RoutedEventArgs e)
		{
		}

		private void Items_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			object selectedItem = ((Selector)sender).SelectedItem;
			if (selectedItem != null)
			{
				// Resetting the selection lets the same session be clicked again. The reset raises
				// this handler once more with a null item, which the null check ignores.
				this.Items.SelectedIndex = -1;
				// Only a dialog result of true reloads the page. False or null leaves it as it is.
				if ((new CourseProcessDialog((CourseBookItemResult)selectedItem)).ShowDialog() == true)
				{
					this.Bind();
				}
			}
		}

		/// <summary>
		/// Appends imagePath to "&lt;cwd&gt;/cache" by plain concatenation, so the path is expected
		/// to start with a separator. For example, "/img/a.png" resolves to
		/// &lt;cwd&gt;/cache/img/a.png. It returns null when the path cannot be resolved or lands
		/// outside the cache folder.
		/// </summary>
		private static string GetCachePath(string imagePath)
		{
			string path;
			string cacheDir;
			try
			{
				cacheDir = System.IO.Path.GetFullPath(string.Concat(Environment.CurrentDirectory, "/cache"));
				path = System.IO.Path.GetFullPath(string.Concat(Environment.CurrentDirectory, "/cache", imagePath));
			}
			catch (Exception)
			{
				// GetFullPath throws on malformed or illegal paths. Such input gives null instead
				// of an exception.
				return null;
			}
			// The prefix ends with a separator, so a sibling such as "cache2" fails the test, and
			// "/../x.png" (resolving to <cwd>/x.png) fails too. A null or empty imagePath also
			// gives null, because the bare cache folder lacks the trailing separator.
			string prefix = cacheDir.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
			if (!path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}
			return path;
		}

		/// <summary>
		/// When GetCachePath returns null the callback is never called and the image stays unset. A
		/// cached file is delivered synchronously. Otherwise DownloadImageAsync is given the cache
		/// path and the callback.
		/// </summary>
		private void getBitmapImage(string imagePath, Action<BitmapImage> callback)
		{
			string cachePath = TravelVIPCourseBookDetailPage.GetCachePath(imagePath);
			if (cachePath == null)
			{
				return;
			}
			if (System.IO.File.Exists(cachePath))
			{
				callback(new BitmapImage(new Uri(cachePath)));
				return;
			}
			WebRequest.SysSourceRequest.DownloadImageAsync(imagePath, cachePath, (BitmapImage res) => {
				callback(res);
			});
		}

		private async void btnRefund_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this.data != null && this.data.order != null)
				{
					// The refund preview request runs before the loading indicator is shown. The
					// user sees its amounts and must confirm before anything is submitted.
					OrderRefundResult refundCheck = await App.admin.OrderCheckRefund(this.data.order.id);
					if (MessageConfirmDialog.Show("确认退款吗？", string.Concat(new string[] { "订单支付金额:", this.data.order.real_amount.ToString("F2"), "元\r\n退款金额:", refundCheck.refund_amount.ToString("F2"), "元\r\n退款手续费:", refundCheck.refund_fee.ToString("F2"), "元" })) == true)
					{
						App.mainWindow.LoadingShow("提交中..");
						OrderRefundResult refund = await App.admin.OrderRefundAsync(this.data.order.ordercode, "");
						App.mainWindow.LoadingHide();
						// A completed refund logs amount plus fee as balance, otherwise as
						// pending. With refund_amount 90 and fee 10: completed gives balance 100
						// and pending 0; not completed gives balance 0 and pending 100.
						decimal balance = (refund.completed ? refund.refund_amount + refund.refund_fee : 0m);
						decimal pending = (refund.completed ? 0m : refund.refund_amount + refund.refund_fee);
						OrderManage.CreateBalanceLog(App.admin, this.data.order.id.Int2Guid(), OnlineOperates.Refund, CategoryType.Online, (OrderType)this.data.order.typeid, (PayID)refund.payment_id, 0m, balance, pending, refund.refund_fee, DateTime.Now, true);
						MessageDialog.Show("退款", "退款成功！");
						// The refunded flag is passed explicitly because data still holds the
						// order as it was before the refund. Calling the Loaded handler then
						// reruns Bind.
						this.print(true, true);
						this.TravelVIPCourseBookDetailPage_Loaded(null, null);
					}
				}
			}
			catch (KnightNotLoginException)
			{
				App.mainWindow.LoadingHide();
				App.Unlogin();
			}
			catch (Exception exception)
			{
				App.mainWindow.LoadingHide();
				MessageBox.Show(exception.Message, "退款失败", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		private async void btnComplate_Click(object sender, RoutedEventArgs e)
		{
			if (this.data != null)
			{
				if (MessageConfirmDialog.Show("确认行程", "确认该行程吗？") == true)
				{
					// The indicator is shown before the try, and each catch hides it again.
					App.mainWindow.LoadingShow("提交中..");
					try
					{
						CallDataResult<OrderPaymentResult[]> result = await App.admin.TravelComplateAsync(this.data.travelItinerary.id);
						App.mainWindow.LoadingHide();
						if (result.status <= 0)
						{
							MessageBox.Show(result.message, "行程确认失败", MessageBoxButton.OK, MessageBoxImage.Hand);
						}
						else
						{
							// One balance log per payment, counting only the unrefunded part. For
							// example, value 200 with refundedAmount 50 logs 150.
							foreach (OrderPaymentResult orderPaymentResult in result.data)
							{
								OrderManage.CreateBalanceLog(App.admin, this.data.order.id.Int2Guid(), OnlineOperates.Complete, CategoryType.Online, (OrderType)this.data.order.typeid, (PayID)orderPaymentResult.payid, orderPaymentResult.value - orderPaymentResult.refundedAmount, 0m, 0m, 0m, DateTime.Now, true);
							}
							MessageDialog.Show("确认行程", "行程确认成功！");
							// Bind starts first but yields at its first await, so the printout is
							// built from the data held before the reload.
							this.TravelVIPCourseBookDetailPage_Loaded(null, null);
							this.print(true, false);
						}
					}
					catch (KnightNotLoginException)
					{
						App.mainWindow.LoadingHide();
						App.Unlogin();
					}
					catch (Exception exception)
					{
						App.mainWindow.LoadingHide();
						MessageBox.Show(exception.Message, "行程确认失败", MessageBoxButton.OK, MessageBoxImage.Hand);
					}
				}
			}
		}

		private void btnPrint_Click(object sender, RoutedEventArgs e)
		{
			// A manual reprint prints once and takes its refunded state from the loaded order.
			this.print(false, this.data.order.refunded);
		}

		/// <summary>
		/// Orders that are not classes print a travel receipt from their appointments. Class orders
		/// fetch their course bookings and print a course receipt. Both paths turn each payment
		/// into a (description, value, 0) tuple.
		/// </summary>
		private async void print(bool twice, bool refunded = false)
		{
			if (this.data.order.typeid != (int)OrderType.Classes)
			{
				Tuple<string, decimal, decimal>[] payments = this.data.orderPayments.Select<OrderPaymentResult, Tuple<string, decimal, decimal>>((OrderPaymentResult p) => new Tuple<string, decimal, decimal>(EnumUtil.GetDescription((PayID)p.payid, true), p.value, 0m)).ToArray<Tuple<string, decimal, decimal>>();
				ProjectInfo[] projectInfoArray = this.data.appointments.Select<OrderInfo_Projects, ProjectInfo>((OrderInfo_Projects p) => {
					ProjectInfo projectInfo = new ProjectInfo()
					{
						title = p.title,
						price = p.price,
						count = 1,
						discount = 0m,
						discountRate = 0m
					};
					if (!string.IsNullOrEmpty(p.timeids))
					{
						// Each comma-separated hour becomes a 45-minute slot label: "9,14" gives
						// "9:00-9:45" and "14:00-14:45". Empty entries are dropped.
						projectInfo.times = p.timeids.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select<string, string>((string pp) => string.Format("{0}:00-{0}:45", int.Parse(pp))).ToArray<string>();
					}
					return projectInfo;
				}).ToArray<ProjectInfo>();
				PrintHelper.PrintTravel(this.data.order.id, this.data.order.ordercode, this.data.order.price, projectInfoArray, payments, twice, refunded);
			}
			else
			{
				CallMulDataResult<CourseBookItemResult> courseBooks = await App.admin.GetCourseBookListByOrderAsync(this.data.order.ordercode, App.Unlogin);
				PrintHelper.PrintCourse(this.data.order.id, this.data.order.ordercode, this.data.order.price, courseBooks.datas, (
					from p in this.data.orderPayments
					select new Tuple<string, decimal, decimal>(EnumUtil.GetDescription((PayID)p.payid, true), p.value, 0m)).ToArray<Tuple<string, decimal, decimal>>(), twice, refunded);
			}
		}

		private void Image_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Image source = (Image)sender;
			// The clicked image's Tag is passed as text to the viewer, together with its current
			// source.
			ImageShowDialog.Show(source.Tag.ToString(), (BitmapImage)source.Source);
		}

		private void btnUser_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
		}

		/// <summary>
		/// GetProjectType maps ProjectType.预约 to "教练" and three other types to their own labels.
		/// Any unmatched value falls back to "预约".
		/// </summary>
		private class Appointments
		{
			public string title
			{
				get;
				set;
			}

			public string projectType
			{
				get;
				set;
			}

			public string count
			{
				get;
				set;
			}

			public string timeids
			{
				get;
				set;
			}

			public Visibility limitOneself
			{
				get;
				set;
			}

			public static string GetProjectType(int type)
			{
				switch (type)
				{
					case (int)ProjectType.预约:
					{
						return "教练";
					}
					case (int)ProjectType.马匹:
					{
						return "马匹";
					}
					case (int)ProjectType.商品:
					{
						return "商品";
					}
					case (int)ProjectType.门票:
					{
						return "门票";
					}
				}
				return "预约";
			}
		}

		/// <summary>
		/// Raises a change notification when headImage is set, so a binding updates once a download
		/// completes. The type label comes from GetVIPTypeDisplay.
		/// </summary>
		private class VipPhoto : NotifyProperty
		{
			private BitmapImage _headImage;

			public BitmapImage headImage
			{
				get
				{
					return this._headImage;
				}
				private set
				{
					this._headImage = value;
					this.onPropertyChanged(new PropertyChangedEventArgs("headImage"));
				}
			}

			public string type
			{
				get;
				private set;
			}

			public VipPhoto(v_Race_UserInfo item, int type)
			{
				this.type = this.GetVIPTypeDisplay(type);
				if (!string.IsNullOrEmpty(item.identityImage))
				{
					string cachePath = TravelVIPCourseBookDetailPage.GetCachePath(item.identityImage);
					if (cachePath == null)
					{
					}
					else if (System.IO.File.Exists(cachePath))
					{
						this.headImage = new BitmapImage(new Uri(cachePath));
					}
					else
					{
						WebRequest.SysSourceRequest.DownloadImageAsync(item.identityImage, cachePath, (BitmapImage res) => {
							this.headImage = res;
						});
					}
				}
			}

			protected string GetVIPTypeDisplay(int type)
			{
				switch (type)
				{
					// Both gift-activity types share the "附属人" label. Unlisted types show "未知".
					case (int)RaceCrowdfindingType.骑行分摊人:
					{
						return "本人";
					}
					case (int)RaceCrowdfindingType.营地分摊人_赠送活动:
					case (int)RaceCrowdfindingType.主分摊人_赠送活动:
					{
						return "附属人";
					}
				}
				return "未知";
			}
		}

		private class StudentInfo : NotifyProperty
		{
			private BitmapImage _avatar;

			private string _realname;

			private string _sex;

			private DateTime? _birthday;

			public BitmapImage avatar
			{
				get
				{
					return this._avatar;
				}
				private set
				{
					this._avatar = value;
					this.onPropertyChanged(new PropertyChangedEventArgs("avatar"));
				}
			}

			public string realname
			{
				get
				{
					return this._realname;
				}
				set
				{
					this._realname = value;
					this.onPropertyChanged(new PropertyChangedEventArgs("realname"));
				}
			}

			/// <summary>
			/// Write-only, because age is computed from the stored birthday. Setting it raises the
			/// notification for age rather than for a birthday property.
			/// </summary>
			private DateTime? Birthday
			{
				set
				{
					this._birthday = value;
					this.onPropertyChanged(new PropertyChangedEventArgs("age"));
				}
			}

			public string age
			{
				get
				{
					// Counts calendar years only. Someone born in December of one year is shown as
					// ten years old in January ten years later, before that birthday has passed.
					string str = !this._birthday.HasValue ? "- " : (DateTime.Today.Year - this._birthday.Value.Year).ToString();
					return str + "岁";
				}
			}

			public string sex
			{
				get
				{
					return this._sex;
				}
				set
				{
					this._sex = value;
					this.onPropertyChanged(new PropertyChangedEventArgs("sex"));
				}
			}

			public StudentInfo(v_StudentInfo item)
			{
				if (!string.IsNullOrEmpty(item.avatar))
				{
					string cachePath = TravelVIPCourseBookDetailPage.GetCachePath(item.avatar);
					if (cachePath == null)
					{
					}
					else if (System.IO.File.Exists(cachePath))
					{
						this.avatar = new BitmapImage(new Uri(cachePath));
					}
					else
					{
						WebRequest.SysSourceRequest.DownloadImageAsync(item.avatar, cachePath, (BitmapImage res) => {
							this.avatar = res;
						});
					}
				}
				// Falls back to name when realname is null. A sex of 2 shows "女" and every other
				// value, including 0, shows "男".
				this.realname = item.realname ?? item.name;
				this.sex = (item.sex == 2 ? "女" : "男");
				this.Birthday = item.birthday;
			}
		}
	}
}
