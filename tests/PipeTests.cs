/*
 * Runs the client and, where needed, the pipe server as separate dotnet processes, then checks the
 * client's exit code and printed output. RunWithServer starts the server, waits for its first
 * output line, runs the client through RunClient, and stops the server afterwards even when the
 * client run or an assertion fails.
 */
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
            // The dll is found in the test's own output directory, so both built programs must be
            // copied there.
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
                // Reading all output before WaitForExit keeps the client from blocking on a full
                // redirected output pipe.
                string output = client.StandardOutput.ReadToEnd();
                client.WaitForExit();
                return (client.ExitCode, output);
            }
        }

        static (int, string) RunWithServer(params string[] args)
        {
            using (Process server = Start("WindowsShifter.dll"))
            {
                try
                {
                    // The server prints this line only after creating its pipe, so the client
                    // starts against a listening pipe.
                    Assert.Contains("Listening", server.StandardOutput.ReadLine());
                    return RunClient(args);
                }
                finally
                {
                    // The server loops forever, so it must be killed here.
                    server.Kill();
                    server.WaitForExit();
                }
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
            // No server is started, so the client finds no pipe to connect to.
            Assert.Contains("timeout: ", output);
        }

        [Fact]
        public void EveryReplyOkExitsZero()
        {
            (int code, string output) = RunWithServer("left", "right");
            Assert.Equal(0, code);
            Assert.Contains("args=left right", output);
            Assert.Contains("response(left)=OK", output);
            Assert.Contains("response(right)=OK", output);
        }

        [Fact]
        public void EmptyMessageStopsBeforeTheNext()
        {
            (int code, string output) = RunWithServer("left", "", "right");
            Assert.Equal(1, code);
            Assert.Contains("response()=ERROR empty message", output);
            // After the empty argument gets its error reply, the client prints nothing for the
            // next argument.
            Assert.DoesNotContain("message=right", output);
        }
    }
}
