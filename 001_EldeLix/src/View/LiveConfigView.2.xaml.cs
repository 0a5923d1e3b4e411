using EldeLix.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace EldeLix.View
{
    /// <summary>
    /// LiveConfigView.xaml 的交互逻辑
    /// </summary>
    public partial class LiveConfigView : UserControl
    {
        /// <summary>
        /// The view model comes from the constructor and is set as DataContext after
        /// InitializeComponent.
        /// </summary>
        public LiveConfigView(LiveConfigViewModel liveConfigViewModel)
        {
            InitializeComponent();
            DataContext = liveConfigViewModel;
        }
    }
}
