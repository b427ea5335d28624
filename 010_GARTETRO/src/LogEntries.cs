using System;
using System.Collections.Generic;

namespace GARTETRO
{

  public class LogEntries: List<LogEntry>, ICloneable
  {
    private DateTime _timeStamp;

    //********************************************************************************
    /// <summary>
    /// Constructor
    /// </summary>
    public LogEntries()
    {
      // Stamped with local time at creation; only the copy constructor carries a stamp over
      // unchanged.
      _timeStamp = DateTime.Now;
    }

    //********************************************************************************
    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <param name="logEntries">Log entry class to be copied.</param>
    public LogEntries(LogEntries logEntries)
    {
      // The copy keeps the source's stamp, so HasSameTimeStamp between original and copy is true.
      _timeStamp = logEntries._timeStamp;
      
      foreach(LogEntry t in logEntries)
      {
        // Entries are shared, not duplicated: the new list holds the same LogEntry objects as the
        // source.
        this.Add(t);
      }
    }

    //********************************************************************************
    /// <summary>
    /// Clone object, as for IClonable interface.
    /// </summary>
    /// <returns>Cloned object</returns>
    public virtual object Clone()
    {
      return new LogEntries(this);
    }

    //********************************************************************************
    /// <summary>
    /// Get the Time stamp.
    /// </summary>
    public DateTime TimeStamp
    {
      get
      {
        return _timeStamp;
      }
    }

    //********************************************************************************
    /// <summary>
    /// Check if time stamp is equal.
    /// </summary>
    /// <param name="logEntries">Parameter class</param>
    /// <returns>true if time stamp is the same</returns>
    public bool HasSameTimeStamp(LogEntries logEntries)
    {
      bool found = false;
      // A null argument throws on field access; the catch turns that into false.
      try
      {
        found = logEntries._timeStamp.Equals(_timeStamp);
      }
      catch(Exception)
      {
      }
      return found;
    }
    
  }
}
