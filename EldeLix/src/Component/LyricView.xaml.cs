/*
 * User control that lists parsed LRC lyrics and highlights the line for the current playback time.
 * SetLyrics parses the text through LrcParser and rebuilds LyricLines with one item per parsed
 * line in the same order, so an index names the same line in both lists. Each change of the
 * bindable Position runs UpdateCurrentLine, which flags the last line already reached and scrolls
 * it into view. With no lyrics set, position changes highlight nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using EldeLix.Common;
using OblaZa.PlayerModel;

namespace EldeLix.Component
{
    public partial class LyricView : UserControl
    {
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register(
                nameof(Position),
                typeof(TimeSpan),
                typeof(LyricView),
                new PropertyMetadata(TimeSpan.Zero, OnPositionChanged));

        public TimeSpan Position
        {
            get => (TimeSpan)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        // 用于绑定到ListBox的显示集合
        public ObservableCollection<LyricDisplayItem> LyricLines { get; } = new();

        // 内部存储原始歌词数据
        private List<LyricLine> _originalLyrics = new();

        public LyricView()
        {
            InitializeComponent();
            LyricListBox.ItemsSource = LyricLines;
            // Bindings in the control's XAML resolve against its own properties, such as
            // LyricLines and Position.
            DataContext = this;
        }

        public void SetLyrics(string lrcContent)
        {
            _originalLyrics = LrcParser.Parse(lrcContent);
            RefreshDisplayLines();
        }

        private void RefreshDisplayLines()
        {
            var newItems = _originalLyrics.Select(l => new LyricDisplayItem
            {
                Time = l.Time,
                Text = l.Text,
                IsCurrent = false
            }).ToList();

            LyricLines.Clear();
            foreach (var item in newItems) LyricLines.Add(item);
        }

        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is LyricView view && e.NewValue is TimeSpan newTime)
            {
                view.UpdateCurrentLine();
            }
        }

        private void UpdateCurrentLine()
        {
            int newIndex = -1;
            // The scan depends on LrcParser's ascending time sort and stops at the first later
            // line. For example, times 0:10, 0:20 and 0:30 with Position 0:25 give index 1, and a
            // Position before 0:10 leaves -1, so no line is flagged or scrolled.
            for (int i = 0; i < _originalLyrics.Count; i++)
            {
                if (_originalLyrics[i].Time <= Position) newIndex = i;
                else break;
            }

            // 仅更新 IsCurrent 状态
            for (int i = 0; i < LyricLines.Count; i++)
            {
                LyricLines[i].IsCurrent = (i == newIndex);
            }

            // Error Handling: Ensure safe access
            if (newIndex >= 0 && newIndex < LyricLines.Count)
            {
                LyricListBox.ScrollIntoView(LyricLines[newIndex]);
            }
        }
    }
}
