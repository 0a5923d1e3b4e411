/*
 * Opens WPF windows by type or by instance, optionally setting a DataContext, and runs the show
 * calls through the application dispatcher.
 */
namespace MimeNex.Common;

using EldeLix_Mapper.Common;
using System;
using System.Threading.Tasks;
using System.Windows;

public class DialogService : IDialogService
{
    /// <summary>
    /// The window is built on the calling thread before the dispatcher hop, so this must be called
    /// on the UI thread. The result is ShowDialog's value once the modal window closes.
    /// </summary>
    public async Task<bool?> ShowDialogAsync<T>(object dataContext = null) where T : Window, new()
    {
        T window = new();
        if (dataContext != null)
        {
            window.DataContext = dataContext;
        }

        return await Application.Current.Dispatcher.InvokeAsync(() => window.ShowDialog());
    }

    public void ShowWindow<T>(object dataContext = null) where T : Window, new()
    {
        T window = new T();
        if (dataContext != null)
        {
            window.DataContext = dataContext;
        }

        // Invoke blocks until Show returns. Show is modeless, so that happens right away.
        Application.Current.Dispatcher.Invoke(new Action(() =>
        {
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen; // 设置为屏幕中央
            window.Show(); // 显示窗口
        }));
    }

    public void ShowWindow(Window window)
    {
        // 确保在UI线程操作
        Application.Current.Dispatcher.Invoke(new Action(() =>
        {
            // 设置启动位置（屏幕中央）
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Show(); // 显示窗口
        }));
    }

    public async Task ShowMessageAsync(string title, string message, string primaryButtonText = "确定")
    {
        await Application.Current.Dispatcher.InvokeAsync(() =>
        {
        });
    }
}
