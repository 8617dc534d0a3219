// Blank stand-in for the library's hidden texts: the real holder keeps them hidden and is not in
// the sources. Each accessor the code calls answers string.Empty; no text and no decoder are here.
namespace u
{
    internal static class AppConfig
    {
        public static string I() { return string.Empty; }
        public static string i() { return string.Empty; }
        public static string J() { return string.Empty; }
        public static string j() { return string.Empty; }
        public static string K() { return string.Empty; }
        public static string k() { return string.Empty; }
        public static string L() { return string.Empty; }
        public static string l() { return string.Empty; }
        public static string M() { return string.Empty; }
        public static string m() { return string.Empty; }
        public static string N() { return string.Empty; }
        public static string n() { return string.Empty; }
        public static string O() { return string.Empty; }
        public static string Q() { return string.Empty; }
        public static string q() { return string.Empty; }
        public static string R() { return string.Empty; }
    }
}
