using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

/// <summary>Starts one of the stand-ins in stubs/ (built beside the tests) on 127.0.0.1 and stops it.</summary>
public sealed class StandIn : IDisposable
{
    private readonly Process process;

    public StandIn(string name, int port, string folder)
    {
        // tests/BelvaVik.Tests/bin/CONFIG/net48 -> the repository, and the stand-in's own output.
        DirectoryInfo output = new DirectoryInfo(HostFiles.LibraryDir);
        string root = output.Parent.Parent.Parent.Parent.Parent.FullName;
        string dll = Path.Combine(root, "stubs", name, "bin", output.Parent.Name, "net10.0", name + ".dll");
        process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port + " \"" + folder + "\"") { UseShellExecute = false });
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
        throw new InvalidOperationException(name + " did not start on port " + port);
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
    }
}
