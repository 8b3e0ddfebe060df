namespace QuadaVel.ProPlusUpdater.Model
{
    /// <summary>
    /// 升级步骤枚举页面类型
    /// </summary>
    public enum UpgradeStep
    {
        /// <summary>
        /// 未知步骤 -1
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// 显示流程简介流程页面 0
        /// </summary>
        Intro,
        /// <summary>
        /// 联网检查页面 1
        /// </summary>
        Check,
        /// <summary>
        /// 订阅检查页面 2
        /// </summary>
        Registry,
        /// <summary>
        /// 升级固件页面 3
        /// </summary>
        Upgrade,
        /// <summary>
        /// 升级结果页面 4
        /// </summary>
        Summary,
        /// <summary>
        /// 升级完成 5
        /// </summary>
        Complete
    }

    /// <summary>
    /// 底部按钮类型
    /// </summary>
    public enum ButtonType
    {
        /// <summary>
        /// 退出按钮 0
        /// </summary>
        Exit,
        /// <summary>
        /// 下一步按钮 1
        /// </summary>
        Next,
        /// <summary>
        /// 订阅检查页面的下一步按钮 2
        /// </summary>
        RegistryNext,
    }

    /// <summary>
    /// 订阅检查页面子页面枚举类型
    /// </summary>
    public enum RegistrySubpageType
    {
        /// <summary>
        /// 显示Mac地址子页面 0
        /// </summary>
        MacCode,
        /// <summary>
        /// 购买订阅码子页面 1
        /// </summary>
        BuyRegistryCode,
        /// <summary>
        /// 显示订阅码子页面 2
        /// </summary>
        RegistryCode,
    }
}
