/*
 * Starts two stub boards on ports 5 and 0 in a fresh temporary directory and runs the command-line
 * utility in-process so tests can read its output and exit code. The constructor sets the registry
 * path and the working directory before it starts the boards, so every registry entry and relative
 * CSV path from the tests ends up in that directory. Start and Stop are shared with
 * DatabaseFixture. Through BoardCollection, every test class in the "Board" collection shares one
 * instance, and Dispose terminates both board processes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;

// окна Windows Forms в Mono нельзя показывать из нескольких потоков сразу
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Заглушки платы (COM5 и COM0, адрес 81) во временном каталоге, который становится рабочим;
    /// реестр Mono - в том же каталоге. Нужен LD_PRELOAD=stubs/ptyioctl.so (см. README).
    /// </summary>
    public class BoardFixture : IDisposable
    {
        /// <summary>
        /// Found by walking up from the test binaries until a directory containing "stubs" appears;
        /// the stub scripts and the SQL stub executable are resolved against it.
        /// </summary>
        public static readonly string Root = FindRoot();
        /// <summary>
        /// A new GUID per fixture keeps separate runs from sharing board marker files, registry
        /// data or CSV output.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "crossboard-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Process[] _boards;

        public BoardFixture()
        {
            Directory.CreateDirectory(Dir);
            // This is set before any registry access or board start, so the in-process utility and
            // the child processes inherit it.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
            // Relative paths such as "--csv=state.csv" resolve here, which is why tests read CSV
            // files from Path.Combine(Dir, ...).
            Environment.CurrentDirectory = Dir;
            _boards = new Process[] { StartBoard(5), StartBoard(0) };
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        private Process StartBoard(int port)
        {
            Process board = Start("bash", Path.Combine(Root, "stubs", "crossboard.sh") + " " + Dir + " " + port, null);
            // Polls every 100 ms for at most 100 rounds (about 10 s) until the marker file
            // ".board<port>" exists in Dir; the extra second afterwards gives the stub time before
            // the first command.
            for (int i = 0; i < 100 && !File.Exists(Path.Combine(Dir, ".board" + port)); i++) Thread.Sleep(100);
            Thread.Sleep(1000);
            return board;
        }

        public static Process Start(string file, string arguments, StringBuilder output)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            Process process = Process.Start(info);
            // The handler is attached before BeginOutputReadLine, so no line is missed. When
            // output is null, lines are still read and then dropped.
            process.OutputDataReceived += delegate(object sender, DataReceivedEventArgs e)
            {
                // The lock is needed because the handler runs on a thread-pool thread while
                // DatabaseFixture reads the same builder under the same lock.
                if (output != null && e.Data != null) lock (output) output.AppendLine(e.Data);
            };
            process.BeginOutputReadLine();
            return process;
        }

        public static void Stop(Process process)
        {
            // Sends SIGTERM through the kill command rather than Process.Kill, then waits up to 5
            // s for the process to exit.
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            process.WaitForExit(5000);
        }

        /// <summary>
        /// Запуск CrossBoardUtil как из командной строки: вывод и код завершения
        /// </summary>
        public static string Run(out int exitCode, params string[] args)
        {
            // Main is non-public, so it is found by reflection and run in this process, which
            // shares the working directory, environment and registry path set by the constructor.
            MethodInfo main = Type.GetType("CrossBoardUtil.Program, CrossBoardUtil")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // ExitCode is reset before and after the call so that a code set by one command does
            // not leak into the next Run or into the test host's own exit code.
            Environment.ExitCode = 0;
            try
            {
                Console.SetOut(output);
                main.Invoke(null, new object[] { args });
            }
            finally
            {
                // This runs in finally so that console output is restored even when Main throws
                // (Invoke wraps the exception in TargetInvocationException).
                Console.SetOut(console);
                exitCode = Environment.ExitCode;
                Environment.ExitCode = 0;
            }
            return output.ToString();
        }

        public static string Run(params string[] args)
        {
            int exitCode;
            string output = Run(out exitCode, args);
            // The captured output becomes the failure message, so a failing command shows what the
            // utility printed.
            Assert.True(exitCode == 0, output);
            return output;
        }

        public void Dispose()
        {
            foreach (Process board in _boards) Stop(board);
        }
    }

    /// <summary>
    /// With xUnit, one BoardFixture instance is created for all classes marked
    /// [Collection("Board")] and is disposed after the last of them.
    /// </summary>
    [CollectionDefinition("Board")]
    public class BoardCollection : ICollectionFixture<BoardFixture>
    {
    }
}
