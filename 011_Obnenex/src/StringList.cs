using System;
using System.Collections.Generic;

namespace Obnenex
{
  /* StringList -------------------------------------------------------------
   * Convert a string that has the lines seperated by newlines
   * to a List<string> that contains each line as a string.
   * The '\r' characters are removed.
   * The string can be gotten back by calling ListToString.
   * Lines can be found and settings like "setting=value" can be read.
   */
  public class StringList : ICloneable
  {
    public static List<string> StringToList( string text )
    {
      List<string>          list   = new List<string>();
      System.Text.StringBuilder line = new System.Text.StringBuilder();
     
      if( text != null )
      {
        // Only '\n' ends a line and every '\r' is dropped, so "a\r\nb" and "a\nb" both give "a"
        // and "b".
        for( int i = 0; i < text.Length; i++ )
        {
          if( text[i] == '\n' )
          {
            list.Add( line.ToString() );
            line.Clear();
          }
          else if( text[i] != '\r' )
          {
            line.Append( text[i] );
          }
        }
      }
      // A trailing newline adds no empty last line: "a\n" gives one line, while "a\n\nb" keeps the
      // empty middle line. Null or empty text gives an empty list.
      if( line.Length > 0 )
        list.Add( line.ToString() );
      
      return list;
    }

    public static string ListToString( List<string> lines, bool makeSingleLine=false, bool trimLines=false )
    {
      System.Text.StringBuilder text = new System.Text.StringBuilder();
     
      if( lines != null )
      {
        int nLines = lines.Count;
        // Lines are joined by the two characters backslash and 'n', not by a newline; ["a","b"]
        // becomes a\nb as one line.
        if( makeSingleLine )
        {
          for( int i = 0; i < nLines; i++ )
          {
            if( i > 0 ) text.Append( @"\n" ); // because of JSON
            text.Append( trimLines ? lines[i].Trim() : lines[i] );
          }
        }
        else
        {
          // Lines are joined by a newline, so Text of ["a","b"] is "a\nb" and splits back through
          // StringToList.
          for( int i = 0; i < nLines; i++ )
          {
            if( i > 0 ) text.Append( '\n' );
            text.Append( trimLines ? lines[i].Trim() : lines[i] );
          }
        }
      }
      return text.ToString();
    }

    private List<string> _lines;
    
    #region Initialization
    public StringList()
    {
      _lines = new List<string>();
    }
    /// <summary>
    /// Null text gives an empty list.
    /// </summary>
    public StringList( string lines )
    {
      _lines = StringToList( lines );
    }
    /// <summary>
    /// Copies the lines into a new list, so the copy and the source can be changed independently.
    /// </summary>
    public StringList( StringList stringList )
    {
      _lines = new List<string>();
      foreach( string line in stringList.Lines )
        _lines.Add( line );
    }
    public StringList( List<string> lines )
    {
      _lines = new List<string>();
      foreach( string line in lines )
        _lines.Add( line );
    }
    #endregion /* Initialization */
    
    #region ICloneable members
    public virtual object Clone()
    {
      return new StringList( this );
    }
    #endregion /* ICloneable members */
    
    /* Value retrieval members -----------------------------------------------
     */
    public List<string> Lines
    {
      // Returns the internal list itself; changes made through it change this StringList.
      get { return _lines; }
    }
    public string Text
    {
      get { return ListToString( _lines ); }
    }

    /* ToString---------------------------------------------------------------
     */
    public override string ToString()
    {
      return ListToString( _lines, makeSingleLine:true, trimLines:true );
    }
    
    /* FindLine --------------------------------------------------------------
     * Find the first line that contains 'find'
     * Returns null if not found.
     */
    public string FindLine( string find )
    {
      int index = FindLineIndex( find );
      return index >= 0 ? _lines[index] : null;
    }
    
    /* FindLineIndex --------------------------------------------------------
     * Find the first line that contains 'find'
     * Returns -1 if not found.
     */
    public int FindLineIndex( string find )
    {
      for( int i = 0; i < _lines.Count; i++ )
      {
        // Matching is a plain substring search, so "port" also finds a line with "export=1".
        if( _lines[i].IndexOf( find ) >= 0 )
          return i;
      }
      return -1;
    }
    
    /* FindSettingLine -------------------------------------------------------
     * Find a setting in a line like "setting=value"
     * Returns null if the setting is not found.
     */
    public string FindSettingLine( string setting )
    {
      int index = FindSettingLineIndex( setting );
      return index >= 0 ? _lines[index] : null;
    }
      
    /* FindSettingLineIndex --------------------------------------------------
     * Find a setting in a line like "setting=value"
     * Returns -1 if not found.
     */
    public int FindSettingLineIndex( string setting )
    {
      for( int i = 0; i < _lines.Count; i++ )
      {
        int pos = _lines[i].IndexOf( '=' );
        // pos > 0 skips lines without '=' and lines starting with '=', which have no setting name.
        if( pos > 0 )
        {
          // The name is trimmed but compared exactly and case-sensitively, so " Port = 80" matches
          // "Port" but not "port".
          string haystack = _lines[i].Substring( 0, pos ).Trim();
          if( haystack == setting )
            return i;
        }
      }
      return -1;
    }
    
    /* FindSetting -----------------------------------------------------------
     * Find a setting in a line like "setting=value"
     * Returns null if the setting is not found.
     */
    public string FindSetting( string setting )
    {
      string line = FindSettingLine( setting );
      if( line == null )
        return null;
      
      // Only the first '=' splits the line, so "a = b=c" gives "b=c"; "a=" gives an empty string,
      // not null.
      int pos = line.IndexOf( '=' ) + 1;
      return line.Substring( pos, line.Length - pos ).Trim();
    }
  }
}
