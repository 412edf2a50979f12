namespace Qualero.LineGene.Communications
{
    /// <summary>
    /// Each value is the ASCII command byte sent on the wire, so values must stay unique and must
    /// not change.
    /// </summary>
    public enum ProtocolTypes : int
    {
        /// <summary>
        /// 处理连接下位机请求的协议
        /// </summary>
        Connect = (byte)'g',

        /// <summary>
        /// 接收实时运行时间的协议
        /// </summary>
        ReceivedRuntime = (byte)'t',

        /// <summary>
        /// 接收荧光强度的协议
        /// </summary>
        ReceivedFluorescence = (byte)'l',

        /// <summary>
        /// 接收falt的协议
        /// </summary>
        ReceivedFalt = (byte)'o',

        /// <summary>
        /// 接收原始值的协议
        /// </summary>
        ReceivedOrigin = (byte)'v',

        /// <summary>
        /// 御芭阶段的协议
        /// </summary>
        ReceivedDryOrRunEnd = (byte)'d',

        /// <summary>
        /// 发送OLED亮度级别的协议
        /// </summary>
        SendLight = (byte)'i',

        /// <summary>
        /// 发送运行阶段的协议
        /// </summary>
        SendRunStage = (byte)'f',

        /// <summary>
        /// 处理停止运行请求的协议
        /// </summary>
        StopRun = (byte)'s',

        /// <summary>
        /// 处理开始运行请求的协议
        /// </summary>
        StartRun = (byte)'r',

        /// <summary>
        /// 设置错误提醒开关及提醒时间的协议
        /// </summary>
        SetAlarmMode = (byte)'k',

        /// <summary>
        /// 设置仪器的序列号
        /// </summary>
        SetSerialNo = (byte)'A',

        /// <summary>
        /// 读取仪器的序列号
        /// </summary>
        ReadSerialNo = (byte)'n',

        /// <summary>
        /// 调整X轴的协议
        /// </summary>
        AdjustXAxis = (byte)'u',

        /// <summary>
        /// 设定盖子温度和管体积
        /// </summary>
        SetCoverTempOrTubeVolume = (byte)'w',

        /// <summary>
        /// 运行(+)、融解(-)周期曲线的协议
        /// </summary>
        PlusAndMinusCycle = (byte)'z',

        /// <summary>
        /// 御芭的协议
        /// </summary>
        SendDry = (byte)'e',

        /// <summary>
        /// 跳过当前运行阶段的协议
        /// </summary>
        SkipCurrentRunStage = (byte)'j',

        /// <summary>
        /// 打开或关闭盖子的协议
        /// </summary>
        OpenOrCloseCover = (byte)'M',

        /// <summary>
        /// 读取累积运行时间协议
        /// </summary>
        ReadRunTime = (byte)'p',

        /// <summary>
        /// 清空累积运行时间协议
        /// </summary>
        ClearRunTime = (byte)'h',
        
        /// <summary>
        /// 发送基线荧光值协议
        /// </summary>
        SendBaseline = (byte)'m',

        /// <summary>
        /// 设定PMT信息协议
        /// </summary>
        SetPMTInfo = (byte)'x',

        /// <summary>
        /// 读取PMT信息协议
        /// </summary>
        ReadPMTInfo = (byte)'y',

        /// <summary>
        /// 调整Y轴协议
        /// </summary>
        AdjustYAxis = (byte)'q',

        /// <summary>
        /// 设定放大倍数协议
        /// </summary>
        SetChannelGain = (byte)'b',

        //USER
        UserManage = (byte)'0',
        /// <summary>
        /// Commands '1' to '9' and 'B' to 'K' handle host-side features; UserManage shares '0' and
        /// is split by subcommand characters.
        /// </summary>
        UserPermissionManage = (byte)'1',
        ExperManage = (byte)'2',
        TemplateManage = (byte)'3',
        /// <summary>
        /// The digits '4' and '8' are also used here, so these codes are distinct from the
        /// user-management subcommands.
        /// </summary>
        DisconnectInstrument = (byte)'4',
        StartRunUpper = (byte)'5',
        ConfirmInstrumentState = (byte)'6',
        GetAvailableInstruments = (byte)'7',
        ConfirmUpperIsConnected = (byte)'8',
        ErrorNotice = (byte)'9',
        GetUpperServiceInfo = (byte)'B',
        DisconnectNotice = (byte)'C',
        GetRunningExperInfo = (byte)'D',
        ReadAdjustXAxisResult = (byte)'E',
        GetInstrumentState = (byte)'F',
        /// <summary>
        /// 'G' to 'J' are sent to the instrument, as the comments note.
        /// </summary>
        SetChannelCoff = (byte)'G',//设定反应管校准系数(上位机 ==> 下位机)
        ReadChannelCoff = (byte)'H',//读取反应管校准系数(上位机 ==> 下位机)
        SetSerioName = (byte)'I',//设定拥有者的名字(上位机 ==> 下位机)
        GetSerioName = (byte)'J',//读取拥有者的名字

        /// <summary>
        /// 后续添加的协议
        /// </summary>
        GetCoverStatus = (byte)'K',//读取盖子状态
    }
}
