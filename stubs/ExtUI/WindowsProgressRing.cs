// Stand-in for NMT.Wpf.Controls.WindowsProgressRing (an outside WPF control library): an indeterminate
// spinning ring, drawn as an arc that turns once a second while the control is visible.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace NMT.Wpf.Controls
{
    /// <summary>
    /// Indeterminate progress ring.
    /// </summary>
    public class WindowsProgressRing : FrameworkElement
    {
        private readonly RotateTransform _Rotation = new RotateTransform();

        public WindowsProgressRing()
        {
            RenderTransform = _Rotation;
            RenderTransformOrigin = new Point(0.5, 0.5);
            IsVisibleChanged += OnIsVisibleChanged;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double radius = Math.Max(0, Math.Min(ActualWidth, ActualHeight) / 2 - 1.5);
            Point center = new Point(ActualWidth / 2, ActualHeight / 2);
            StreamGeometry arc = new StreamGeometry();
            using (StreamGeometryContext context = arc.Open())
            {
                context.BeginFigure(new Point(center.X, center.Y - radius), false, false);
                context.ArcTo(new Point(center.X + radius, center.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true, false);
            }
            drawingContext.DrawGeometry(null, new Pen(SystemColors.HighlightBrush, 3), arc);
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DoubleAnimation spin = IsVisible ? new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever } : null;
            _Rotation.BeginAnimation(RotateTransform.AngleProperty, spin);
        }
    }
}
