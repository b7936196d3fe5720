using System;
using System.IO;
using System.Runtime.InteropServices;

namespace TormeBex
{
#if WINDOWS || XBOX
    static class Program
    {
        [DllImport("kernel32", CharSet = CharSet.Ansi, EntryPoint = "LoadLibrary", SetLastError = true)]
        private static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)]string lpFileName);
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            if (OperatingSystem.IsWindows())
                LoadLibrary("SteamOverlay32.dll");
            try
            {
                if (args != null)
                {
                    for(int i = 0;i<args.Length;i++)
                    {
                        if(args[i].Equals("logging"))
                        {
                            Logger.InitLogger();
                        }
                    }
                }
                Logger.Log("Logging Enabled");
                using (Game1 game = new Game1())
                {
                    game.Run();
                }
            }
            catch (Exception err)
            {
                StreamWriter fs = new StreamWriter("crashReport.txt");
                fs.AutoFlush = true;
                fs.WriteLine("Crash report");
                fs.WriteLine(err.StackTrace);
                fs.WriteLine("Message");
                fs.WriteLine(err.Message);
                fs.WriteLine("Version " + 12);
                fs.WriteLine("Sound Failed " + SoundManager.FailedSound);
                fs.WriteLine("WMP failed " + MusicPlayer.Mp3MusicPlayer.m_wmpMissing);
                fs.Close();
            }
        }
    }
#endif
}
