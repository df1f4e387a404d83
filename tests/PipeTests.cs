using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace PipeTest.Tests
{
    // Every test that touches the pipe stays in this one class, so that none run at once.
    public class PipeTests
    {
        static Process Start(string dll, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, dll));
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            return Process.Start(info);
        }

        static (int, string) RunClient(params string[] args)
        {
            using (Process client = Start("ProgramShifterClientPipeTest.dll", args))
            {
                string output = client.StandardOutput.ReadToEnd();
                client.WaitForExit();
                return (client.ExitCode, output);
            }
        }

        [Fact]
        public void NoArgumentsExitsOne()
        {
            (int code, string output) = RunClient();
            Assert.Equal(1, code);
            Assert.Contains("invalid number of arguments", output);
        }

        [Fact]
        public void NoServerTimesOut()
        {
            (int code, string output) = RunClient("left");
            Assert.Equal(1, code);
            Assert.Contains("timeout: ", output);
        }
    }
}
