/*
 * Starts GTK, shows the main window and blocks in the main loop until the window's delete handler
 * quits it, then writes two console lines. Two helpers sit beside it: one launches a Mono process
 * with fixed paths and returns at once, and one recursively moves a directory tree, replacing
 * files of the same name at the destination.
 */
using System;
using Gtk;

namespace OpenUpdateExtLoad
{
	class MainClass
	{
		static string executablePath;
		static string stConfigFileName;
		
		public static void Main (string[] args)
		{
			Application.Init ();
			MainWindow win = new MainWindow ();
			win.Show ();
			// Returns only after Application.Quit is called from the window's delete handler.
			Application.Run ();
			Console.WriteLine ("passo 1");
			Console.WriteLine ("passo 2");
			Application.Quit ();
		}
		
		static void StartProcessAndWait ()
		{
		   System.Diagnostics.ProcessStartInfo procInfo = new System.Diagnostics.ProcessStartInfo (@"C:\Programmi\Mono-2.4\bin\mono.exe", @"C:\Programmi\OpenFirewall\OpenFirewall.exe");
		    // Runs from the folder holding this assembly, not the caller's current directory.
		    procInfo.WorkingDirectory = System.IO.Path.GetDirectoryName (System.Reflection.Assembly.GetExecutingAssembly ().Location);
		    procInfo.UseShellExecute = false;
		    procInfo.RedirectStandardOutput = true;
		  
		    System.Diagnostics.Process.Start (procInfo);
		}
		
		static void moveDirectoryFiles (string stSourcePath, string stDestPath)
		{
		    // Adds a trailing separator to both paths so plain concatenation like "/a/" + "x"
		    // forms valid paths.
		    if (!stSourcePath.EndsWith (System.IO.Path.DirectorySeparatorChar.ToString ()))
		        stSourcePath += System.IO.Path.DirectorySeparatorChar;
		 
		    if (!stDestPath.EndsWith (System.IO.Path.DirectorySeparatorChar.ToString ()))
		        stDestPath += System.IO.Path.DirectorySeparatorChar;
		 
		    string[] stFiles = System.IO.Directory.GetFiles (stSourcePath);
		    foreach (string stFile in stFiles)
		    {
		        string stFileName = System.IO.Path.GetFileName (stFile);
		        try
		        {
		            // File.Move throws if the target exists, so the target is deleted first; any
		            // failure skips only this file.
		            if (System.IO.File.Exists (stDestPath + stFileName))
		                System.IO.File.Delete (stDestPath + stFileName);
		 
		            System.IO.File.Move (stSourcePath + stFileName, stDestPath + stFileName);
		        }
		        catch (Exception)
		        {
		        }
		    }
		 
		    string[] stDirectories = System.IO.Directory.GetDirectories (stSourcePath);
		    foreach (string stDirectory in stDirectories)
		    {
		        string stDirName = System.IO.Path.GetFileName (stDirectory);
		        try
		        {
		            if (!System.IO.Directory.Exists (stDestPath + stDirName))
		                System.IO.Directory.CreateDirectory (stDestPath + stDirName);
		 
		            // Recursion empties each subfolder but leaves the source folders in place.
		            moveDirectoryFiles (stSourcePath + stDirName, stDestPath + stDirName);
		        }
		        catch (Exception)
		        {
		        }
		    }
		}
	}
}
