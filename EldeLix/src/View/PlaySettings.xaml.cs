/*
 * Settings page whose two switches each pass a click to the view model that the constructor sets
 * as DataContext, running the set or the clear command that matches the switch's new state; the
 * handlers cast DataContext back, so it must stay a PlaySettingsViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using EldeLix.ViewModels;

namespace EldeLix.View
{
    /// <summary>
    /// PlaySettings.xaml 的交互逻辑
    /// </summary>
    public partial class PlaySettings : UserControl
    {
        public PlaySettings(PlaySettingsViewModel playSettingsViewModel)
        {
            InitializeComponent();
            this.DataContext = playSettingsViewModel;
        }

        /// <summary>
        /// A click, not Checked or Unchecked, so that loading the page saves nothing.
        /// </summary>
        private void AutoOpenVWin_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = (PlaySettingsViewModel)DataContext;
            (AutoOpenVWin.IsChecked == true ? viewModel.SetAutoOpenVWin : viewModel.ClearSetAutoOpenVWin).Execute(null);
        }

        /// <summary>
        /// As with AutoOpenVWin, a null IsChecked counts as off and runs the clear command.
        /// </summary>
        private void BootStart_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = (PlaySettingsViewModel)DataContext;
            (BootStart.IsChecked == true ? viewModel.SetAutoOpen : viewModel.ClearSetAutoOpen).Execute(null);
        }

    }
}
