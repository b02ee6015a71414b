namespace Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using Xunit;

    public class SubassemblyTests : IDisposable
    {
        /// <summary>
        /// Four folders above the test output directory.
        /// </summary>
        private static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
        private const string Dll = "RStO12_Tafel_6_Zeile_2_V2019_1.dll";
        private const string Values = " RStO12_Tafel_6_Zeile_2_V2019_1 86e8c5b9b7a4495f947b206b11b92ad2 13.0.613.0";
        /// <summary>
        /// Host and DLL live in separate folders so the tests can tell which one receives the proxy
        /// library.
        /// </summary>
        private readonly string hostDir = Directory.CreateTempSubdirectory().FullName;
        private readonly string dllDir = Directory.CreateTempSubdirectory().FullName;

        public SubassemblyTests()
        {
            string hostBin = Path.Combine(Root, "stubs/Host/bin/Debug/net48");
            File.Copy(Path.Combine(hostBin, "Host.exe"), Path.Combine(hostDir, "Host.exe"));
            File.Copy(Path.Combine(hostBin, "ProxyDllTemplate.tpl"), Template);
            File.Copy(Path.Combine(Root, "src/bin/Debug/net48", Dll), Path.Combine(dllDir, Dll));
        }

        public void Dispose()
        {
            Directory.Delete(hostDir, true);
            Directory.Delete(dllDir, true);
        }

        private string Template => Path.Combine(hostDir, "ProxyDllTemplate.tpl");

        private string Library => Path.Combine(dllDir, "86e8c5b9b7a4495f947b206b11b92ad2_Proxy.dll");

        private (int Code, string Output, string Error) Run(params string[] methods)
        {
            string[] arguments = { Path.Combine(hostDir, "Host.exe"), Path.Combine(dllDir, Dll), "Subassembly.RStO12_Tafel_6_Zeile_2_V2019_1" };
            var start = new ProcessStartInfo("mono", arguments.Concat(methods)) { RedirectStandardOutput = true, RedirectStandardError = true };
            using Process process = Process.Start(start)!;
            // Standard error is drained asynchronously while standard output is read, so neither
            // pipe can fill and block the child process.
            var error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output, error.Result);
        }

        [Fact]
        public void FourCallsReachTheGeneratedLibrary()
        {
            var run = Run("Draw", "GetLogicalNames", "GetInputParameters", "GetOutputParameters");

            Assert.Equal(0, run.Code);
            // Each invoked method prints its own name followed by Values, one line per call, in
            // call order.
            Assert.Equal("Draw" + Values + "\nGetLogicalNames" + Values + "\nGetInputParameters" + Values + "\nGetOutputParameters" + Values + "\n", run.Output);
            Assert.True(File.Exists(Library));
            // The proxy is placed beside the subassembly DLL, not beside the host.
            Assert.False(File.Exists(Path.Combine(hostDir, Path.GetFileName(Library))));
        }

        [Fact]
        public void LibraryIsRebuiltOnlyFromANewerTemplate()
        {
            Assert.Equal("Draw" + Values + "\n", Run("Draw").Output);

            File.WriteAllText(Template, File.ReadAllText(Template).Replace("%Version_Proxy%", "%Version_Proxy% rebuilt"));
            // Dating the template one minute after the library makes it newer, so the edited text
            // appears in the output.
            File.SetLastWriteTimeUtc(Template, File.GetLastWriteTimeUtc(Library).AddMinutes(1));
            Assert.Equal("Draw" + Values + " rebuilt\n", Run("Draw").Output);

            File.WriteAllText(Template, File.ReadAllText(Template).Replace(" rebuilt", " again"));
            DateTime time = DateTime.UtcNow.AddMinutes(-5);
            File.SetLastWriteTimeUtc(Library, time);
            // With equal timestamps the template is not newer, so the " again" edit is ignored and
            // the " rebuilt" library stays.
            File.SetLastWriteTimeUtc(Template, time);
            Assert.Equal("Draw" + Values + " rebuilt\n", Run("Draw").Output);

            // Without any template the existing library is still used.
            File.Delete(Template);
            Assert.Equal("GetLogicalNames" + Values + " rebuilt\n", Run("GetLogicalNames").Output);
        }

        [Fact]
        public void TemplateThatDoesNotCompileFailsAndLeavesNoLibrary()
        {
            File.WriteAllText(Template, "not C#");

            var run = Run("Draw");

            Assert.NotEqual(0, run.Code);
            Assert.Contains("Failed to compile assembly from source!", run.Error);
            Assert.False(File.Exists(Library));
        }
    }
}
