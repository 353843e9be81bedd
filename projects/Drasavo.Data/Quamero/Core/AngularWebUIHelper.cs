/*
 * Hosts the built Angular UI from the wwwroot folder under the current directory through a shared
 * StaticFileServer, and can also launch or kill an Angular CLI dev server. The server instance is
 * static, so StartServer and StopServer act on the same listener for the whole process.
 * StartDevServer locates the Angular project with FindProjectPath and runs ng serve through cmd in
 * that folder. It keeps the Process so StopDevServer can end it later.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Quamero.Core
{
    public class AngularWebUIHelper
    {
        private static Process angularDevServerProcess;
        private static StaticFileServer webuiServer = new StaticFileServer();

        public static void StartServer()
        {
            // Files resolve against the current working directory, not the assembly folder, so
            // launching from another directory serves a different or missing wwwroot.
            webuiServer.Start("http://localhost:52373", Path.Combine(Environment.CurrentDirectory, "wwwroot"));
        }

        public static void StopServer()
        {
            webuiServer.Stop();
        }

        static void StartDevServer()
        {
            try
            {
                var projectPath = FindProjectPath();
                if (projectPath != null)
                {
                    // UseShellExecute true opens the command in its own console window. A failure
                    // to start is printed rather than thrown.
                    angularDevServerProcess = Process.Start(new ProcessStartInfo()
                    {
                        FileName = "cmd",
                        Arguments = "/c ng serve",
                        WorkingDirectory = projectPath,
                        UseShellExecute = true,
                        CreateNoWindow = false
                    });
                }
                else
                    Console.WriteLine("Angular project not found");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to start angular dev server " + ex.Message);
            }
        }

        static void StopDevServer()
        {
            try
            {
                // Only a process that is still running is killed. The field is then cleared, so a
                // second stop call does nothing.
                if (angularDevServerProcess != null && !angularDevServerProcess.HasExited)
                {
                    angularDevServerProcess.Kill();
                    angularDevServerProcess.Dispose();
                    angularDevServerProcess = null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to stop Angular dev server: " + ex.Message);
            }
        }

        /// <summary>
        /// Walks up from the base directory at most ten levels, checking each for
        /// Quamero.Angular.UI/package.json; at the drive root ".." stays at the root.
        /// </summary>
        static string FindProjectPath()
        {
            var p = AppContext.BaseDirectory;
            for (int i = 0; i < 10; i++)
            {
                var packagejson = Path.Combine(p, "Quamero.Angular.UI", "package.json");
                if (File.Exists(packagejson))
                {
                    // Returns the Quamero.Angular.UI folder itself, which is the working directory
                    // ng serve runs in.
                    return Path.GetDirectoryName(packagejson);
                }
                p = Path.GetFullPath(Path.Combine(p,".."));
            }
            return null;
        }
    }
}
