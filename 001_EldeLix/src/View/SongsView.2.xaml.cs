using Bili_CommonLib;
using Bili_ObneriaSong.Live;
using Bili_ObneriaSong.Models;
using Bili_ObneriaSongUtils;
using CommunityToolkit.Mvvm.Input;
using DanmakuGame.Models;
using HandyControl.Controls;
using EldeLix.Common;
using EldeLix.ViewModels;
using EldeLix_Mapper.Common;
using EldeLix_Mapper.Http_mapper;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Messaging;

namespace EldeLix.View;

/// <summary>
/// SongsView.xaml 的交互逻辑
/// </summary>
public partial class SongsView : UserControl
{
    /// <summary>
    /// Local copy filled in place so bound controls keep the same collection instance.
    /// </summary>
    public ObservableCollection<Brrage> Brrages { get; }= new ObservableCollection<Brrage>();

    public SongsView(SongsViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        // Mirrors each update by clearing and re-adding; the collection is not thread-safe, so
        // messages must arrive on the UI thread.
        WeakReferenceMessenger.Default.Register<SongsUpdatedMessage>(this, (r, m) =>
        {
            var result =  m.Value;
            Brrages.Clear();
            foreach (var item in result)
            {
                Brrages.Add(item);
            }
        });
    }

}
