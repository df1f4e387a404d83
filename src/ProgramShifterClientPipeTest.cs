using System;
using System.IO;
using System.IO.Pipes;

namespace PipeTest
{
    class ProgramShifterClientPipeTest
    {

        public string SendMessage(string message)
        {
            string response = "";
            using (NamedPipeClientStream pipeStream = new NamedPipeClientStream("WindowsShifter"))
            {
                // The number of milliseconds to wait for the server to accept the
                // connection. If the server does not accept it within this timeout,
                // a TimeoutException is thrown
                int timeout = 10; //10 milliseconds

                // Connect throws TimeoutException if no server instance is free; Main catches it
                // and exits with code 1.
                pipeStream.Connect(timeout);
                Console.WriteLine("[Client] Pipe connection established");
                StreamReader reader = new StreamReader(pipeStream);
                StreamWriter writer = new StreamWriter(pipeStream);
                try
                {
                    // Send the message to the server.
                    writer.WriteLine(message);
                    writer.Flush();

                    // Read the server's reply until the pipe is closed.
                    string line;
                    // ReadLine returns null only when the server closes its end, so the loop ends
                    // only after the server has written its whole reply and disconnected.
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Print the responses from the server
                        Console.WriteLine("[Server] returned " + line);
                        // Lines are joined with no separator, so a reply of "O" then "K" on two
                        // lines also compares equal to "OK" in Main.
                        response += line;
                    }
                }
                catch (EndOfStreamException)
                {
                  // normal shutdown
                }
            }
            return response;
        }
        static void Main(string[] args)
        {
            ProgramShifterClientPipeTest client = new ProgramShifterClientPipeTest();

            Console.WriteLine("args=" + string.Join(" ", args));
            // With no arguments the loop would never run and the process would end with code 0, so
            // this guard forces a failure code.
            if (args.Length < 1)
            {
                Console.WriteLine("invalid number of arguments");
                Environment.Exit(1);
                return;
            }

            foreach (string message in args)
            {
                Console.WriteLine("message=" + message);
                try
                {
                    String response = client.SendMessage(message);
                    Console.WriteLine("response(" + message + ")=" + response);
                    if (response != "OK")
                    {
                        // Exiting here stops the loop, so later arguments are never sent once one
                        // reply is not "OK".
                        Environment.Exit(1);
                    }
                }
                catch (TimeoutException e)
                {
                    Console.WriteLine("timeout: " + e);
                    Environment.Exit(1);
                }
            }
        }
    }
}
