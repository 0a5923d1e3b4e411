/*
 * Stand-in for the Hardcodet.NotifyIcon.Wpf package's TaskbarIcon (namespace
 * Hardcodet.Wpf.TaskbarNotification), which the package registry does not serve. Windows Forms'
 * NotifyIcon, part of the desktop framework, does the tray work.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using Forms = System.Windows.Forms;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// A tray icon with a tool tip; a right-click opens its ContextMenu with the icon's
    /// DataContext.
    /// </summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        public static readonly DependencyProperty ToolTipTextProperty =
            DependencyProperty.Register(nameof(ToolTipText), typeof(string), typeof(TaskbarIcon),
                new PropertyMetadata(string.Empty, (d, e) => ((TaskbarIcon)d).notifyIcon.Text = (string)e.NewValue));

        private readonly Forms.NotifyIcon notifyIcon = new() { Icon = System.Drawing.SystemIcons.Application, Visible = true };

        public string ToolTipText
        {
            get => (string)GetValue(ToolTipTextProperty);
            set => SetValue(ToolTipTextProperty, value);
        }

        public TaskbarIcon()
        {
            notifyIcon.MouseUp += (s, e) =>
            {
                if (e.Button == Forms.MouseButtons.Right && ContextMenu != null)
                {
                    ContextMenu.DataContext = DataContext;
                    ContextMenu.Placement = PlacementMode.MousePoint;
                    ContextMenu.IsOpen = true;
                }
            };
        }

        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            notifyIcon.ShowBalloonTip(3000, title, message, (Forms.ToolTipIcon)symbol);
        }

        public void Dispose()
        {
            notifyIcon.Visible = false;
            notifyIcon.Dispose();
        }
    }
}
