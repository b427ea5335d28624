/*
 * Case-insensitive ObjectTree: SetValue and GetValue lowercase the key with the current culture
 * before walking the trie, so "Key" and "KEY" share one entry and GetKeys returns lowercase keys.
 */
using System.Collections.Generic;

namespace Obnenex
{
  public class ObjectTreeNc : ObjectTree
  {
    public ObjectTreeNc()
    {
    }

    public ObjectTreeNc(List<KeyValuePair<string, object>> items) : base(items)
    {
    }

    public override void SetValue(string key, object value)
    {
      SetValue(string.IsNullOrEmpty(key) ? null : key.ToLower(), string.IsNullOrEmpty(key) ? 0 : key.Length, 0, value);
    }

    public override object GetValue(string key)
    {
      return GetValue(string.IsNullOrEmpty(key) ? null : key.ToLower(), string.IsNullOrEmpty(key) ? 0 : key.Length, 0);
    }
  }
}
