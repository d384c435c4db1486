/*
 * Tests GetLatestVersion and GetRemoteFileSize of the global Module1 against an FTP server started
 * from update_server.py with python3 on a free loopback port, serving a temporary folder. The
 * server address and account are passed through the UPDATE_SERVER, UPDATE_USER and UPDATE_PASSWORD
 * environment variables, which With sets around one action and clears afterwards. Tests write
 * files into the served folder, call the module and delete the files again, because the fixture
 * and its folder live for the whole class.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

namespace TeklaIO.Tests
{
    // Starts stubs/update_server.py on a free port of this machine, with the account tester/secret, for the tests of a class, and stops it after.
    public sealed class UpdateServer : IDisposable
    {
        /// <summary>
        /// The folder the FTP server serves; tests put their files here.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public readonly string Address;
        readonly Process server;

        public UpdateServer()
        {
            Directory.CreateDirectory(Folder);
            int port = FreePort();
            Address = "ftp://127.0.0.1:" + port + "/";
            // The script gets the port, the served folder, the user and the password as arguments.
            server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "\"" + Stub("update_server.py") + "\" " + port + " \"" + Folder + "\" tester secret") { UseShellExecute = false });
            // Polls the port every 100 ms until a TCP connect succeeds; the when filter lets the
            // SocketException escape after 100 tries or once the server process has exited, so a
            // server that fails to start breaks the fixture instead of hanging it.
            for (int tries = 0; ; tries++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) { }
                    break;
                }
                catch (SocketException) when (tries < 100 && !server.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        // A file of the stubs/ folder, found from this source file's place in the checkout.
        public static string Stub(string name, [CallerFilePath] string source = "")
        {
            // CallerFilePath fills in this source file's path at compile time, and stubs is a
            // sibling of its folder.
            return Path.Combine(Path.GetDirectoryName(source), "..", "stubs", name);
        }

        public static int FreePort()
        {
            // Port 0 asks the system for any free loopback port; the listener is stopped again so
            // the port can be handed to another process.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // The server runs until killed, so it is killed and awaited before its folder is
            // deleted.
            server.Kill();
            server.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }

    public class UpdateServerTests : IClassFixture<UpdateServer>
    {
        readonly UpdateServer server;

        public UpdateServerTests(UpdateServer server)
        {
            this.server = server;
        }

        static void With(string address, Action action)
        {
            // The address and account are set right before the action and removed in finally, even
            // when an assert fails.
            Environment.SetEnvironmentVariable("UPDATE_SERVER", address);
            Environment.SetEnvironmentVariable("UPDATE_USER", "tester");
            Environment.SetEnvironmentVariable("UPDATE_PASSWORD", "secret");
            try
            {
                action();
            }
            finally
            {
                // Setting a variable to null removes it from the process environment.
                Environment.SetEnvironmentVariable("UPDATE_SERVER", null);
                Environment.SetEnvironmentVariable("UPDATE_USER", null);
                Environment.SetEnvironmentVariable("UPDATE_PASSWORD", null);
            }
        }

        [Fact]
        public void LatestVersionIsTheNewestMatchingFile()
        {
            string[] files = { "TeklaIO_1.2.0.9.exe", "TeklaIO_1.2.0.10.exe", "Other_3.0.0.0.zip" };
            With(server.Address, () =>
            {
                // With no matching file on the server the result is "".
                Assert.Equal("", global::Module1.GetLatestVersion("TeklaIO_", ".exe", true));
                foreach (string file in files)
                {
                    File.WriteAllText(Path.Combine(server.Folder, file), file);
                }
                try
                {
                    Assert.Equal("1.2.0.10", global::Module1.GetLatestVersion("TeklaIO_", ".exe", true));
                }
                finally
                {
                    Array.ForEach(files, file => File.Delete(Path.Combine(server.Folder, file)));
                }
            });
        }

        [Fact]
        public void AServerThatIsDownGivesNoVersionAndAMessageOnlyWhenNotSilent()
        {
            // A free port with nothing listening: silent (true) must give "" and no message box,
            // while false must give "" and one message box captioned Error.
            With("ftp://127.0.0.1:" + UpdateServer.FreePort() + "/", () =>
            {
                string version = null;
                Assert.Empty(MessageBoxes.Closing(() => version = global::Module1.GetLatestVersion("TeklaIO_", ".exe", true)));
                Assert.Equal("", version);
                Assert.StartsWith("Error: ", Assert.Single(MessageBoxes.Closing(() => version = global::Module1.GetLatestVersion("TeklaIO_", ".exe", false))));
                Assert.Equal("", version);
            });
        }

        [Fact]
        public void RemoteFileSizeIsTheByteCountOrMinusOne()
        {
            // "twelve bytes" is 12 ASCII characters, so the size must be 12; a missing file must
            // give -1 and one Error message box.
            File.WriteAllText(Path.Combine(server.Folder, "TeklaIO_1.2.0.0.exe"), "twelve bytes");
            try
            {
                With(server.Address, () =>
                {
                    long size = 0;
                    Assert.Empty(MessageBoxes.Closing(() => size = global::Module1.GetRemoteFileSize("TeklaIO_1.2.0.0.exe")));
                    Assert.Equal(12, size);
                    Assert.StartsWith("Error: ", Assert.Single(MessageBoxes.Closing(() => size = global::Module1.GetRemoteFileSize("Missing.exe"))));
                    Assert.Equal(-1, size);
                });
            }
            finally
            {
                File.Delete(Path.Combine(server.Folder, "TeklaIO_1.2.0.0.exe"));
            }
        }
    }
}
