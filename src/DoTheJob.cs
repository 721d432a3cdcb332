using System;
using System.Runtime.CompilerServices;
using System.Timers;

namespace ApplicationLogic
{
  /// <summary>
  /// Runs a step every 100 ms on a timer thread; Progress fires each step, then Done once done
  /// reaches Count, or Aborted on stop().
  /// </summary>
  public class DoTheJob
  {
    private int done = 0;
    private int count = 100;
    
    private EventHandler<ProgressInfo> progressHandler;
    private EventHandler doneHandler;
    private EventHandler abortedHandler;
    
    // eventing
    public event EventHandler<ProgressInfo> Progress
    {
       // Synchronized locks this instance, so concurrent subscribers cannot lose each other's
       // handlers.
       [MethodImpl(MethodImplOptions.Synchronized)]
       add { progressHandler += value; }
       [MethodImpl(MethodImplOptions.Synchronized)]
       remove { progressHandler -= value; }
    }
    
    public event EventHandler Done
    {
       [MethodImpl(MethodImplOptions.Synchronized)]
       add { doneHandler += value; }
       [MethodImpl(MethodImplOptions.Synchronized)]
       remove { doneHandler -= value; }
    }
    
    public event EventHandler Aborted
    {
       [MethodImpl(MethodImplOptions.Synchronized)]
       add { abortedHandler += value; }
       [MethodImpl(MethodImplOptions.Synchronized)]
       remove { abortedHandler -= value; }
    }
    
    public int Count {
      get { return count; }
      set { count = value; }
    }
    
    // timer
    private Timer t = new Timer(100);
    
    // method called by timer
    // Synchronized runs one tick, or one stop, at a time, so overlapping ticks cannot race on done.
    [MethodImpl(MethodImplOptions.Synchronized)]
    private void someJob(Object sender, EventArgs e)
    {
      if (!t.Enabled)
        return;     // a tick that waited out a stop makes no step
      done++;       // every cycle the process make progress
      
      // Copied to a local so an unsubscribe between the null check and the call cannot null the
      // delegate.
      EventHandler<ProgressInfo> handler = progressHandler;
      if (handler != null)
        handler(this, new ProgressInfo(count, done));
      
      // Uses >= so a Count lowered to or below done still finishes at the next step.
      if (done >= count)
      {
        stop(doneHandler);   // emit Done event
      }
    }
    
    // public methods
    public void start()
    {
      t.Elapsed -= new ElapsedEventHandler(this.someJob);  // a second start() attaches someJob once only.
      t.Elapsed += new ElapsedEventHandler(this.someJob);  // this is necessary because stop() detach timer.
      t.Start();
    }
    
    public void stop()
    {
      stop(abortedHandler);     // emit Abort event
    }
    
    // private methods
    [MethodImpl(MethodImplOptions.Synchronized)]
    private void stop(EventHandler stopEvent)
    {
      t.Elapsed -= new ElapsedEventHandler(this.someJob); // this is necessary because start() reset() time and make undefined progress.
      t.Stop();
      // Every stop, finished or aborted, resets progress to zero.
      done = 0;
      
      if (stopEvent != null)
        stopEvent(this, EventArgs.Empty);
    }
  }
}
