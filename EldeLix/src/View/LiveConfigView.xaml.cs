/*
 * Hosts the live-config settings, taking its view model as DataContext, and runs the view model's
 * show or hide lyric command when the lyric switch is clicked.
 */
using Bili_ObneriaSong.Models;
using HandyControl.Controls;
using EldeLix_Mapper.Common;
using NordaTix;
using EldeLix.ViewModels;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using TextBox = Wpf.Ui.Controls.TextBox;

namespace EldeLix.View
{
    /// <summary>
    /// LiveConfigView.xaml 的交互逻辑
    /// </summary>
    public partial class LiveConfigView : UserControl
    {
        public LiveConfigView(LiveConfigViewModel liveConfigViewModel)
        {
            InitializeComponent();
            DataContext = liveConfigViewModel;
        }

        /// <summary>
        /// Turning the lyric switch on shows the lyrics, turning it off hides them.
        /// </summary>
        private void autoOpenLyric_Click(object sender, RoutedEventArgs e)
        {
            // Throws if DataContext has been replaced with another type. An IsChecked of null
            // counts as off.
            var viewModel = (LiveConfigViewModel)DataContext;
            (autoOpenLyric.IsChecked == true ? viewModel.OpenShowLyric : viewModel.HideLyric).Execute(null);
        }
    }
}
