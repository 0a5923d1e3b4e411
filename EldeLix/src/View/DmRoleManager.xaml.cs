/*
 * Lets the user set an IsOpen flag and a moderator flag for each viewer in a list and saves both
 * flags in the live config. The Loaded handler calls ReloadConfig, which reads the config and
 * deserializes the stored viewer list. It then appends any viewer from the passed data that is not
 * yet stored and binds the list to Users. Each toggle handler finds the entry by OpenId in that
 * shared list, sets one flag, serializes the whole list back into the config and saves it. Toggles
 * do nothing until ReloadConfig has built the list.
 */
using Bili_ObneriaSong.Models;
using EldeLix_Mapper.Common;
using NordaTix;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace EldeLix.View
{
    /// <summary>
    /// DmRoleManager.xaml 的交互逻辑
    /// </summary>
    public partial class DmRoleManager : Wpf.Ui.Controls.FluentWindow
    {
        /// <summary>
        /// Kept from the last read so that toggles save into the same config object they loaded.
        /// </summary>
        LiveConfig liveConfig;
        private BliveUtilsMapper _biliUtilsMapper;

        ObservableCollection<LiveRoomManager> ConfigliveRooms;
        List<DmData> _dmData;
        /// <summary>
        /// Builds no UI and leaves the mapper and data unset; only the two-argument constructor
        /// prepares the window for ReloadConfig.
        /// </summary>
        public DmRoleManager()
        {
        }
        public DmRoleManager(List<DmData> datas, BliveUtilsMapper bliveUtilsMapper)
        {
            InitializeComponent();
            _biliUtilsMapper = bliveUtilsMapper;
            _dmData = datas;
        }

        private void FluentWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ReloadConfig();
        }

        public void ReloadConfig()
        {
            liveConfig = _biliUtilsMapper.ReadConfig();

            if (liveConfig != null)
            {
                // A blank stored value becomes "[]", which deserializes to an empty collection
                // instead of null.
                ConfigliveRooms = JsonConvert.DeserializeObject<ObservableCollection<LiveRoomManager>>(string.IsNullOrWhiteSpace(liveConfig.liveRoomManagers) ? JsonConvert.SerializeObject(new List<LiveRoomManager>()) : liveConfig.liveRoomManagers);
                if (_dmData != null)
                {
                    for (int i = 0; i < _dmData.Count; i++)
                    {
                        var data = _dmData[i];
                        // Throws if two stored entries share an OpenId. Duplicate ids in the
                        // passed data add only one entry, because the second lookup finds the
                        // first.
                        var stored = ConfigliveRooms.SingleOrDefault(a => a.OpenId == data.open_id);
                        if (stored is null)
                        {
                            // New viewers start with both flags off and are only kept in memory
                            // until a later toggle saves the whole list.
                            ConfigliveRooms.Add(new LiveRoomManager() { IsOpen = false, IsRoomManager = false, OpenId = data.open_id, username = data.Uname, Uface = data.Uface });
                        }
                    }
                }
                // Each reload binds a new collection, replacing what the grid showed before.
                Users.ItemsSource = ConfigliveRooms;
            }
        }

        /// <summary>
        /// 授权昵称
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Acts on the row whose box raised the event, whatever row is selected; a row recycled
            // while scrolling raises it for the viewer it now shows.
            var user = ((FrameworkElement)sender).DataContext as LiveRoomManager;
            if (ConfigliveRooms is not null && user is not null)
            {
                // Matching by OpenId updates the entry held in ConfigliveRooms even when the row's
                // object is another instance.
                var stored = ConfigliveRooms.Where(a => a.OpenId == user.OpenId).FirstOrDefault();
                if (stored is not null)
                {
                    stored.IsOpen = true;
                    // The whole list is written on every toggle, so appended viewers are persisted
                    // along with the change.
                    liveConfig.liveRoomManagers = JsonConvert.SerializeObject(ConfigliveRooms);
                    _biliUtilsMapper.SaveConfig(liveConfig);
                }
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var user = ((FrameworkElement)sender).DataContext as LiveRoomManager;
            if (ConfigliveRooms is not null && user is not null)
            {
                var stored = ConfigliveRooms.Where(a => a.OpenId == user.OpenId).FirstOrDefault();
                if (stored is not null)
                {
                    stored.IsOpen = false;
                    liveConfig.liveRoomManagers = JsonConvert.SerializeObject(ConfigliveRooms);
                    _biliUtilsMapper.SaveConfig(liveConfig);
                }
            }
        }

        /// <summary>
        /// Sets IsOpen to true in the same way as CheckBox_Checked.
        /// </summary>
        private void setChangeSong(object sender, RoutedEventArgs e)
        {
            var user = ((FrameworkElement)sender).DataContext as LiveRoomManager;
            if (ConfigliveRooms is not null && user is not null)
            {
                var stored = ConfigliveRooms.Where(a => a.OpenId == user.OpenId).FirstOrDefault();
                if (stored is not null)
                {
                    stored.IsOpen = true;
                    liveConfig.liveRoomManagers = JsonConvert.SerializeObject(ConfigliveRooms);
                    _biliUtilsMapper.SaveConfig(liveConfig);
                }
            }
        }

        /// <summary>
        /// 设置房管
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetRoomAdmin(object sender, RoutedEventArgs e)
        {
            SetRoomAdmin(true, ((FrameworkElement)sender).DataContext);
        }

        private void SetDeleteRoomAdmin(object sender, RoutedEventArgs e)
        {
            SetRoomAdmin(false, ((FrameworkElement)sender).DataContext);
        }

        /// <summary>
        /// Shared by the buttons and the moderator checkbox; true grants and false revokes
        /// moderator status for the viewer of the row that raised it.
        /// </summary>
        public void SetRoomAdmin(bool IsRoomAdmin, object row)
        {
            var user = row as LiveRoomManager;
            if (ConfigliveRooms is not null && user is not null)
            {
                var stored = ConfigliveRooms.Where(a => a.OpenId == user.OpenId).FirstOrDefault();
                if (stored is not null)
                {
                    stored.IsRoomManager = IsRoomAdmin;
                    liveConfig.liveRoomManagers = JsonConvert.SerializeObject(ConfigliveRooms);
                    _biliUtilsMapper.SaveConfig(liveConfig);
                }
            }
        }
    }
}
