/*
 * A character trie that maps string keys to objects, where each node holds an optional value and
 * children keyed by the next character. SetValue and GetValue walk the key one character per level
 * through protected recursive overloads, which ObjectTreeNc reuses with a lowercased key. A null
 * value counts as absent, so storing null hides a key from HasValue, GetItems and GetKeys, which
 * enumerate through ForEachItem with a handler object.
 */
using System.Collections.Generic;

namespace Obnenex
{
  public class ObjectTree
  {
    private Dictionary<char, ObjectTree> _children = null;
    private object _value = null;

    public ObjectTree()
    {
    }

    public ObjectTree(List<KeyValuePair<string, object>> items)
    {
      if (items != null)
      {
        foreach (KeyValuePair<string, object> item in items)
        {
          SetValue(item.Key, item.Value);
        }
      }
    }
    
    virtual public void SetValue(string key, object value )
    {
      // A null or empty key has length 0, so its value is stored on the root node itself.
      SetValue(key, string.IsNullOrEmpty(key) ? 0 : key.Length, 0, value);
    }

    /// <summary>
    /// Recurses one node per character until index reaches length; for example, "ab" is stored two
    /// levels below the root, creating nodes on the way.
    /// </summary>
    protected void SetValue(string key, int length, int index, object value)
    {
      if (index < length)
      {
        if (_children == null)
        {
          _children = new Dictionary<char, ObjectTree>();
        }

        ObjectTree objectTree;
        if (!_children.TryGetValue(key[index], out objectTree))
        {
          objectTree = new ObjectTree();
          _children.Add(key[index], objectTree);
        }

        objectTree.SetValue(key, length, index + 1, value);
      } 
      else
      {
        _value = value;
      }
    }

    virtual public object GetValue(string key)
    {
      return GetValue(key, string.IsNullOrEmpty(key) ? 0 : key.Length, 0);
    }

    /// <summary>
    /// Returns null as soon as a character has no child, so a missing key and a key stored with
    /// null look the same.
    /// </summary>
    protected object GetValue(string key, int length, int index)
    {
      if (index < length)
      {
        if (_children == null)
        {
          return null;
        }

        ObjectTree objectTree;
        if (!_children.TryGetValue(key[index], out objectTree))
        {
          return null;
        }

        return objectTree.GetValue(key, length, index + 1);
      }

      return _value;
    }

    public bool HasValue(string key)
    {
      return GetValue(key) != null;
    }

    public List<KeyValuePair<string, object>> GetItems()
    {
      List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();
      ForEachItem("", new GetItemsHandler(items));
      return items;
    }

    public List<string> GetKeys()
    {
      List<string> keys = new List<string>();
      ForEachItem("", new GetKeysHandler(keys));
      return keys;
    }

    private class ItemHandler
    {
      public virtual void HandleItem(string key, object value)
      {
      }
    }

    private class GetItemsHandler : ItemHandler
    {
      private List<KeyValuePair<string, object>> _items;

      public GetItemsHandler(List<KeyValuePair<string, object>> items)
      {
        _items = items;
      }

      override public void HandleItem(string key, object value)
      {
        _items.Add(new KeyValuePair<string, object>(key, value));
      }
    }

    private class GetKeysHandler : ItemHandler
    {
      private List<string> _keys;

      public GetKeysHandler(List<string> keys)
      {
        _keys = keys;
      }

      override public void HandleItem(string key, object value)
      {
        _keys.Add(key);
      }
    }

    /// <summary>
    /// Depth-first walk that builds each key by appending the child's character; order follows
    /// Dictionary enumeration, so keys are not guaranteed to come out sorted.
    /// </summary>
    private void ForEachItem(string key, ItemHandler itemHandler)
    {
      if (_value != null)
      {
        itemHandler.HandleItem(key, _value);
      }

      if (_children != null)
      {
        foreach (KeyValuePair<char, ObjectTree> child in _children)
        {
          child.Value.ForEachItem(key + child.Key.ToString(), itemHandler);
        }
      }
    }
  }
}
