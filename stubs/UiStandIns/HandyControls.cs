/*
 * Stand-in for the HandyControl package's LoadingCircle (namespace HandyControl.Controls), which
 * the package registry does not serve: a ring that spins while IsRunning is true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    public class LoadingCircle : ContentControl
    {
        public static readonly DependencyProperty IsRunningProperty =
            DependencyProperty.Register(nameof(IsRunning), typeof(bool), typeof(LoadingCircle),
                new PropertyMetadata(true, (d, e) => ((LoadingCircle)d).Spin((bool)e.NewValue)));

        private readonly RotateTransform rotation = new();

        public bool IsRunning
        {
            get => (bool)GetValue(IsRunningProperty);
            set => SetValue(IsRunningProperty, value);
        }

        public LoadingCircle()
        {
            Content = new Ellipse
            {
                Width = 40,
                Height = 40,
                Stroke = Brushes.DodgerBlue,
                StrokeThickness = 4,
                StrokeDashArray = new DoubleCollection { 6, 3 },
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = rotation
            };
            Spin(true);
        }

        private void Spin(bool running)
        {
            rotation.BeginAnimation(RotateTransform.AngleProperty, running
                ? new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever }
                : null);
        }
    }
}
