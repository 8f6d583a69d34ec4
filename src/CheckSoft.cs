// The service host and the purchase pages of the three editions (appended to Network.GetStr(1)).
using System;

namespace SyriNix
{
    public static class CheckSoft
    {
        public static string strHostName
        {
            get { return new Uri(Network.GetStr(1)).Host; }
        }

        public const string strIDVerSBuy = "GouMaiS.aspx?UserId=";
        public const string strIDVerPBuy = "GouMaiP.aspx?UserId=";
        public const string strIDVerUBuy = "GouMaiU.aspx?UserId=";
    }
}
