using System;

namespace Registration
{
    class Version
    {
        public static string Ver
        {
            get
            {
                return "1.1.0.8 Beta";
            }
        }

        public static string ShortVer
        {
            get
            {
                string[] vs = Ver.Split('.');
                return vs[0] + "." + vs[1] + "." + vs[2];
            }
        }
    }
}
