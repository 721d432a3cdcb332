/*
 * Event arguments holding a read-only snapshot of steps done against the total count.
 */
using System;

namespace ApplicationLogic
{
  public class ProgressInfo: EventArgs
  {
    private int done;
    private int count;
    public int Done
    {
      get { return done; }
    }
    
    public int Count
    {
      get { return count; }
    }
    
    public ProgressInfo()
    { }
    
    /// <summary>
    /// Takes count first, then done.
    /// </summary>
    public ProgressInfo(int count, int done)
    {
      this.count = count;
      this.done = done;
    }
  }
}
