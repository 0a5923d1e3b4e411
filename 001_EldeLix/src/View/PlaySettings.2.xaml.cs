using EldeLix.ViewModels;
using System.Windows.Controls;

namespace EldeLix.View;

/// <summary>
/// PlaySettings.xaml 的交互逻辑
/// </summary>
public partial class PlaySettings : UserControl
{
    /// <summary>
    /// Receives its view model by injection and binds it after InitializeComponent.
    /// </summary>
    public PlaySettings(PlaySettingsViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
