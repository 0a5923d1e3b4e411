/*
 * Hosts the song request list and a second list, queList, that only mock data fills. The
 * constructor sets the view model as DataContext. It also registers with WeakReferenceMessenger
 * for SongsUpdatedMessage and copies each received list into Brrages in place. The play and delete
 * buttons on a row send a message carrying that row's BV and change nothing locally. SetMockData
 * builds five sample PlaybackQueue rows and binds them to queList.
 */
using Bili_ObneriaSong.Models;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using EldeLix.Common;
using EldeLix.ViewModels;
using OblaZa.PlayerModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace EldeLix.View
{
    /// <summary>
    /// SongsView.xaml 的交互逻辑
    /// </summary>
    public partial class SongsView : UserControl
    {
        /// <summary>
        /// Set only by SetMockData.
        /// </summary>
        private ObservableCollection<PlaybackQueue> playbackQueue;

        /// <summary>
        /// One instance for the control's lifetime; the message handler clears and refills it, so
        /// anything bound to it sees the changes rather than a new collection.
        /// </summary>
        public ObservableCollection<Brrage> Brrages { get; }= new ObservableCollection<Brrage>();

        public SongsView(SongsViewModel songsViewModel)
        {
            InitializeComponent();
            this.DataContext = songsViewModel;
            // The weak registration lets the messenger avoid keeping this control alive just
            // because it is registered.
            WeakReferenceMessenger.Default.Register<SongsUpdatedMessage>(this, (r, m) =>
            {
                var result =  m.Value;
                // Clear, then one Add per item, so an empty message value leaves the list empty.
                Brrages.Clear();
                foreach (var item in result)
                {
                    Brrages.Add(item);
                }
            });
        }

        /// <summary>
        /// 添加模拟弹幕数据
        /// </summary>
        public void SetMockData()
        {
            // 模拟弹幕文本模板
            string[] mockMessages = [
                "点歌 {bv}", "求播放 {bv}", "来一首 {bv}",
                "主播放一下 {bv}", "这首歌不错：{bv}"
            ];
            // 模拟BV号
            string[] bvNumbers = [
                "BV1ocFKeiENf", "BV112pxz4Efm", "BV1ocFKeiENf",
                "BV1U14y1n7oU", "BV15v4y1475u"
            ];

            // 模拟用户名
            string[] mockUserNames = [
                "爱玩星铁的绳匠", "二次元の小天才", "今天也在肝原神",
                "音乐区老司机", "弹幕护体无敌"
            ];

            playbackQueue = [];
            // i runs from 0 to 4. The modulo keeps the template index in range, but bvNumbers and
            // mockUserNames are indexed directly, so each needs at least five entries.
            for (int i = 0; i < 5; i++)
            {
                // 替换模板中的{bv}为BV号
                string msg = mockMessages[i % mockMessages.Length].Replace("{bv}", bvNumbers[i]);

                // 创建PlaybackQueue实例
                playbackQueue.Add(new PlaybackQueue()
                {
                    userName = mockUserNames[i],
                    PlayId = bvNumbers[i],
                    msg = msg
                });
            }
            // Replaces any ItemsSource queList already had.
            this.queList.ItemsSource = playbackQueue;
        }

        private void PlayVideo(object sender, RoutedEventArgs e)
        {
            // Uses the row the button belongs to, whatever row is selected. A row of the mock
            // PlaybackQueue items is no request, so it sends nothing.
            if (((FrameworkElement)sender).DataContext is Brrage brrage)
            {
                // Only the BV travels with the message.
                WeakReferenceMessenger.Default.Send(new PlayVideoUpdateMessage(brrage.BV));
            }
        }

        private void deleteVideo(object sender, RoutedEventArgs e)
        {
            if (((FrameworkElement)sender).DataContext is Brrage brrage)
            {
                // Brrages is not changed here; the list changes only when a new
                // SongsUpdatedMessage arrives.
                WeakReferenceMessenger.Default.Send(new DeleteVideoUpdateMessage(brrage.BV));
            }
        }
    }
}
