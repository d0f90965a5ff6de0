/*
 * Starts external programs. Call runs a program with no window and without shell execution. It can
 * capture standard output and standard error, waits for the program to exit, and returns the
 * captured text with trailing newlines trimmed; a failure to start or read is rethrown.
 * FindAndCall first passes the name through ResolveFile, which prefers a file in the application's
 * base directory. NavigateTo hands a path or URL to the shell so the system's associated program
 * opens it, and reports failure as false.
 */
using System;

namespace MilaRo.Common
{
    using System.IO;
    using System.Diagnostics;

    using MilaRo.Common.Diagnostics;

    /// <summary>
    /// 这个类提供执行Shell命令和打开系统默认程序打开制定文件的方法。
    /// </summary>
    public class Shell
    {
        private const string TAG = "Shell";

        /// <summary>
        /// 执行一个Shell命令并得到执行后的值
        /// </summary>
        /// <param name="commandLine"></param>
        /// <param name="arguments"></param>
        /// <param name="ignoreReturns"></param>
        /// <returns></returns>
        public static string Call(string commandLine, string arguments = "", bool ignoreReturns = false, bool readError = false)
        {
            if (Logger.IsD)
            {
                Logger.D(TAG, "Shell.Call(" + commandLine + "," + arguments + ")");
            }

            ProcessStartInfo info = new ProcessStartInfo(commandLine);
            info.Arguments = arguments;
            info.CreateNoWindow = true;
            // When ignoreReturns is true, the output is not redirected and the output part of the
            // result stays empty.
            info.RedirectStandardOutput = !ignoreReturns;
            info.RedirectStandardError = readError;
            // UseShellExecute must be false for the standard streams to be redirected.
            info.UseShellExecute = false;
            // start process
            Process p = null;
            try
            {
                // A program that cannot be found or started makes Process.Start throw
                // Win32Exception, which is passed on to the caller.
                p = Process.Start(info);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                Logger.W(TAG, "Call(" + commandLine + "," + arguments + ") Failed: " + e.Message);
                throw e;
            }
            // wait for process to end
            try
            {
                string result = string.Empty;
                // Standard error is read on its own task while standard output is read here.
                // Reading the two streams one after the other can block when the child fills the
                // pipe of the stream that is not being read.
                var errorTask = readError ? System.Threading.Tasks.Task.Factory.StartNew(() => p.StandardError.ReadToEnd()) : null;
                if (!ignoreReturns)
                {
                    result += p.StandardOutput.ReadToEnd();
                    // For output "ok\r\n" this gives "ok".
                    result = result.TrimEnd('\r', '\n');

                    if (Logger.IsD)
                    {
                        Logger.D(TAG, "Call(" + commandLine + "," + arguments + ") Returns: " + result);
                    }
                }
                if (readError)
                {
                    // Result blocks until the child closes standard error. The error text is
                    // appended to the output with no separator, so output "a" and error "b\n" give
                    // "ab".
                    result += errorTask.Result;
                    result = result.TrimEnd('\r', '\n');

                    if (Logger.IsD)
                    {
                        Logger.D(TAG, "Call(" + commandLine + "," + arguments + ") Returns: " + result);
                    }
                }
                // Wait for the process to exit.
                p.WaitForExit();
                // The exit code is not examined; only the text is returned. Close frees the
                // process handle.
                p.Close();

                return result;
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Call(" + commandLine + "," + arguments + ") Failed: " + e.Message);
                throw e;
            }
        }

        public static string FindAndCall(String command, string arguments = "", bool ignoreReturns = false)
        {
            // readError is not passed on, so this path never captures standard error.
            return Call(ResolveFile(command), arguments, ignoreReturns);
        }

        /// <summary>
        /// 如果filename是相对路径，那么它查找该文件的目录然后返回以该目录作为根的完整路径。
        /// 否则，就直接返回fileName(如果是在环境变量定义的Path中应该是直接使用的。如果不是那就是无效路径，会导致
        /// Process.Start执行失败，导致异常。)
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string ResolveFile(string fileName)
        {
            // When fileName is an absolute path, Path.Combine returns it unchanged.
            string resolvedPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

            // For example, "tool.exe" is turned into its full path when it lies in the base
            // directory. Otherwise it is passed on unchanged, so Process.Start searches for it
            // elsewhere, such as the PATH.
            resolvedPath = File.Exists(resolvedPath) ? resolvedPath : fileName; //速度有点慢, 可能超时

            if (Logger.IsD)
            {
                Logger.D(TAG, "Shell.ResolveFile: Resolved Path = " + resolvedPath);
            }
            return resolvedPath;
        }

        /// <summary>
        /// 打开系统默认浏览器打开制定目录中的文件
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool NavigateTo(string url)
        {
            if (Logger.IsD)
            {
                Logger.D(TAG, "Shell.NavigateTo(" + url + ")");
            }

            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = url;
            // With shell execution the system picks the associated program: an http URL opens the
            // default browser, and a document path opens its viewer.
            info.UseShellExecute = true;

            try
            {
                // Returns true once the launch succeeds; it does not wait for the opened program.
                Process.Start(info);
                return true;
            }
            catch (Exception e)
            {
                Logger.W(TAG, "NavigateTo(" + url + ") Failed: " + e.Message);
                return false;
            }
        }

    }
}
