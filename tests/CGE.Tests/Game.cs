/*
 * Builds a throwaway copy of the program and runs it inside a detached tmux session so tests can
 * drive it through the screen. The constructor copies the CGE and Lua assemblies and the native
 * runtimes folder into a temporary folder, writes the given files and starts the session. Screen,
 * Show and Keys then talk to that same session by name, and Dispose kills the session and deletes
 * the folder. Each of these calls goes through Tmux, which runs one tmux command to completion and
 * returns its standard output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace CGE.Tests
{
    /// <summary>
    /// Runs the built program as a user does: from its own folder holding entry.lua (and, when
    /// given, strings.txt and symbols.txt), in a detached 80x24 tmux terminal whose screen is read
    /// back. The shell prints EXIT=code when the program ends.
    /// </summary>
    public sealed class Game : IDisposable
    {
        /// <summary>
        /// Shared by all instances and bumped with Interlocked, so games built on parallel test
        /// threads still get distinct session names.
        /// </summary>
        private static int count;
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "cge-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The process id keeps concurrent test runs apart and the counter keeps games within one
        /// run apart, giving names such as "cge1234-3".
        /// </summary>
        private readonly string session = "cge" + Environment.ProcessId + "-" + Interlocked.Increment(ref count);

        public Game(string script, string strings = null, string symbols = "#*")
        {
            string bin = AppContext.BaseDirectory;
            Directory.CreateDirectory(Dir);
            // Only files named CGE.* or ending in Lua.dll are copied from the test output folder.
            foreach (string file in Directory.GetFiles(bin, "*.*").Where(f => Path.GetFileName(f).StartsWith("CGE.") || f.EndsWith("Lua.dll")))
                File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
            // Native libraries keep their path relative to the output folder, so the copy keeps
            // the runtimes/... layout.
            foreach (string file in Directory.GetFiles(Path.Combine(bin, "runtimes"), "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(Dir, Path.GetRelativePath(bin, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            File.WriteAllText(Path.Combine(Dir, "entry.lua"), script);
            if (strings != null)
                File.WriteAllText(Path.Combine(Dir, "strings.txt"), strings);
            if (symbols != null)
                File.WriteAllText(Path.Combine(Dir, "symbols.txt"), symbols);
            // The shell prints "before" first so a test can check that the program cleared it. It
            // then runs the host executable on CGE.dll from Dir and prints its exit status. The
            // final sleep keeps the pane alive for a minute so the EXIT line can still be
            // captured.
            Tmux("new-session", "-d", "-s", session, "-x", "80", "-y", "24", "-c", Dir,
                "echo before; '" + Environment.ProcessPath + "' CGE.dll; echo EXIT=$?; sleep 60");
        }

        /// <summary>
        /// The screen's rows, padded to 80 columns, once until holds or after 10 s.
        /// </summary>
        public string[] Screen(Func<string[], bool> until, bool colours = false)
        {
            string[] rows = null;
            // Polls at most 100 times, 100 ms apart, and returns the last capture even if until
            // never held. The first pass always captures, so until never sees null.
            for (int i = 0; i < 100 && (rows == null || !until(rows)); i++)
            {
                Thread.Sleep(100);
                // -e keeps colour escape sequences in the capture, and -N keeps trailing spaces.
                // Rows are padded to 80 so tests can index and compare short rows.
                rows = Tmux("capture-pane", "-p", colours ? "-e" : "-N", "-t", session)
                    .Split('\n').Select(r => r.PadRight(80)).ToArray();
            }
            return rows;
        }

        public string Show(string format)
        {
            // display -p expands a tmux format such as "#{pane_title}" for the session; Trim drops
            // the trailing newline.
            return Tmux("display", "-p", "-t", session, format).Trim();
        }

        public void Keys(string keys)
        {
            // -l sends the text literally, one character at a time, rather than reading it as key
            // names.
            Tmux("send-keys", "-t", session, "-l", keys);
        }

        public void Dispose()
        {
            Tmux("kill-session", "-t", session);
            Directory.Delete(Dir, true);
        }

        private static string Tmux(params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("tmux") { RedirectStandardOutput = true };
            // -L puts every session on a separate tmux server socket named cge-tests, away from
            // the user's own sessions.
            foreach (string arg in new[] { "-L", "cge-tests" }.Concat(args))
                info.ArgumentList.Add(arg);
            using (Process p = Process.Start(info))
            {
                // Output is read to the end before waiting for exit, so a full pipe cannot stall
                // tmux.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }
    }
}
