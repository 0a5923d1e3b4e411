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

    }
}
