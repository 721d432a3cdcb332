/*
 * Tests DoTheJob by turning each event it raises into a string in one queue, which every test then
 * reads in the order the events came. xUnit builds a new instance for each test, so each test gets
 * its own job, queue and handlers from the constructor. Tests only call start, stop and Count,
 * then compare the joined strings.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using ApplicationLogic;
using Xunit;

namespace ApplicationLogic.Tests
{
  /// <summary>
  /// Runs DoTheJob with a small Count and reads its events in the order they came.
  /// </summary>
  public class DoTheJobTests
  {
    private DoTheJob job = new DoTheJob();
    /// <summary>
    /// Handlers may add from other threads while the test thread takes, and the default backing
    /// queue keeps adds in first-in-first-out order.
    /// </summary>
    private BlockingCollection<string> events = new BlockingCollection<string>();

    public DoTheJobTests()
    {
      job.Progress += new EventHandler<ProgressInfo>(onProgress);
      job.Done += new EventHandler((sender, e) => events.Add("Done"));
      job.Aborted += new EventHandler((sender, e) => events.Add("Aborted"));
    }

    private void onProgress(object sender, ProgressInfo p)
    {
      events.Add(p.Done + "/" + p.Count);
    }

    // the next n events, waiting a few seconds for each
    private string next(int n)
    {
      string all = "", e;
      // A timeout yields "none" instead of failing, so a short sequence still shows where it
      // stopped: for example "1/3" then silence gives "1/3 none none none" for next(4).
      for (int i = 0; i < n; i++)
        all += (events.TryTake(out e, 3000) ? e : "none") + " ";
      return all.Trim();
    }

    // no event within a few steps
    private bool quiet()
    {
      string e;
      // Whatever arrives within 300 ms is taken and lost.
      return !events.TryTake(out e, 300);
    }

    [Fact]
    public void runsToDoneThenStartsAgainAtOne()
    {
      job.Count = 3;
      job.start();
      Assert.Equal("1/3 2/3 3/3 Done", next(4));
      job.start();
      Assert.Equal("1/3 2/3 3/3 Done", next(4));
    }

    [Fact]
    public void stopAbortsThenStartBeginsAgainAtOne()
    {
      job.Count = 100;
      job.start();
      Assert.Equal("1/100 2/100", next(2));
      job.stop();
      Assert.Equal("Aborted", next(1));
      Assert.True(quiet());
      job.start();
      Assert.Equal("1/100", next(1));
      job.stop();
    }

    [Fact]
    public void countLoweredDuringRunStillEndsWithDone()
    {
      // lowered inside step 2, before that step's check
      job.Progress += new EventHandler<ProgressInfo>((sender, p) => { if (p.Done == 2) job.Count = 1; });
      // This handler runs after onProgress, so "2/100" is recorded before Count drops.
      job.Count = 100;
      job.start();
      Assert.Equal("1/100 2/100 Done", next(3));
    }

    [Fact]
    public void slowProgressHandlerStepsInTurnAndEndsOnce()
    {
      // each step outlasts the 100 ms interval; enough pool threads let the ticks overlap
      ThreadPool.SetMinThreads(16, 16);
      job.Progress += new EventHandler<ProgressInfo>((sender, p) => { Thread.Sleep(250); events.Add("slept"); });
      job.Count = 3;
      job.start();
      Assert.Equal("1/3 slept 2/3 slept 3/3 slept Done", next(7));
      Assert.True(quiet());
    }

    [Fact]
    public void removedProgressHandlerIsNotCalled()
    {
      // Removal works with a new delegate because delegates compare equal by target and method.
      job.Progress -= new EventHandler<ProgressInfo>(onProgress);
      job.Count = 2;
      job.start();
      Assert.Equal("Done", next(1));
    }

    [Fact]
    public void secondStartStepsOnce()
    {
      job.Count = 3;
      job.start();
      // A second start while running must not add steps.
      job.start();
      Assert.Equal("1/3 2/3 3/3 Done", next(4));
      Assert.True(quiet());
    }
  }
}
