/*
 * Shows the queue of requests (Brrage items) in a small floating window, together with the
 * now-playing title, elapsed and total time and a progress bar. The constructor only stores the
 * collection. Window_Loaded binds the list, scrolls to the newest entry, pins the window on top
 * and wires the opacity slider. UpdatePlayInfo takes a new collection, an end flag and a title. It
 * reads a "current/total" seconds fragment from the title into the time text and progress bar,
 * then rebinds the list. toggleTop flips the pinned state, and the close button only hides the
 * window so the same instance can be shown again.
 */
using Bili_ObneriaSong.Models;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace EldeLix.View
{
    /// <summary>
    /// SongListView.xaml 的交互逻辑
    /// </summary>
    public partial class SongListView : Window
    {

        /// <summary>
        /// Bound in Window_Loaded, but UpdatePlayInfo rebinds the list to whatever collection it
        /// receives, so after that call this field may no longer be the bound source.
        /// </summary>
        private ObservableCollection<Brrage> brrageList;
        /// <summary>
        /// True means unpinned, because toggleTop sets it to true when it turns Topmost off.
        /// </summary>
        private bool isTopFlag = false;

        public SongListView(ObservableCollection<Brrage> brrages)
        {
            InitializeComponent();
            // Binding waits for Window_Loaded, once the named controls in the XAML have loaded.
            brrageList = brrages;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 将视图模型绑定到弹幕列表控件
            SongList.DataContext = brrageList;
            SongList.ItemsSource = brrageList;
            // Starts at the bottom so the most recently added requests are visible.
            Songscroll.ScrollToBottom();
            // Starts pinned, as the icon and tooltip show, with isTopFlag false, so the first
            // toggleTop click takes the isTopFlag == false branch below and unpins.
            this.Topmost = true;
            isTop.Content = "\uE890";
            isTop.ToolTip = "取消置顶";

            // 初始化透明度滑块
            if (OpacitySlider != null)
            {
                // Hooked only here, and UpdateBackgroundOpacity is not called on load, so the
                // slider's starting value does not touch the brush until the slider first changes.
                OpacitySlider.ValueChanged += (s, args) =>
                {
                    UpdateBackgroundOpacity();
                };
            }
        }

        // 根据滑块值更新背景透明度
        private void UpdateBackgroundOpacity()
        {
            // 将滑块值 (0.2-1) 转换为 alpha 值 (51-255)
            byte alpha = (byte)(OpacitySlider.Value * 255);

            // 更新背景色，保留原有RGB值
            var currentColor = BgBrush.Color;
            // The cast truncates, so a slider value of 0.5 gives 127.5, stored as alpha 127. The
            // brush keeps its R, G and B and only its alpha changes.
            BgBrush.Color = Color.FromArgb(alpha, currentColor.R, currentColor.G, currentColor.B);
        }

        /// <summary>
        /// Slides NowPlayingText left from its resting place by its own width plus 100 pixels over
        /// 5 seconds, then snaps back and repeats. Each call assigns a new TranslateTransform,
        /// which replaces any animation already running.
        /// </summary>
        private void StartNowPlayingScroll()
        {
            // 使用动画实现文本滚动效果
            var transform = new TranslateTransform();
            NowPlayingText.RenderTransform = transform;

            var animation = new DoubleAnimation
            {
                From = 0,
                To = -(NowPlayingText.ActualWidth +100), // 文本宽度+容器宽度
                Duration = TimeSpan.FromSeconds(5), // 滚动速度，可根据需要调整
                RepeatBehavior = RepeatBehavior.Forever
            };

            // Animating the transform's X moves the text visually without changing its layout
            // size.
            transform.BeginAnimation(TranslateTransform.XProperty, animation);
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        /// <param name="brrages"></param>
        /// <param name="endPlay"></param>
        /// <param name="title"></param>
        public void UpdatePlayInfo(ObservableCollection<Brrage> brrages, bool endPlay, string title)
        {
            // On end of play only the two texts reset and the method returns before rebinding. The
            // list keeps its old source, and the time text and bar keep their last values.
            if (endPlay)
            {
                statusText.Text = "等待点歌中......";
                NowPlayingText.Text = "--------";
                return;
            }
            
            statusText.Text = "正在播放!";
            if (!string.IsNullOrWhiteSpace(title))
            {
                try
                {
                    // 兼容"60/600s"格式：支持数字后带可选的"s"，聚焦"xx/xxx"核心结构
                    // RegexOptions.IgnoreCase 忽略大小写，\s* 兼容/两侧可能的空格
                    string pattern = @"(\d+)s?\s*/\s*(\d+)s?";
                    // Matches a progress fragment such as "60s / 600s" anywhere in the title, each
                    // number whole, however many digits it has.
                    Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);

                    // 使用Match获取匹配结果
                    Match match = regex.Match(title);
                    // A successful match of this pattern always has three groups: the whole match,
                    // the current seconds and the total seconds.
                    if (match.Success && match.Groups.Count >= 3)
                    {
                        // 直接获取组1（当前秒）、组2（总秒），无需空值检查（匹配成功必有分组）
                        string currentSeconds = match.Groups[1].Value;
                        string totalSeconds = match.Groups[2].Value;

                        // For a title "Song 60s / 600s" this reads 60 and 600. A total of 0, as in
                        // "5/0", goes to the else branch.
                        if (double.TryParse(currentSeconds, out double currentSecondValue)
                            && double.TryParse(totalSeconds, out double totalSecondValue)
                            && totalSecondValue > 0) // 总时长必须大于0，避免进度异常
                        {
                            // The title is shown only when its progress fragment parses; otherwise
                            // NowPlayingText keeps its previous text.
                            NowPlayingText.Text = title;
                            // The hh format wraps past 24 hours, so for example 125 becomes
                            // 00:02:05.
                            string currentSecondTimeSpan = TimeSpan.FromSeconds(currentSecondValue).ToString(@"hh\:mm\:ss");
                            string totalSecondTimeSpan = TimeSpan.FromSeconds(totalSecondValue).ToString(@"hh\:mm\:ss");
                            // With 60 and 600 this shows 00:01:00/00:10:00.
                            timeText.Content = currentSecondTimeSpan + "/" + totalSecondTimeSpan;
                            // 兼容：若当前时长超总时长（异常），进度设为最大值
                            timeProbar.Value = Math.Min(currentSecondValue, totalSecondValue);
                            timeProbar.Maximum = totalSecondValue;
                        }
                        else
                        {
                            // 解析失败处理
                            timeText.Content = "00:00:00 / 00:00:00";
                            timeProbar.Value = 0;
                            timeProbar.Maximum = 100;
                            // Reached, for example, when the total is 0.
                            EldeLix.Common.Logger.Error("UpdatePlayInfo----解析时间失败!");
                        }
                    }
                    else
                    {
                        // 未匹配到目标格式：重置UI
                        timeText.Content = "00:00:00 / 00:00:00";
                        // A title with no fragment resets the time and bar but leaves
                        // NowPlayingText unchanged.
                        timeProbar.Value = 0;
                        timeProbar.Maximum = 100;
                    }
                }
                catch (Exception ex)
                {
                    // Catches, for example, the overflow TimeSpan.FromSeconds throws for very
                    // large second counts. The texts already set stay as they are, and the list is
                    // still rebound below.
                    EldeLix.Common.Logger.Error(ex.Message);
                }
            }
            // Only the endPlay return skips this; a blank title still rebinds the list.
            SongList.DataContext = brrages;
            SongList.ItemsSource = brrages;
        }

        /// <summary>
        /// Public so the owner can keep the newest request in view after adding items.
        /// </summary>
        public void SongListViewScrollBottom()
        {
            Songscroll.ScrollToBottom();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Hidden rather than closed, because a closed WPF Window cannot be shown again.
            Hide();
        }

        // 实现窗口拖拽
        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException unless the left button is down, and
                // MouseMove fires on every move, so those calls are swallowed.
                DragMove();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Blue icon with Topmost on means pinned; grey icon with Topmost off means unpinned.
        /// </summary>
        private void toggleTop(object sender, RoutedEventArgs e)
        {
            if (isTopFlag)
            {
                isTopFlag = false;
                isTop.ToolTip = "取消置顶";
                isTop.Content = "\uE890";
                isTop.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1A73E8"));
                this.Topmost = true;
            }
            else
            {
                isTopFlag = true;
                isTop.ToolTip = "置顶";
                isTop.Content = "\uE71A";
                isTop.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#adb5bd"));
                this.Topmost = false;
            }
        }

    }
}
