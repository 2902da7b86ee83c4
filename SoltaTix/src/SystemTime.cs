using System.Runtime.InteropServices;

namespace SoltaTix
{
    /// <summary>
    /// The Win32 SYSTEMTIME structure, as SetLocalTime takes it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SystemTime
    {
        public ushort wYear;
        public ushort wMonth;
        public ushort wDayOfWeek;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
        public ushort wMiliseconds;
    }
}
