/*
 * Edits the stored LiveConfig: the constructor loads it once through BliveUtilsMapper, bindings
 * change its fields, and SaveConfig writes it back. Both auto-open-window commands simply run
 * SaveConfig. Both auto-start commands pass the current AutoOpen flag to AutoStartHelper, so the
 * flag's value, not which command fires, decides whether the registry entry is written or removed.
 */
using Bili_ObneriaSong.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EldeLix.Common;
using EldeLix_Mapper.Common;
using System.Windows;
using Wpf.Ui.Controls;

namespace EldeLix.ViewModels
{
    public class PlaySettingsViewModel: ObservableObject
    {
        private BliveUtilsMapper _bliveUtilsMapper;
        private LiveConfig _liveConfig;
        public PlaySettingsViewModel(BliveUtilsMapper bliveUtilsMapper)
        {
            _bliveUtilsMapper = bliveUtilsMapper;
            LiveConfig = _bliveUtilsMapper.ReadConfig();
        }

        public LiveConfig LiveConfig {
            get { return _liveConfig; }
            set {
                SetProperty(ref _liveConfig,value);
            }
        }

        public RelayCommand SaveConfig {
            get { return new RelayCommand(() => {
                var messageBox = new Wpf.Ui.Controls.MessageBox
                {
                    Title = "提示!",
                    Content = "保存成功",
                    IsCloseButtonEnabled=false,
                    PrimaryButtonText = "确认"
                };
                // The dialog is not awaited, so saving runs right after it opens, and the success
                // text appears whatever SaveConfig does.
                _ = messageBox.ShowDialogAsync();
                _bliveUtilsMapper.SaveConfig(LiveConfig);
            }); }
        }
        public RelayCommand SetAutoOpenVWin {
            get {
                return new RelayCommand(() => {
                    SaveConfig.Execute(null);
                });
            }
        }
        public RelayCommand ClearSetAutoOpenVWin
        {
            get
            {
                return new RelayCommand(() => {
                    SaveConfig.Execute(null);
                });
            }
        }
        public RelayCommand SetAutoOpen
        {
            get
            {
                return new RelayCommand(() => {
                    // AutoOpen is not saved here; only the registry entry changes.
                    AutoStartHelper.SetAutoStart(LiveConfig.AutoOpen);
                });
            }
        }
        public RelayCommand ClearSetAutoOpen
        {
            get
            {
                return new RelayCommand(() => {
                    AutoStartHelper.SetAutoStart(LiveConfig.AutoOpen);
                });
            }
        }

    }
}
