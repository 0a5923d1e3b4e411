/*
 * Code-behind for a WPF user control whose only logic is building its XAML-defined content when
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace EldeLix.View
{
    /// <summary>
    /// MusicConfigView.xaml 的交互逻辑
    /// </summary>
    public partial class MusicConfigView : System.Windows.Controls.UserControl
    {
        public MusicConfigView()
        {
            // Builds the elements declared in the paired XAML; without this call the control
            // renders empty.
            InitializeComponent();
        }
    }
}
