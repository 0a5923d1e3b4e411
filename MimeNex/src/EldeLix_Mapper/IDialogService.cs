using System.Windows;

namespace EldeLix_Mapper.Common;

/// <summary>
/// Shows windows and dialogs on the UI thread.
/// </summary>
public interface IDialogService
{
    Task<bool?> ShowDialogAsync<T>(object dataContext = null) where T : Window, new();

    void ShowWindow<T>(object dataContext = null) where T : Window, new();

    void ShowWindow(Window window);

    Task ShowMessageAsync(string title, string message, string primaryButtonText = "确定");
}
