// Stand-in for the product's separate updater program (UpdateApp.exe): it only appends its
// command line arguments, with a timestamp, to UpdateApp.log in its own folder, then exits.
using System;
using System.IO;

namespace UpdateApp
{
    static class Program
    {
        static void Main(string[] args)
        {
            // Not AppDomain.BaseDirectory: Mono cuts a path started as "dir\default\UpdateApp.exe" at its last '/'.
            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', Path.DirectorySeparatorChar));
            File.AppendAllText(Path.Combine(folder, "UpdateApp.log"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + string.Join(" ", args) + Environment.NewLine);
        }
    }
}
