namespace evveNex.CALRAREX
{
    /// <summary>
    /// 大小变化
    /// </summary>
    public enum AspectRatioSetting
    {
        /// <summary>
        /// 统一拉伸变化
        /// </summary>
        FixedAll,
        /// <summary>
        /// 固定高度，宽度拉伸
        /// </summary>
        FixedHeight,
        /// <summary>
        /// 固定宽度，高度拉伸
        /// </summary>
        FixedWidth
    }
}
