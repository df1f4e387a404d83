// Stand-in for the WindowsShifter pipe server that the client in src/ talks to: not the real
// server, it only answers OK to each message that is not empty, so the client's own code can run.
using System;
using System.IO;
using System.IO.Pipes;

namespace PipeTest
{
    class WindowsShifter
    {
        static NamedPipeServerStream Listen()
        {
            return new NamedPipeServerStream("WindowsShifter", PipeDirection.InOut,
                NamedPipeServerStream.MaxAllowedServerInstances);
        }

        static void Main(string[] args)
        {
            NamedPipeServerStream pipeStream = Listen();
            Console.WriteLine("[Server] Listening on pipe WindowsShifter");
            while (true)
            {
                pipeStream.WaitForConnection();
                // The next instance listens before this one closes, since the client waits only 10 ms.
                NamedPipeServerStream next = Listen();
                using (pipeStream)
                {
                    StreamReader reader = new StreamReader(pipeStream);
                    StreamWriter writer = new StreamWriter(pipeStream);
                    string message = reader.ReadLine();
                    Console.WriteLine("[Server] received " + message);
                    writer.WriteLine(string.IsNullOrEmpty(message) ? "ERROR empty message" : "OK");
                    writer.Flush();
                }
                pipeStream = next;
            }
        }
    }
}
