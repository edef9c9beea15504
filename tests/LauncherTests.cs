/*
 * Checks the launcher end to end by running its built executable under mono in a fresh temporary
 * folder laid out as its install folder. Each test writes conf/openupdate/integrate,
 * conf/openupdate/load and staged files under updates. Each test then runs the launcher and
 * inspects its exit code, the moved files and the "ran" file that run.sh leaves behind. Setup and
 * teardown give every test its own folder, so tests share no files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NUnit.Framework;

namespace OpenupdateExtLoad.Tests
{
	[TestFixture]
	public class LauncherTests
	{
		/// <summary>
		/// dir is the per-test install folder, and launcherErrors holds the standard error of the
		/// last RunLauncher call.
		/// </summary>
		string dir, launcherErrors;

		[SetUp]
		public void CopyLauncher ()
		{
			// A random name keeps each test apart, and RemoveFolder deletes the folder recursively
			// afterwards.
			dir = Path.Combine (Path.GetTempPath (), Path.GetRandomFileName ());
			Directory.CreateDirectory (Path.Combine (dir, "conf/openupdate"));
			File.Copy (Path.Combine (AppDomain.CurrentDomain.BaseDirectory, "OpenupdateExtLoad.exe"), Path.Combine (dir, "OpenupdateExtLoad.exe"));
			// The loaded program: it writes its argument count and arguments to "ran" in its current folder.
			Write ("run.sh", "#!/bin/sh\necho \"$#:$*\" > ran.tmp\nmv ran.tmp ran\n");
		}

		[TearDown]
		public void RemoveFolder ()
		{
			Directory.Delete (dir, true);
		}

		void Write (string name, string text)
		{
			// Creates parent folders first, so nested names such as "updates/lib/deep/c.txt" can
			// be written.
			Directory.CreateDirectory (Path.GetDirectoryName (Path.Combine (dir, name)));
			File.WriteAllText (Path.Combine (dir, name), text);
		}

		string Read (string name)
		{
			return File.ReadAllText (Path.Combine (dir, name));
		}

		int RunLauncher ()
		{
			// Quoting keeps a temporary path that contains spaces as one argument.
			var start = new ProcessStartInfo ("mono", "\"" + Path.Combine (dir, "OpenupdateExtLoad.exe") + "\"");
			start.UseShellExecute = false;
			// The working directory differs from dir, so passing tests show that the launcher
			// finds conf and updates, and starts run.sh, beside itself.
			start.WorkingDirectory = Path.GetTempPath ();
			start.RedirectStandardError = true;
			using (Process launcher = Process.Start (start)) {
				// Reading standard error before waiting stops a full pipe from blocking both
				// processes.
				launcherErrors = launcher.StandardError.ReadToEnd ();
				launcher.WaitForExit ();
				return launcher.ExitCode;
			}
		}

		string WaitForRan ()
		{
			// Polls for up to 100 × 100 ms = 10 s, because the loaded program may outlive the
			// launcher. run.sh renames ran.tmp, so "ran" only appears once complete.
			for (int i = 0; i < 100 && !File.Exists (Path.Combine (dir, "ran")); i++)
				Thread.Sleep (100);
			return File.Exists (Path.Combine (dir, "ran")) ? Read ("ran").Trim () : null;
		}

		[Test]
		public void IntegratesUpdatesThenStartsLoadedProgramWithArguments ()
		{
			// Surrounding spaces and a newline still count as 1.
			Write ("conf/openupdate/integrate", " 1\n");
			Write ("conf/openupdate/load", "/bin/sh\nrun.sh first second\n");
			Write ("a.txt", "old");
			Write ("lib/kept.txt", "kept");
			Write ("lib/b.txt", "old");
			Write ("updates/a.txt", "new");
			Write ("updates/lib/b.txt", "new");
			Write ("updates/lib/deep/c.txt", "new");

			// A successful start returns 255.
			Assert.AreEqual (255, RunLauncher ());
			Assert.AreEqual ("2:first second", WaitForRan ());
			Assert.AreEqual ("new", Read ("a.txt"));
			Assert.AreEqual ("kept", Read ("lib/kept.txt"));
			Assert.AreEqual ("new", Read ("lib/b.txt"));
			Assert.AreEqual ("new", Read ("lib/deep/c.txt"));
			Assert.IsTrue (Directory.Exists (Path.Combine (dir, "updates")));
			// The updates folder stays, but the subfolders whose files all moved are gone.
			Assert.IsEmpty (Directory.GetDirectories (Path.Combine (dir, "updates")));
		}

		[Test]
		public void KeepsStagedSubfolderWhoseFileFailedToMove ()
		{
			Write ("conf/openupdate/integrate", "1");
			Write ("conf/openupdate/load", "/bin/sh\nrun.sh\n");
			// A folder stands where the staged file should go, so moving the file fails.
			Write ("lib/x.txt/inner", "inner");
			Write ("updates/lib/x.txt", "new");
			Write ("updates/lib/y.txt", "new");
			Write ("updates/done/z.txt", "new");

			Assert.AreEqual (255, RunLauncher ());
			Assert.AreEqual ("0:", WaitForRan ());
			Assert.AreEqual ("new", Read ("lib/y.txt"));
			Assert.AreEqual ("new", Read ("done/z.txt"));
			// The file that failed to move stays staged, while its sibling y.txt still moved.
			Assert.AreEqual ("new", Read ("updates/lib/x.txt"));
			Assert.IsFalse (Directory.Exists (Path.Combine (dir, "updates/done")));
		}

		[Test]
		public void LeavesUpdatesUnlessIntegrateIsOneAndStartsOneLineLoadWithoutArguments ()
		{
			Write ("conf/openupdate/integrate", "0");
			Write ("updates/a.txt", "new");
			Write ("updates/lib/b.txt", "new");
			// A one-line load names the whole program, so it must be the script itself.
			Write ("conf/openupdate/load", Path.Combine (dir, "run.sh"));
			// The script must be executable because it is started directly.
			Process.Start ("chmod", "+x \"" + Path.Combine (dir, "run.sh") + "\"").WaitForExit ();

			Assert.AreEqual (255, RunLauncher ());
			Assert.AreEqual ("0:", WaitForRan ());
			Assert.AreEqual ("new", Read ("updates/a.txt"));
			Assert.AreEqual ("new", Read ("updates/lib/b.txt"));
			Assert.IsFalse (File.Exists (Path.Combine (dir, "a.txt")));
		}

		[Test]
		public void FailsAndStartsNothingWithoutIntegrateFile ()
		{
			Write ("conf/openupdate/load", "/bin/sh\nrun.sh\n");

			int code = RunLauncher ();
			// Gives any wrongly started program time to write "ran" before its absence is
			// asserted.
			Thread.Sleep (1000);
			Assert.AreNotEqual (255, code);
			Assert.AreNotEqual (0, code);
			StringAssert.Contains ("FileNotFoundException", launcherErrors);
			Assert.IsFalse (File.Exists (Path.Combine (dir, "ran")));
		}

		[Test]
		public void LoadedProgramCanWriteToStandardOutputAfterLauncherExits ()
		{
			Write ("conf/openupdate/integrate", "0");
			// The quoted -c script stays one argument and writes output after the launcher has
			// exited.
			Write ("conf/openupdate/load", "/bin/sh\n-c \"sleep 1; echo loaded program output && echo 0: > ran\"\n");

			Assert.AreEqual (255, RunLauncher ());
			Assert.AreEqual ("0:", WaitForRan ());
		}
	}
}
