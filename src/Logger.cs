using System.IO;

/// <summary>
/// Writes a log file once InitLogger has been called (the "logging" start argument); until then
/// Log does nothing.
/// </summary>
public static class Logger
{
    static StreamWriter sm_writer;

    public static void InitLogger()
    {
        sm_writer = new StreamWriter("log.txt", true);
        sm_writer.AutoFlush = true;
    }

    public static void Log(string text)
    {
        if (sm_writer != null)
            sm_writer.WriteLine(text);
    }

    public static void EndLogging()
    {
        if (sm_writer != null)
            sm_writer.Close();
        sm_writer = null;
    }
}
