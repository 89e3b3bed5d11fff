/*
 * Creates named loggers. A Log keeps only the name it was given, and GetLogger returns a new
 * instance on each call.
 */
namespace MiveNex.Util.Log
{
    /// <summary>
    /// 日志
    /// </summary>
    public class Log
    {
        public Log(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public static class LogFactory
    {
        public static Log GetLogger(string name)
        {
            return new Log(name);
        }
    }
}
