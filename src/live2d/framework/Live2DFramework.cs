namespace live2d.framework
{
    /// <summary>
    /// Live2D Framework 提供的功能的入口点类
    /// 
    /// 通过此类取得执行平台特定处理类为首要的处理
    /// </summary>
    public class Live2DFramework
    {
        public Live2DFramework()
        {
        }

        /// <summary>
        /// 执行平台（Iphone、Android等）特定处理类
        /// </summary>
        private static IPlatformManager platformManager;

        /// <summary>
        /// 获取平台实例
        /// </summary>
        /// <returns>平台实例</returns>
        public static IPlatformManager getPlatformManager()
        {
            // Returns null until setPlatformManager has been called.
            return platformManager;
        }

        /// <summary>
        /// 设置平台实例
        /// </summary>
        /// <param name="platformManager">平台实例</param>
        public static void setPlatformManager(IPlatformManager platformManager)
        {
            // One instance is shared by all callers, and each call replaces the previous one.
            Live2DFramework.platformManager = platformManager;
        }
    }
}
