using System;
using System.Threading;
using ApplicationLogic;

namespace Example
{
  /// <summary>
  /// Runs a DoTheJob of the Count given as the first argument, printing each step; Enter stops it.
  /// </summary>
  public class Program
  {
    public static void Main(string[] args)
    {
      DoTheJob job = new DoTheJob();
      if (args.Length > 0)
        job.Count = int.Parse(args[0]);
      ManualResetEvent ended = new ManualResetEvent(false);
      job.Progress += new EventHandler<ProgressInfo>((sender, p) => Console.WriteLine(p.Done + "/" + p.Count));
      job.Done += new EventHandler((sender, e) => { Console.WriteLine("Done"); ended.Set(); });
      job.Aborted += new EventHandler((sender, e) => { Console.WriteLine("Aborted"); ended.Set(); });
      job.start();
      // enter stops the job; end of input lets it run on
      Thread input = new Thread(() => { if (Console.ReadLine() != null) job.stop(); });
      input.IsBackground = true;
      input.Start();
      ended.WaitOne();
    }
  }
}
