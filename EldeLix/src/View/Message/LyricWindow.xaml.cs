/*
 * Displays a lyric, set at construction or later, in a window the user drags with the left mouse
 * button.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EldeLix.View.Message {
    /// <summary>
    /// LyricWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LyricWindow : Window {
        public LyricWindow() {
            InitializeComponent();
        }
        public LyricWindow(string lyric):this() {
            SetLyric(lyric);
        }

        public void SetLyric(string lyric) {
            // Blank or null input keeps the current text instead of clearing it.
            if(String.IsNullOrWhiteSpace(lyric))
                return;
            LyricTextBlock.Text = lyric??String.Empty;
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // DragMove needs the left button held down.
            if(e.LeftButton == MouseButtonState.Pressed) {
                DragMove();
            }
        }
    }
}
