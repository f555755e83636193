// Replacement for Plastic SCM's Codice.CmdRunner library: runs a command line in a folder and returns its standard output.
using System.Diagnostics;

namespace Codice.CmdRunner
{
    public static class CmdRunner
    {
        public static string ExecuteCommandWithStringResult(string command, string path)
        {
            int space = command.IndexOf(' ');
            ProcessStartInfo info = new ProcessStartInfo(command.Substring(0, space), command.Substring(space + 1));
            info.WorkingDirectory = path;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
