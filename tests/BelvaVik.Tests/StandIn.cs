using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

/// <summary>Starts a server on 127.0.0.1 for a test, waits until it listens, and stops it.</summary>
public sealed class StandIn : IDisposable
{
    private readonly Process process;

    /// <summary>One of the stand-ins in stubs/, built beside the tests.</summary>
    public StandIn(string name, int port, string folder)
        : this("dotnet", "\"" + StubDll(name) + "\" " + port + " \"" + folder + "\"", port)
    {
    }

    public StandIn(string program, string arguments, int port)
    {
        process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false });
        for (int i = 0; i < 300; i++)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port))
                {
                    return;
                }
            }
            catch (SocketException)
            {
                Thread.Sleep(100);
            }
        }
        throw new InvalidOperationException(program + " did not start on port " + port);
    }

    private static string StubDll(string name)
    {
        // tests/BelvaVik.Tests/bin/CONFIG/net48 -> the repository, and the stand-in's own output.
        DirectoryInfo output = new DirectoryInfo(HostFiles.LibraryDir);
        string root = output.Parent.Parent.Parent.Parent.Parent.FullName;
        return Path.Combine(root, "stubs", name, "bin", output.Parent.Name, "net10.0", name + ".dll");
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
    }
}
