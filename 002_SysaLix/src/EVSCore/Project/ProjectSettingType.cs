namespace SysaLix.EVSCore.Project
{
    /// <summary>
    /// The key of a project setting; its name is the setting's file name. The code names some
    /// settings in several ways: those names are aliases of one value, so that one setting class
    /// is always kept in one file.
    /// </summary>
    public enum ProjectSettingType
    {
        /// <summary>ProjectSetting, the project's basic options.</summary>
        Basic = 0,
        Default = Basic,
        PrimarySetting = Basic,
        System = Basic,
        SystemSetting = Basic,
        Project = Basic,

        /// <summary>IOControlSetting, the IO card.</summary>
        IOControlSetting = 1,
        IoSetting = IOControlSetting,

        /// <summary>IOMotionControllerSetting, the IO monitor and motion controller.</summary>
        IOMonitorSetting = 2,

        /// <summary>LightControllerSetting.</summary>
        LightControllerSetting = 3,

        /// <summary>BarCodeSetting.</summary>
        BarCode = 4,

        /// <summary>IOOutputSetting, results sent to IO channels.</summary>
        IOOutput = 5,

        /// <summary>PLCSetting, the PLC connection.</summary>
        PLC = 6,

        /// <summary>PLCOutputSetting, results sent to the PLC.</summary>
        PLCOutput = 7,

        /// <summary>PeripheralComSetting, the serial port.</summary>
        PeripheralCommunication = 8,

        /// <summary>NetworkSetting, the network peripheral.</summary>
        PeripheralNetwork = 9,

        /// <summary>FileOutputSetting, results written to files.</summary>
        FileOutputSetting = 10,
    }
}
