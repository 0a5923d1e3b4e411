using EldeLix.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace EldeLix
{
    /// <summary>
    /// The main window: a menu of pages and the grid that shows the chosen one.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly MainViewModel _mainViewModel;

        public MainWindow(MainViewModel mainViewModel)
        {
            InitializeComponent();
            _mainViewModel = mainViewModel;
            DataContext = mainViewModel;
        }

        /// <summary>
        /// The grid is handed over first, since navigation puts the pages into it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _mainViewModel.MainLoaded.Execute(main);
            menu.SelectedIndex = 0;
        }

        private void Menu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _mainViewModel.NavigateChange.Execute(menu);
            _mainViewModel.NavigateToSongView.Execute((string)menu.SelectedItem.Tag);
        }
    }
}
