/*
 * Draws a spinner of nine dots on a circle and turns it in 36-degree steps on a UI-thread timer.
 * Loading lays out the dots. A visibility change starts or stops the timer, and unloading stops
 * it. Text reads and writes the inner text element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
 
 
namespace SoltaTix.Controls
{
    public partial class LoadingMask : UserControl
    {
        /// <summary>
        /// Created with ContextIdle priority on this control's Dispatcher, so ticks run on the UI
        /// thread after higher-priority work and can set SpinnerRotate directly.
        /// </summary>
        readonly DispatcherTimer animationTimer;
 
        public LoadingMask()
        {
            InitializeComponent();
 
            animationTimer = new DispatcherTimer(DispatcherPriority.ContextIdle, Dispatcher);
            animationTimer.Interval = new System.TimeSpan(0, 0, 0, 0, 90);
        }
 
        void Start()
        {
            // Start attaches the handler and Stop detaches it, so a stopped timer keeps no
            // reference to this handler.
            animationTimer.Tick += HandleAnimationTick;
            animationTimer.Start();
        }
 
        void Stop()
        {
            animationTimer.Stop();
            animationTimer.Tick -= HandleAnimationTick;
        }
 
        void HandleAnimationTick(object sender, System.EventArgs e)
        {
            // Adds 36 degrees every 90 ms and wraps with modulo, so the angle cycles 0, 36, … 324
            // and a full turn takes ten ticks, or 900 ms.
            SpinnerRotate.Angle = (SpinnerRotate.Angle + 36) % 360;
        }
 
        void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // The step is π/5, a tenth of a circle, so the nine dots fill nine of ten slots and
            // leave one gap.
            SetPosition(C0, System.Math.PI, 0, 0.6283185307179586d);
            SetPosition(C1, System.Math.PI, 1, 0.6283185307179586d);
            SetPosition(C2, System.Math.PI, 2, 0.6283185307179586d);
            SetPosition(C3, System.Math.PI, 3, 0.6283185307179586d);
            SetPosition(C4, System.Math.PI, 4, 0.6283185307179586d);
            SetPosition(C5, System.Math.PI, 5, 0.6283185307179586d);
            SetPosition(C6, System.Math.PI, 6, 0.6283185307179586d);
            SetPosition(C7, System.Math.PI, 7, 0.6283185307179586d);
            SetPosition(C8, System.Math.PI, 8, 0.6283185307179586d);
        }
 
        private void SetPosition(Ellipse ellipse, double offset, double posOffSet, double step)
        {
            // Places the dot on a circle of radius 50 centred at (50, 50). For posOffSet 0 the
            // angle is π, so Left is 50 + 0·50 = 50 and Top is 50 − 50 = 0, the top centre.
            ellipse.SetValue(Canvas.LeftProperty, 50 + System.Math.Sin(offset + posOffSet * (step)) * 50);
            ellipse.SetValue(Canvas.TopProperty, 50 + System.Math.Cos(offset + posOffSet * (step)) * 50);
        }
 
        void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }
 
        void HandleVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // NewValue carries the new IsVisible value, which is a bool.
            bool isVisible = (bool)e.NewValue;
 
            if (isVisible)
                Start();
            else
                Stop();
        }
 

        public string Text
        {
            get
            {
                return txtContent.Text;
            }
            set
            {
                txtContent.Text=value;
            }

        }
    }
}
