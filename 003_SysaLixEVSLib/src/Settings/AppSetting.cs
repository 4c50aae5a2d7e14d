/*
 * Application-wide settings, loaded lazily as a singleton from a JSON file in the global config
 * folder and written back with Save or SaveAsync. The password-related values are marked
 * JsonIgnore and live in the current user's registry instead; LoadSecuritySetting reads them
 * during Load and SaveSecuritySetting writes them. Load also normalizes the three base
 * directories, falling back to the application base directory when a path is empty or cannot be
 * created. The remaining members are plain settings whose initializers act as defaults.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using SysaLix.EVSCore.IOController;
using SysaLix.EVSCore.Light;
using SysaLix.EVSCore.Peripheral;
using SysaLix.EVSCore.Project;
using SysaLix.EVSCore.Storage;
using SysaLix.EVSLib.Project;
using SysaLix.EVSLib.PLC;
using SysaLix.Log;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.IO;

namespace SysaLix.EVSLib.Settings
{
    /// <summary>
    /// 系统设置类
    /// </summary>
    public class AppSetting
    {
        /// <summary>
        /// Filled by the Instance getter on first access through Load. Later reads return the same
        /// object, because nothing else assigns it.
        /// </summary>
        static AppSetting _instance;
        public static AppSetting Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Load();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Value names under the HKCU subkey below. LoadSecuritySetting and SaveSecuritySetting
        /// must use the same names for the values to round-trip.
        /// </summary>
        private string keyPasswordEnabled = "PasswordEnabled";
        private string keyPassword = "Password";
        private string keyEnterPasswordIntervalInMinute = "EnterPasswordIntervalInMinute";
        private string registerKeyPath = @"Software\SysaLix\EasyVisionSystem";

        public bool RunMode { get; set; }

        public bool ApplicationStarupFullScreen { get; set; } = false;

        public bool ApplicationStarupListening { get; set; } = false;

        public ISetting Setting { get; set; } = null;

        public bool RunAlgorithmToolParallel { get; set; } = false;

        /// <summary>
        /// When storage returns null, a fresh AppSetting with default values is used instead. In
        /// either case the registry values and the directory checks are then applied before the
        /// object is returned.
        /// </summary>
        public static AppSetting Load()
        {
            var loadSetting = new JsonStorage(FileDirectory.GlobalConfigFolder).Load<AppSetting>(nameof(AppSetting));
            if (loadSetting == null)
            {
                loadSetting = new AppSetting();
            }
            loadSetting?.LoadSecuritySetting();

            SetBaseDir(loadSetting);

            return loadSetting;
        }


        /// <summary>
        /// Applies the same steps to BaseDir4Image2Save, BaseDir4FileOutput and BaseDir4Log. An
        /// empty or whitespace path becomes the AppDomain base directory. Otherwise the directory
        /// is created if needed, and a creation error is logged rather than thrown. If the
        /// directory still does not exist afterwards, the path falls back to the base directory.
        /// </summary>
        public static void SetBaseDir(AppSetting instance)
        {
            if (string.IsNullOrWhiteSpace(instance.BaseDir4Image2Save))
            {
                instance.BaseDir4Image2Save = AppDomain.CurrentDomain.BaseDirectory;
            }
            else
            {
                try
                {
                    Directory.CreateDirectory(instance.BaseDir4Image2Save);
                }
                catch (Exception)
                {
                    LoggerHelper.Error("创建目录失败：" + instance.BaseDir4Image2Save);
                }

                // This check runs after the try block, so a creation failure that was only logged
                // still leads to the fallback path.
                if (!Directory.Exists(instance.BaseDir4Image2Save))
                {
                    instance.BaseDir4Image2Save = AppDomain.CurrentDomain.BaseDirectory;
                }
            }

            if (string.IsNullOrWhiteSpace(instance.BaseDir4FileOutput))
            {
                instance.BaseDir4FileOutput = AppDomain.CurrentDomain.BaseDirectory;
            }
            else
            {
                try
                {
                    Directory.CreateDirectory(instance.BaseDir4FileOutput);
                }
                catch (Exception)
                {
                    LoggerHelper.Error("创建目录失败：" + instance.BaseDir4FileOutput);
                }

                if (!Directory.Exists(instance.BaseDir4FileOutput))
                {
                    instance.BaseDir4FileOutput = AppDomain.CurrentDomain.BaseDirectory;
                }
            }

            if (string.IsNullOrWhiteSpace(instance.BaseDir4Log))
            {
                instance.BaseDir4Log = AppDomain.CurrentDomain.BaseDirectory;
            }
            else
            {
                try
                {
                    Directory.CreateDirectory(instance.BaseDir4Log);
                }
                catch (Exception)
                {
                    LoggerHelper.Error("创建目录失败：" + instance.BaseDir4Log);
                }

                if (!Directory.Exists(instance.BaseDir4Log))
                {
                    instance.BaseDir4Log = AppDomain.CurrentDomain.BaseDirectory;
                }
            }
        }

        /// <summary>
        /// Always writes the singleton, creating it through Load if it was not yet accessed.
        /// JsonIgnore members such as Password are left out of the file.
        /// </summary>
        public static void Save()
        {
            new JsonStorage(FileDirectory.GlobalConfigFolder).Save(nameof(AppSetting), Instance);
        }

        /// <summary>
        /// The task is not returned, so callers cannot wait for the write or observe its
        /// exceptions, and two quick calls can run Save at the same time.
        /// </summary>
        public static void SaveAsync()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                Save();
            });
        }


        /// <summary>
        /// Kept out of the JSON file; its value comes from the registry in LoadSecuritySetting.
        /// </summary>
        [JsonIgnore]
        public bool PasswordEnabled { get; set; } = false;
        /// <summary>
        /// Opens the HKCU subkey for writing. On first run it creates the subkey with the password
        /// disabled, an empty password and a 5-minute interval, and then reads all three values
        /// back. The casts expect a DWORD for both numbers and a string for the password, matching
        /// what this class writes.
        /// </summary>
        public void LoadSecuritySetting()
        {
            RegistryKey optionPassword = Registry.CurrentUser.OpenSubKey(registerKeyPath, true);
            if (optionPassword == null)
            {
                optionPassword = Registry.CurrentUser.CreateSubKey(registerKeyPath);
                optionPassword.SetValue(keyPasswordEnabled, 0);
                optionPassword.SetValue(keyPassword, "");
                optionPassword.SetValue(keyEnterPasswordIntervalInMinute, 5);
            }
            PasswordEnabled = (int)optionPassword.GetValue(keyPasswordEnabled) == 1 ? true : false;
            Password = (string)optionPassword.GetValue(keyPassword);
            EnterPasswordIntervalInMinute = (int)optionPassword.GetValue(keyEnterPasswordIntervalInMinute);
        }

        /// <summary>
        /// Writes the current values back, creating the subkey if it is missing. When
        /// PasswordEnabled is false the stored password is cleared to an empty string, and a null
        /// Password is stored as empty.
        /// </summary>
        public void SaveSecuritySetting()
        {
            RegistryKey option = Registry.CurrentUser.OpenSubKey(registerKeyPath, true);
            if (option == null) option = Registry.CurrentUser.CreateSubKey(registerKeyPath);
            option.SetValue(keyPasswordEnabled, PasswordEnabled ? 1 : 0);
            option.SetValue(keyPassword, PasswordEnabled ? Password ?? "" : "");
            option.SetValue(keyEnterPasswordIntervalInMinute, EnterPasswordIntervalInMinute);
        }

        /// <summary>
        /// Returns true only when the password is enabled and at least
        /// EnterPasswordIntervalInMinute minutes have passed since LastTimeEnteringPassword. With
        /// an interval of 5 and the last entry at t, the result is false at t+4 minutes and true at
        /// t+5.
        /// </summary>
        public bool NeedCheckPassword()
        {
            if (PasswordEnabled)
            {
                TimeSpan difference = DateTime.Now - LastTimeEnteringPassword;
                if (difference.TotalMinutes >= EnterPasswordIntervalInMinute)
                    return true;
            }
            return false;
        }

        public string BaseDir4Image2Save { get; set; } = string.Empty;

        public string BaseDir4FileOutput { get; set; } = string.Empty;

        public string BaseDir4Log { get; set; } = string.Empty;

        public string FontFamily { get; set; } = "Tahoma";

        public int FontSize { get; set; } = 9;

        public int WorkerThreadCount { get; set; } = 256;

        public System.Drawing.Color Color4ROI { get; set; } = System.Drawing.Color.RoyalBlue;

        public System.Drawing.Color Color4OK { get; set; } = System.Drawing.Color.DarkGreen;

        public System.Drawing.Color Color4NG { get; set; } = System.Drawing.Color.Brown;

        public System.Drawing.Color Color4DetectionRegion { get; set; } = System.Drawing.Color.DarkGreen;

        public System.Drawing.Color Color4MaskRegion { get; set; } = System.Drawing.Color.Purple;

        /// <summary>
        /// 矩形组件的边框颜色
        /// </summary>
        public Color ColorTileItemFocuesdBorder { get; set; } = Color.Gold;


        /// <summary>
        /// 矩形组件的方格颜色
        /// </summary>
        public Color ColorTileItemForce { get; set; } = Color.White;

        public ProjectSetting ProjectSetting { get; set; } = new ProjectSetting();

        public LightControllerSetting LightControlSetting { get; set; } = new LightControllerSetting();

        public FTPInfo FTPSetting { get; set; } = new FTPInfo();

        public PLCSetting PLCSetting { get; set; } = new PLCSetting();

        public IOControlSetting IOControlSetting { get; set; } = new IOControlSetting();

        public PeripheralComSetting ComSetting { get; set; } = new PeripheralComSetting();

        public BarCodeSetting BarCodeSetting { get; set; } = new BarCodeSetting();

        public int FinishedProjectDetectionCacheTime { get; set; } = 5;

        public int RetryTimes4CameraCapturingImage { get; set; } = 3;

        public bool ResetStatisticInfoAfterStartingApplication { get; set; } = true;

        public bool ResetStatisticInfoBeforeStartingDetection { get; set; } = true;

        public string LastProjectName { get; set; } = "";

        public int UiRenderMaxParallelCount { get; set; } = 1;

        public Size AlgorithmToolThumbSize { get; set; } = new Size(100, 86);

        public float CanvasRenderImageScale { get; set; } = 0.5f;

        /// <summary>
        /// This is a public field rather than a property; Newtonsoft.Json serializes public fields
        /// by default, so it is still saved.
        /// </summary>
        public List<ImageProcessFlowConfig> ImageProcessFlows = new List<ImageProcessFlowConfig>();

        public bool DisplayCopryrightOnSplashscreen { get; set; } = true;

        public int MinDiskFreeSpace4RawImageInGB { get; set; } = 10;

        public int MinDiskFreeSpace4NgImageInGB { get; set; } = 1;

        public int Thread4SavingImages { get; set; } = 1;

        /// <summary>
        /// Default shortcut bindings, all for the algorithm tool target. Each Key is a numeric key
        /// code stored as-is in the JSON.
        /// </summary>
        public ShortCut[] ShortCutSettings { get; set; } = new ShortCut[]{ 
            new ShortCut { 
                Action = ShortCutManager.ACTION_COPY,
                Target = ShortCutManager.ALGORITHM_TOOL,
                Key = 131139
            },
            new ShortCut {
                Action = ShortCutManager.ACTION_PASTE,
                Target = ShortCutManager.ALGORITHM_TOOL,
                Key = 131158
            },
            new ShortCut {
                Action = ShortCutManager.ACTION_EDIT,
                Target = ShortCutManager.ALGORITHM_TOOL,
                Key = 131141
            },
            new ShortCut {
                Action = ShortCutManager.ACTION_DELETE,
                Target = ShortCutManager.ALGORITHM_TOOL,
                Key = 46
            }
        };

        public int IntervalInSeconds4CleaningDetectionFinishedProjects { get; set; } = 5;

        public bool TextValue4NgValueInFileOutput { get; set; } = true;

        public int DecimalPlaceNumber { get; set; } = 3;
        
        /// <summary>
        /// Read from the registry, not from JSON; SaveSecuritySetting stores it only while
        /// PasswordEnabled is true.
        /// </summary>
        [JsonIgnore]
        public string Password { get; set; } = string.Empty;

        /// <summary>
        /// Starts one day in the past, so with the password enabled the first NeedCheckPassword
        /// call returns true for any interval up to a day.
        /// </summary>
        [JsonIgnore]
        public DateTime LastTimeEnteringPassword { get; set; } = DateTime.Now.AddDays(-1);

        [JsonIgnore]
        public int EnterPasswordIntervalInMinute { get; set; } = 5;
    }

}
