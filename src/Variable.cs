// Addresses the program takes from its settings.
namespace SyriNix
{
    public static class Variable
    {
        /// <summary>
        /// The IP-area service (setting IpServer): answers "ip|area" for the caller.
        /// </summary>
        public static string 问小王之纯真服务器()
        {
            return AppConfig.GetValue("IpServer");
        }
    }
}
