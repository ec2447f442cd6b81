using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using BootLoader;

namespace lannobex
{
    /// <summary>
    /// Loads a hex file into the robot on a background worker, printing the progress and the result
    /// in the chosen language, with the banner shown meanwhile when a picture is given.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: lannobex.exe <hex file> <V1|V2|V3> [language] [banner picture path or URL]");
                return 1;
            }

            Languages texts = new Languages(args.Length > 2 ? args[2] : "english");
            // Created before the worker starts, so that its reports come back on this thread.
            AdvForm banner = args.Length > 3 ? new AdvForm(args[3]) : null;
            RunWorkerCompletedEventArgs completed = null;

            BackgroundWorker bw = new BackgroundWorker();
            bw.WorkerReportsProgress = true;
            bw.DoWork += delegate(object sender, DoWorkEventArgs e)
            {
                using (BootLoaderClass btl = new BootLoaderClass(args[0], args[1], bw))
                {
                    e.Result = btl.btl_status() != 0 ? -12345 : btl.Run();
                }
            };
            bw.ProgressChanged += delegate(object sender, ProgressChangedEventArgs e)
            {
                Console.WriteLine(texts.text("progress") + " " + e.ProgressPercentage + " %");
            };
            bw.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                completed = e;
                if (banner != null)
                {
                    banner.Close();
                }
            };

            bw.RunWorkerAsync();
            if (banner != null)
            {
                Application.Run(banner);
            }
            while (completed == null)
            {
                // After a warning box the worker's reports are posted to this thread's messages.
                Application.DoEvents();
                Thread.Sleep(10);
            }

            // Result throws again what went wrong on the worker, if anything did.
            int result = (int)completed.Result;
            Console.WriteLine(texts.text("result" + result));
            return result;
        }
    }
}
