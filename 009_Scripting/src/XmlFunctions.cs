/*
 * Exposes XML documents and nodes to scripts as built-in functions that work on integer handles
 * instead of objects. AddTo adds one instance of each nested Function class to a Container. When a
 * script calls one, its GetValue pops the arguments off the EvaluatorStack, last argument first,
 * and reaches the script's ResourceManager through stack.Parent.Script. New or fetched objects are
 * registered with that manager and their int handle is returned; later calls turn handles back
 * into MyXml or MyXmlNode objects with Find, mostly through GetXml and GetXmlNode. ReleaseXml and
 * ReleaseXmlNode unregister handles, and ReadXmlFile, ReadXmlText and GetXmlChild return 0 when
 * there is nothing to hand back.
 */
using System;
using System.Collections.Generic;
using Obnenex;

namespace Scripting
{
  /// <summary>
  /// Holds the registration entry point and two shared handle-lookup helpers. Each script function
  /// is a nested class, which gives it direct access to the protected static helpers.
  /// </summary>
  public class XmlFunctions
  {
    /// <summary>
    /// Adds a fresh instance of each of the 32 function classes below. A script calls each function
    /// by the string its class passes to the Function base constructor, for example "NewXml", not
    /// by the C# class name.
    /// </summary>
    public static void AddTo( Container container )
    {
      // Document-level functions come first: create, clone, release, read or write a whole file or
      // text string, and fetch the root node.
      container.AddIdentifier( new NewXml() );
      container.AddIdentifier( new CloneXml() );
      container.AddIdentifier( new ReleaseXml() );
      container.AddIdentifier( new ReadXmlFile() );
      container.AddIdentifier( new WriteXmlFile() );
      container.AddIdentifier( new ReadXmlText() );
      container.AddIdentifier( new WriteXmlText() );
      container.AddIdentifier( new GetXmlRoot() );
      // Node-level functions follow: create, clone and release nodes, then the name, attributes,
      // value and child list of a single node.
      container.AddIdentifier( new NewXmlNode() );
      container.AddIdentifier( new CloneXmlNode() );
      container.AddIdentifier( new ReleaseXmlNode() );
      container.AddIdentifier( new GetXmlName() );
      container.AddIdentifier( new WriteXmlName() );
      container.AddIdentifier( new AddXmlAttribute() );
      container.AddIdentifier( new RemoveXmlAttribute() );
      container.AddIdentifier( new GetXmlAttribute() );
      container.AddIdentifier( new WriteXmlAttribute() );
      container.AddIdentifier( new GetXmlValue() );
      container.AddIdentifier( new WriteXmlValue() );
      container.AddIdentifier( new GetXmlChild() );
      container.AddIdentifier( new GetXmlChildren() );
      container.AddIdentifier( new AddXmlChild() );
      container.AddIdentifier( new RemoveXmlChild() );
      container.AddIdentifier( new RemoveXmlChildren() );
      // Path-based typed accessors take a document handle and a slash-separated tag path, with
      // string, int, double and bool variants.
      container.AddIdentifier( new GetXmlString() );
      container.AddIdentifier( new WriteXmlString() );
      container.AddIdentifier( new GetXmlInt() );
      container.AddIdentifier( new WriteXmlInt() );
      container.AddIdentifier( new GetXmlDouble() );
      container.AddIdentifier( new WriteXmlDouble() );
      container.AddIdentifier( new GetXmlBool() );
      container.AddIdentifier( new WriteXmlBool() );
    }

    /// <summary>
    /// Turns a script handle back into a document. Find's result is cast with as, so a handle that
    /// is unknown or that refers to an object other than MyXml gives null. That null becomes a
    /// ScriptingException that quotes the handle, for example "Invalid Xml handle '7'". Callers can
    /// use the returned document without a null check of their own.
    /// </summary>
    protected static MyXml GetXml( ResourceManager objectManager, int xmlHandle )
    {
      MyXml xml = objectManager.Find( xmlHandle ) as MyXml;
      if ( xml == null )
        throw new ScriptingException( string.Format( "Invalid Xml handle '{0}'", xmlHandle ) );
      return xml;
    }
    /// <summary>
    /// Node counterpart of GetXml. A handle that does not resolve to a MyXmlNode throws a
    /// ScriptingException naming the handle instead of returning null, so a mistyped handle stops
    /// the script here.
    /// </summary>
    protected static MyXmlNode GetXmlNode( ResourceManager objectManager, int xmlNodeHandle )
    {
      MyXmlNode xmlNode = objectManager.Find( xmlNodeHandle ) as MyXmlNode;
      if ( xmlNode == null )
        throw new ScriptingException( string.Format( "Invalid XmlNode handle '{0}'", xmlNodeHandle ) );
      return xmlNode;
    }

    /// <summary>
    /// NewXml(rootName) builds an empty document with the given root tag and returns its handle.
    /// </summary>
    public class NewXml : Function
    {
      /// <summary>
      /// The first base argument is the name scripts call. The second is the declared result type,
      /// Int here because the result is a handle.
      /// </summary>
      public NewXml() : base( "NewXml", Value.Types.Int ) {}
      /// <summary>
      /// Must match the number of Pop calls in GetValue. Change the count and the Pops together, or
      /// the arguments will be read from the wrong stack slots.
      /// </summary>
      public override int ArgumentCount { get { return 1; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        String rootName = stack.PopString();
        // The underlying .NET string from the script String becomes the root tag. ReadXmlFile and
        // ReadXmlText pass null here instead and get their content from the read that follows.
        MyXml xml = new MyXml( rootName.Value );
        // From now on the document is held by the ResourceManager, and the returned int is the
        // script's only way to reach it. ReleaseXml is the function in this file that unregisters
        // it.
        return new Int( stack.Parent.Script.ResourceManager.Register( xml ) );
      }
      /// <summary>
      /// Builds the help entry from three parts: the summary text, the parameters in script call
      /// order, and a result parameter typed with the inherited Type member.
      /// </summary>
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Creates a new XML and returns it by handle.\nWhen done using the XML, ReleaseXml() it.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "rootName", Value.Types.String, "the XML root tag name" ) },
        new FunctionDescription.Parameter( "newXml", Type, "(handle for) the newly created XML" ) ); } }
    }

    /// <summary>
    /// CloneXml(xml) copies a whole document and hands the copy back under a handle of its own.
    /// </summary>
    public class CloneXml : Function
    {
      public CloneXml() : base( "CloneXml", Value.Types.Int ) {}
      public override int ArgumentCount { get { return 1; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        int xmlHandle = stack.PopInt().Value;
        ResourceManager objectManager = stack.Parent.Script.ResourceManager;
        // A bad handle throws inside GetXml before anything is cloned or registered, so a failed
        // call leaves no stray handle behind.
        MyXml xml = GetXml( objectManager, xmlHandle );
        MyXml clone = xml.Clone();
        // The clone is registered on its own and gets a handle separate from the original's. It
        // has to be released with its own ReleaseXml call; releasing the original handle does not
        // touch it.
        return new Int( objectManager.Register( clone ) );
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Clones the XML and returns it by handle.\nWhen done using the cloned XML, ReleaseXml() it.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xml", Value.Types.Int, "(handle for) the XML to be cloned" ) },
        new FunctionDescription.Parameter( "cloneXml", Type, "(handle for) the newly created XML copy" ) ); } }
    }

    /// <summary>
    /// ReleaseXml(xml) gives up a document handle.
    /// </summary>
    public class ReleaseXml : Function
    {
      public ReleaseXml() : base( "ReleaseXml", Value.Types.Void ) {}
      public override int ArgumentCount { get { return 1; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        int xmlHandle = stack.PopInt().Value;
        // The int from the script goes straight to Unregister without a GetXml check, so
        // ResourceManager alone decides what happens with an unknown or 0 handle. Node handles
        // taken from this document through GetXmlRoot or GetXmlChild are separate registrations,
        // and this call leaves them in place.
        stack.Parent.Script.ResourceManager.Unregister( xmlHandle );
        return new Void();
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Releases the XML.\nAfter releasing the XML, it's Int handle no longer works.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xml", Value.Types.Int, "(handle for) the XML" ) },
        new FunctionDescription.Parameter( "", Type, "" ) ); } }
    }

    /// <summary>
    /// ReadXmlFile(filename) loads a file into a new document and returns its handle, or 0 on
    /// failure.
    /// </summary>
    public class ReadXmlFile : Function
    {
      public ReadXmlFile() : base( "ReadXmlFile", Value.Types.Int ) {}
      public override int ArgumentCount { get { return 1; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        String filename = stack.PopString();
        // Starts from a document with a null root name, because the root comes from the file that
        // ReadFile loads.
        MyXml xml = new MyXml( null );
        // The conditional operator runs Register only when ReadFile returns true. An unreadable
        // file therefore registers nothing and returns 0, and scripts must test for 0 before using
        // the result as a handle.
        return new Int( xml.ReadFile( filename.Value )
          ? stack.Parent.Script.ResourceManager.Register( xml ) : 0 );
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Read the XML file into a newly created XML.\nWhen done using the XML, ReleaseXml() it.\nIf the file can't be successfully read, 0 is returned.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "filename", Value.Types.String, "the XML filename" ) },
        new FunctionDescription.Parameter( "newXml", Type, "(handle for) the newly created XML" ) ); } }
    }

    /// <summary>
    /// WriteXmlFile(xml, filename) saves a registered document to disk and reports whether the save
    /// worked.
    /// </summary>
    public class WriteXmlFile : Function
    {
      public WriteXmlFile() : base( "WriteXmlFile", Value.Types.Bool ) {}
      public override int ArgumentCount { get { return 2; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        // Arguments come off in reverse order. For WriteXmlFile(xml, "out.xml"), "out.xml" is on
        // top, so the filename is popped first and the handle second.
        String filename = stack.PopString();
        int xmlHandle = stack.PopInt().Value;
        // An invalid handle throws a ScriptingException inside GetXml, so scripts see a bad handle
        // as an error rather than as a false result.
        MyXml xml = GetXml( stack.Parent.Script.ResourceManager, xmlHandle );
        bool ok = false;
        if (xml != null)
          ok = xml.WriteFile( filename.Value );
        // The Bool carries whatever WriteFile reported, so false here means the write itself
        // failed.
        return new Bool( ok );
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Write the XML to the specified XML file.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xml", Value.Types.Int, "(handle for) the XML" ),
          new FunctionDescription.Parameter( "filename", Value.Types.String, "the XML filename" ) },
        new FunctionDescription.Parameter( "success", Type, "success flag" ) ); } }
    }

    /// <summary>
    /// ReadXmlText(xmlText) parses a string into a new document and returns its handle, or 0.
    /// </summary>
    public class ReadXmlText : Function
    {
      public ReadXmlText() : base( "ReadXmlText", Value.Types.Int ) {}
      public override int ArgumentCount { get { return 1; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        String text = stack.PopString();
        // Same pattern as ReadXmlFile, but the source is the string argument instead of a file.
        // When ReadText returns false, nothing is registered and the script gets 0.
        MyXml xml = new MyXml( null );
        return new Int( xml.ReadText( text.Value )
          ? stack.Parent.Script.ResourceManager.Register( xml ) : 0 );
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Read the XML text string into a newly created XML.\nWhen done using the XML, ReleaseXml() it.\nIf the file can't be successfully read, 0 is returned.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlText", Value.Types.String, "the XML text string" ) },
        new FunctionDescription.Parameter( "newXml", Type, "(handle for) the newly created XML" ) ); } }
    }

    /// <summary>
    /// WriteXmlText(xml, flag) serializes a document to a string.
    /// </summary>
    public class WriteXmlText : Function
    {
      public WriteXmlText() : base( "WriteXmlText", Value.Types.String ) {}
      public override int ArgumentCount { get { return 2; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        // The Bool is the second script argument, so it is popped first. Its value is passed
        // unchanged as the WriteText flag named omitXmlDeclaration.
        bool omitXmlDeclaration = stack.PopBool().Value;
        int xmlHandle = stack.PopInt().Value;
        MyXml xml = GetXml( stack.Parent.Script.ResourceManager, xmlHandle );
        // Only text comes back. Nothing new is registered, so this call adds no handle to release.
        return new String( xml.WriteText( omitXmlDeclaration ) );
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Write the XML to text string and return this string.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xml", Value.Types.Int, "(handle for) the XML" ),
          new FunctionDescription.Parameter( "includeXmlDeclaration", Value.Types.Bool, "include the declaration or not" ) },
        new FunctionDescription.Parameter( "xmlText", Type, "the XML text string" ) ); } }
    }

    /// <summary>
    /// GetXmlRoot(xml) returns a node handle for the document's root element.
    /// </summary>
    public class GetXmlRoot : Function
    {
      public GetXmlRoot() : base( "GetXmlRoot", Value.Types.Int ) {}
      public override int ArgumentCount { get { return 1; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        int xmlHandle = stack.PopInt().Value;
        ResourceManager objectManager = stack.Parent.Script.ResourceManager;
        MyXml xml = GetXml( objectManager, xmlHandle );
        // Each call registers xml.Root again and returns the handle Register gives back. Every
        // call's result should therefore be released with ReleaseXmlNode, even when the same
        // document is queried twice.
        return new Int( objectManager.Register( xml.Root ) );
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Get the root node from the XML.\nWhen done using the node, ReleaseXmlNode() it.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xml", Value.Types.Int, "(handle for) the XML" ) },
        new FunctionDescription.Parameter( "rootNode", Type, "(handle for) the XML root node" ) ); } }
    }

    /// <summary>
    /// NewXmlNode(name, value) builds a detached node with a tag name and text value.
    /// </summary>
    public class NewXmlNode : Function
    {
      public NewXmlNode() : base( "NewXmlNode", Value.Types.Int ) {}
      public override int ArgumentCount { get { return 2; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        // value is the second script argument, so it is popped before name. Swapping these two
        // Pops would swap the tag name and the text.
        String value = stack.PopString();
        String name = stack.PopString();
        // The node has no parent yet; AddXmlChild is the function here that attaches it to one.
        MyXmlNode xmlNode = new MyXmlNode( name.Value, value.Value );
        // The new node's handle lives in the ResourceManager until ReleaseXmlNode unregisters it.
        return new Int( stack.Parent.Script.ResourceManager.Register( xmlNode ) );
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Create a new XML node and return a handle for it.\n" +
        "When done using the node, ReleaseXmlNode() it;\n" +
        "this is not needed if you AddXmlChild() it to another XML node.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "name", Value.Types.String, "the XML node tag name" ),
          new FunctionDescription.Parameter( "value", Value.Types.String, "the XML node value" ) },
        new FunctionDescription.Parameter( "newXmlNode", Type, "(handle for) the newly created XML node" ) ); } }
    }

    /// <summary>
    /// CloneXmlNode(xmlNode) copies a node and returns a handle for the copy.
    /// </summary>
    public class CloneXmlNode : Function
    {
      public CloneXmlNode() : base( "CloneXmlNode", Value.Types.Int ) {}
      public override int ArgumentCount { get { return 1; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        int xmlNodeHandle = stack.PopInt().Value;
        ResourceManager objectManager = stack.Parent.Script.ResourceManager;
        MyXmlNode xmlNode = objectManager.Find( xmlNodeHandle ) as MyXmlNode;
        MyXmlNode clone = xmlNode.Clone();
        // The copy is registered under its own handle, and nothing in this method attaches it to a
        // parent. Scripts add it with AddXmlChild or free it with ReleaseXmlNode.
        return new Int( objectManager.Register( clone ) );
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Clone the XML node and return a handle for it.\n" +
        "When done using the node, ReleaseXmlNode() it;\n" +
        "this is not needed if you AddXmlChild() it to another XML node.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ) },
        new FunctionDescription.Parameter( "clonedXmlNode", Type, "the newly created clone of the XML node" ) ); } }
    }

    /// <summary>
    /// ReleaseXmlNode(xmlNode) gives up a node handle.
    /// </summary>
    public class ReleaseXmlNode : Function
    {
      public ReleaseXmlNode() : base( "ReleaseXmlNode", Value.Types.Void ) {}
      public override int ArgumentCount { get { return 1; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        int handle = stack.PopInt().Value;
        // Only this one handle is unregistered. If the node was added as a child, this code does
        // not detach it from its parent. Other handles registered for the same node by GetXmlChild
        // or GetXmlChildren remain separate registrations.
        stack.Parent.Script.ResourceManager.Unregister( handle );
        return new Void();
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Release the XML node.\n" +
        "After this, the XML node can no longer be used.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ) },
        new FunctionDescription.Parameter( "", Type, "" ) ); } }
    }

    /// <summary>
    /// GetXmlName(xmlNode) reads a node's tag name.
    /// </summary>
    public class GetXmlName : Function
    {
      public GetXmlName() : base( "GetXmlName", Value.Types.String ) {}
      public override int ArgumentCount { get { return 1; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        int xmlNodeHandle = stack.PopInt().Value;
        // GetXmlNode throws on a bad handle, so Name is read only from a node that resolved.
        return new String( GetXmlNode( stack.Parent.Script.ResourceManager, xmlNodeHandle ).Name );
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Get the specified XML node's name.",
        new List<FunctionDescription.Parameter> { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ) },
        new FunctionDescription.Parameter( "name", Type, "the XML node's name" ) ); } }
    }

    /// <summary>
    /// WriteXmlName(xmlNode, name) renames a node.
    /// </summary>
    public class WriteXmlName : Function
    {
      public WriteXmlName() : base( "WriteXmlName", Value.Types.Void ) {}
      public override int ArgumentCount { get { return 2; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        String name = stack.PopString();
        int xmlNodeHandle = stack.PopInt().Value;
        MyXmlNode xmlNode = GetXmlNode( stack.Parent.Script.ResourceManager, xmlNodeHandle );
        // Any exception from the Name setter is caught and discarded, so the call returns Void
        // whether or not the rename took effect. A bad handle still throws, because GetXmlNode
        // runs outside the try.
        try
        {
          xmlNode.Name = name.Value;
        }
        catch ( Exception )
        {
        }
        return new Void();
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Writes the XML node's name.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "name", Value.Types.String, "the name" ) },
        new FunctionDescription.Parameter( "", Type, "" ) ); } }
    }

    /// <summary>
    /// AddXmlAttribute(xmlNode, key, value) adds one attribute to a node.
    /// </summary>
    public class AddXmlAttribute : Function
    {
      public AddXmlAttribute() : base( "AddXmlAttribute", Value.Types.Void ) {}
      public override int ArgumentCount { get { return 3; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        // Three arguments are popped in reverse. For AddXmlAttribute(node, "id", "7"), the pops
        // yield "7", then "id", then the node handle.
        String value = stack.PopString();
        String key = stack.PopString();
        int xmlNodeHandle = stack.PopInt().Value;
        MyXmlNode xmlNode = GetXmlNode( stack.Parent.Script.ResourceManager, xmlNodeHandle );
        // Whatever AddAttribute throws, including for a key that already exists as the help text
        // warns, is swallowed. The script therefore gets no error and cannot tell whether the
        // attribute was added.
        try
        {
          xmlNode.AddAttribute( key.Value, value.Value );
        }
        catch ( Exception )
        {
        }
        return new Void();
      }
      /// <summary>
      /// The help text sends scripts to WriteXmlAttribute when they need an existing key replaced,
      /// because failures in this function make no sound.
      /// </summary>
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Add an attribute to the XML node.\n" +
        "For the function to succeed, the XML node must not have the attribute key yet.\n" +
        "To always write (and overwrite existing attribute), use WriteXmlAttribute().",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "key", Value.Types.String, "the attribute key" ),
          new FunctionDescription.Parameter( "value", Value.Types.String, "the attribute value" ) },
        new FunctionDescription.Parameter( "", Type, "" ) ); } }
    }

    /// <summary>
    /// RemoveXmlAttribute(xmlNode, key) drops one attribute by key.
    /// </summary>
    public class RemoveXmlAttribute : Function
    {
      public RemoveXmlAttribute() : base( "RemoveXmlAttribute", Value.Types.Void ) {}
      public override int ArgumentCount { get { return 2; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        String key = stack.PopString();
        int xmlNodeHandle = stack.PopInt().Value;
        MyXmlNode xmlNode = GetXmlNode( stack.Parent.Script.ResourceManager, xmlNodeHandle );
        // Exceptions from RemoveAttribute are discarded, so the call returns Void in every case
        // where the handle resolves.
        try
        {
          xmlNode.RemoveAttribute( key.Value );
        }
        catch ( Exception )
        {
        }
        return new Void();
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Remove the specified attribute to the XML node.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "key", Value.Types.String, "the attribute key" ) },
        new FunctionDescription.Parameter( "", Type, "" ) ); } }
    }

    /// <summary>
    /// GetXmlAttribute(xmlNode, key, defaultValue) reads an attribute, falling back to a default
    /// supplied by the script.
    /// </summary>
    public class GetXmlAttribute : Function
    {
      public GetXmlAttribute() : base( "GetXmlAttribute", Value.Types.String ) {}
      public override int ArgumentCount { get { return 3; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        // The default is the last script argument and so the first value popped.
        String defaultValue = stack.PopString();
        String key = stack.PopString();
        int xmlNodeHandle = stack.PopInt().Value;
        MyXmlNode xmlNode = GetXmlNode( stack.Parent.Script.ResourceManager, xmlNodeHandle );
        string value;
        // TryGetAttribute decides whether the attribute is present. Only a false result swaps in
        // the script's default; for example, GetXmlAttribute(node, "id", "none") returns "none"
        // when TryGetAttribute reports no "id".
        if (!xmlNode.TryGetAttribute( key.Value, out value ))
          value = defaultValue.Value;
        return new String( value );
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Get the specified attribute value from the XML node.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "key", Value.Types.String, "the attribute key" ),
          new FunctionDescription.Parameter( "defaultValue", Value.Types.String, "value to be returned if attribute does not exist" ) },
        new FunctionDescription.Parameter( "value", Type, "the attribute value" ) ); } }
    }

    /// <summary>
    /// WriteXmlAttribute(xmlNode, key, value) sets an attribute, overwriting an existing one per
    /// its help text.
    /// </summary>
    public class WriteXmlAttribute : Function
    {
      public WriteXmlAttribute() : base( "WriteXmlAttribute", Value.Types.Void ) {}
      public override int ArgumentCount { get { return 3; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        String value = stack.PopString();
        String key = stack.PopString();
        int xmlNodeHandle = stack.PopInt().Value;
        MyXmlNode xmlNode = GetXmlNode( stack.Parent.Script.ResourceManager, xmlNodeHandle );
        // Exceptions from WriteAttribute are caught and dropped just as in AddXmlAttribute, so a
        // failed write also returns Void.
        try
        {
          xmlNode.WriteAttribute( key.Value, value.Value );
        }
        catch ( Exception )
        {
        }
        return new Void();
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Writes the specified attribute value from the XML node.\n" +
        "Overwrites an already existing attribute.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "key", Value.Types.String, "the attribute key" ),
          new FunctionDescription.Parameter( "value", Value.Types.String, "the attribute value" ) },
        new FunctionDescription.Parameter( "", Type, "" ) ); } }
    }

    /// <summary>
    /// GetXmlValue(xmlNode) reads a node's own text value.
    /// </summary>
    public class GetXmlValue : Function
    {
      public GetXmlValue() : base( "GetXmlValue", Value.Types.String ) {}
      public override int ArgumentCount { get { return 1; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        int xmlNodeHandle = stack.PopInt().Value;
        // This reads the node behind a node handle. To reach text nested under a tag path, use the
        // GetXmlString family, which works on a document handle.
        return new String( GetXmlNode( stack.Parent.Script.ResourceManager, xmlNodeHandle ).Value );
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Get the specified XML node's value.",
        new List<FunctionDescription.Parameter> { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ) },
        new FunctionDescription.Parameter( "value", Type, "the XML node's value" ) ); } }
    }

    /// <summary>
    /// WriteXmlValue(xmlNode, value) replaces a node's text value.
    /// </summary>
    public class WriteXmlValue : Function
    {
      public WriteXmlValue() : base( "WriteXmlValue", Value.Types.Void ) {}
      public override int ArgumentCount { get { return 2; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        String value = stack.PopString();
        int xmlNodeHandle = stack.PopInt().Value;
        MyXmlNode xmlNode = GetXmlNode( stack.Parent.Script.ResourceManager, xmlNodeHandle );
        // An exception from the Value setter is swallowed, so the script sees Void even if the new
        // text was not stored.
        try
        {
          xmlNode.Value = value.Value;
        }
        catch ( Exception)
        {
        }
        return new Void();
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Writes the XML node's value.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "value", Value.Types.String, "the value" ) },
        new FunctionDescription.Parameter( "", Type, "" ) ); } }
    }

    /// <summary>
    /// GetXmlChild(xmlNode, name) looks up one child by tag name and returns a handle for it, or 0.
    /// </summary>
    public class GetXmlChild : Function
    {
      public GetXmlChild() : base( "GetXmlChild", Value.Types.Int ) {}
      public override int ArgumentCount { get { return 2; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        String name = stack.PopString();
        int xmlNodeHandle = stack.PopInt().Value;
        ResourceManager objectManager = stack.Parent.Script.ResourceManager;
        MyXmlNode xmlNode = objectManager.Find( xmlNodeHandle ) as MyXmlNode;
        // The help text describes the first child with this name as the one returned.
        MyXmlNode childXmlNode = xmlNode.GetChild( name.Value );
        // A null from GetChild becomes handle 0 and nothing is registered, so a miss leaves no
        // handle to release. Only a found child goes into the ResourceManager.
        if (childXmlNode == null)
          return new Int( 0 );
        else
          return new Int( objectManager.Register( childXmlNode ) );
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Get the first child XML node with the given name in the XML node's children list.\n" +
        "When done using the child XML node, release it with ReleaseXmlNode();\n" +
        "this is not necessary if you AddXmlChild() it to a new parent XML node.\n" +
        "If no child with the given name can be found, 0 is returned.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "name", Value.Types.String, "the child node name" ) },
        new FunctionDescription.Parameter( "childNode", Type, "(handle for) the child XML node" ) ); } }
    }

    /// <summary>
    /// GetXmlChildren(xmlNode, name) returns handles for every child with the given tag name.
    /// </summary>
    public class GetXmlChildren : Function
    {
      public GetXmlChildren() : base( "GetXmlChildren", Value.Types.Void ) {}
      public override int ArgumentCount { get { return 2; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        String name = stack.PopString();
        int xmlNodeHandle = stack.PopInt().Value;
        ResourceManager objectManager = stack.Parent.Script.ResourceManager;
        MyXmlNode xmlNode = objectManager.Find( xmlNodeHandle ) as MyXmlNode;
        var xmlNodeChildren = xmlNode.GetChildren( name.Value );
        // A ValueList of Int elements is how the int[] described in the help text reaches the
        // script.
        ValueList list = new ValueList( Value.Types.Int );
        // A null from GetChildren leaves the list empty instead of raising an error, so scripts
        // can loop over the result without a check.
        if (xmlNodeChildren != null)
        {
          foreach (MyXmlNode xmlNodeChild in xmlNodeChildren)
          {
            // Each match gets its own registration; for example, three matching children add three
            // handles, and each one needs its own ReleaseXmlNode.
            int objHandle = objectManager.Register( xmlNodeChild );
            list.AddElement( new Int( objHandle ) );
          }
        }
        return list;
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Get the list of child XML nodes with the given name in the XML node.\n" +
        "When done using the child XML node, release it with ReleaseXmlNode();\n" +
        "this is not necessary if you AddXmlChild() it to a new parent XML node.\n" +
        "This applies to every node returned in the list.\n" +
        "The function returns int[]; because of current syntax constraints this cannot be formally stated,\n" +
        "but you must treat the function result as an array of int.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "name", Value.Types.String, "the child node name" ) },
        new FunctionDescription.Parameter( "childNodes", Type, "int[] array, (handle for) the child XML nodes" ) ); } }
    }

    /// <summary>
    /// AddXmlChild(xmlNode, childNode) attaches one node under another.
    /// </summary>
    public class AddXmlChild : Function
    {
      public AddXmlChild() : base( "AddXmlChild", Value.Types.Void ) {}
      public override int ArgumentCount { get { return 2; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        // The child handle is the second script argument and is popped first, so
        // AddXmlChild(parent, child) takes child off the stack before parent.
        int childXmlNodeHandle = stack.PopInt().Value;
        int xmlNodeHandle = stack.PopInt().Value;
        ResourceManager objectManager = stack.Parent.Script.ResourceManager;
        MyXmlNode xmlNode = objectManager.Find( xmlNodeHandle ) as MyXmlNode;
        MyXmlNode childXmlNode = objectManager.Find( childXmlNodeHandle ) as MyXmlNode;
        // If either handle does not resolve to a MyXmlNode, nothing is added and Void is still
        // returned. Unlike calls that use GetXmlNode, a wrong handle here raises no error.
        if (xmlNode != null && childXmlNode != null)
          xmlNode.AddChild( childXmlNode );
        return new Void();
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Add the child XML node to the XML node's children list.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "childNode", Value.Types.Int, "(handle for) the child XML node" ) },
        new FunctionDescription.Parameter( "", Type, "" ) ); } }
    }

    /// <summary>
    /// RemoveXmlChild(xmlNode, childNode) detaches a specific child node, identified by handle.
    /// </summary>
    public class RemoveXmlChild : Function
    {
      public RemoveXmlChild() : base( "RemoveXmlChild", Value.Types.Void ) {}
      public override int ArgumentCount { get { return 2; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        int childXmlNodeHandle = stack.PopInt().Value;
        int xmlNodeHandle = stack.PopInt().Value;
        ResourceManager objectManager = stack.Parent.Script.ResourceManager;
        MyXmlNode xmlNode = objectManager.Find( xmlNodeHandle ) as MyXmlNode;
        MyXmlNode childXmlNode = objectManager.Find( childXmlNodeHandle ) as MyXmlNode;
        // Skips silently in the same way as AddXmlChild when either lookup fails. The child's
        // handle is not unregistered here, so it still reaches the detached node, which can be
        // added elsewhere or released.
        if (xmlNode != null && childXmlNode != null)
          xmlNode.RemoveChild( childXmlNode );
        return new Void();
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Remove the child XML node from the XML node's children list.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "childNode", Value.Types.Int, "(handle for) the child XML node" ) },
        new FunctionDescription.Parameter( "", Type, "" ) ); } }
    }

    /// <summary>
    /// RemoveXmlChildren(xmlNode, childName) removes children by tag name instead of by handle.
    /// </summary>
    public class RemoveXmlChildren : Function
    {
      public RemoveXmlChildren() : base( "RemoveXmlChildren", Value.Types.Void ) {}
      public override int ArgumentCount { get { return 2; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        String childName = stack.PopString();
        int xmlNodeHandle = stack.PopInt().Value;
        MyXmlNode xmlNode = stack.Parent.Script.ResourceManager.Find( xmlNodeHandle ) as MyXmlNode;
        // Handles registered earlier for the removed children by GetXmlChild or GetXmlChildren are
        // left in the ResourceManager. Those handles have to be released separately.
        xmlNode.RemoveChildren( childName.Value );
        return new Void();
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Remove all child XML nodes with the given name from the XML node's children list.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "childName", Value.Types.String, "the child XML node's tag name" ) },
        new FunctionDescription.Parameter( "", Type, "" ) ); } }
    }

    /// <summary>
    /// GetXmlString(xml, tagPath, defaultValue) reads text at a slash-separated path in a document.
    /// </summary>
    public class GetXmlString : Function
    {
      public GetXmlString() : base( "GetXmlString", Value.Types.String ) {}
      public override int ArgumentCount { get { return 3; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        String defaultValue = stack.PopString();
        String path = stack.PopString();
        int xmlHandle = stack.PopInt().Value;
        // The handle is resolved with GetXml, so it must be a document handle. The path, for
        // example "settings/window/title", is walked by MyXml.
        MyXml xml = GetXml( stack.Parent.Script.ResourceManager, xmlHandle );
        string value;
        // The default takes over only when TryGetString returns false, as the help text describes
        // for a child that can't be found.
        if (!xml.TryGetString( path.Value, out value ))
          value = defaultValue.Value;
        return new String( value );
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Get the child XML node's value from the XML node, using a slash separated tag path.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "tagPath", Value.Types.String, "the tag path pointing to the child XML node" ),
          new FunctionDescription.Parameter( "defaultValue", Value.Types.String, "the value to be returned when the child can't be found" ) },
        new FunctionDescription.Parameter( "value", Type, "the child XML node's value" ) ); } }
    }

    /// <summary>
    /// WriteXmlString(xml, tagPath, value) stores text at a tag path in a document.
    /// </summary>
    public class WriteXmlString : Function
    {
      public WriteXmlString() : base( "WriteXmlString", Value.Types.Void ) {}
      public override int ArgumentCount { get { return 3; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        String value = stack.PopString();
        String path = stack.PopString();
        int xmlHandle = stack.PopInt().Value;
        MyXml xml = GetXml( stack.Parent.Script.ResourceManager, xmlHandle );
        // There is no try/catch here, unlike the node setters above, so any exception from
        // WriteString propagates to the script.
        xml.WriteString( path.Value, value.Value );
        return new Void();
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Write the child XML node's value to the XML node, using a slash separated tag path.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "tagPath", Value.Types.String, "the tag path pointing to the child XML node" ),
          new FunctionDescription.Parameter( "value", Value.Types.String, "the child XML node's value" ) },
        new FunctionDescription.Parameter( "", Type, "" ) ); } }
    }

    /// <summary>
    /// GetXmlInt(xml, tagPath, defaultValue) reads an integer at a tag path.
    /// </summary>
    public class GetXmlInt : Function
    {
      public GetXmlInt() : base( "GetXmlInt", Value.Types.Int ) {}
      public override int ArgumentCount { get { return 3; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        // The default stays a script Int object, and its Value is read only when the lookup fails.
        Int defaultValue = stack.PopInt();
        String path = stack.PopString();
        int xmlHandle = stack.PopInt().Value;
        MyXml xml = GetXml( stack.Parent.Script.ResourceManager, xmlHandle );
        int value;
        // For example, GetXmlInt(xml, "a/b", 5) returns 5 whenever TryGetInt returns false.
        // Otherwise it returns the int that TryGetInt produced.
        if (!xml.TryGetInt( path.Value, out value ))
          value = defaultValue.Value;
        return new Int( value );
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Get the child XML node's value as Int from the XML node, using a slash separated tag path.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "tagPath", Value.Types.String, "the tag path pointing to the child XML node" ),
          new FunctionDescription.Parameter( "defaultValue", Value.Types.Int, "the value to be returned when the child can't be found" ) },
        new FunctionDescription.Parameter( "value", Type, "the child XML node's value as Int" ) ); } }
    }

    /// <summary>
    /// WriteXmlInt(xml, tagPath, value) stores an integer at a tag path.
    /// </summary>
    public class WriteXmlInt : Function
    {
      public WriteXmlInt() : base( "WriteXmlInt", Value.Types.Void ) {}
      public override int ArgumentCount { get { return 3; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        Int value = stack.PopInt();
        String path = stack.PopString();
        int xmlHandle = stack.PopInt().Value;
        MyXml xml = GetXml( stack.Parent.Script.ResourceManager, xmlHandle );
        // Conversion of the int to text and the walk along the path happen inside MyXml.WriteInt.
        // Its exceptions are not caught here.
        xml.WriteInt( path.Value, value.Value );
        return new Void();
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Write the child XML node's value as Int to the XML node, using a slash separated tag path.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "tagPath", Value.Types.String, "the tag path pointing to the child XML node" ),
          new FunctionDescription.Parameter( "value", Value.Types.Int, "the child XML node's value" ) },
        new FunctionDescription.Parameter( "", Type, "" ) ); } }
    }

    /// <summary>
    /// GetXmlDouble(xml, tagPath, defaultValue) reads a double at a tag path.
    /// </summary>
    public class GetXmlDouble : Function
    {
      public GetXmlDouble() : base( "GetXmlDouble", Value.Types.Double ) {}
      public override int ArgumentCount { get { return 3; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        Double defaultValue = stack.PopDouble();
        String path = stack.PopString();
        int xmlHandle = stack.PopInt().Value;
        MyXml xml = GetXml( stack.Parent.Script.ResourceManager, xmlHandle );
        double value;
        // Same fallback as GetXmlInt: the script's default double is returned only when
        // TryGetDouble reports failure.
        if (!xml.TryGetDouble( path.Value, out value ))
          value = defaultValue.Value;
        return new Double( value );
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Get the child XML node's value as Double from the XML node, using a slash separated tag path.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "tagPath", Value.Types.String, "the tag path pointing to the child XML node" ),
          new FunctionDescription.Parameter( "defaultValue", Value.Types.Double, "the value to be returned when the child can't be found" ) },
        new FunctionDescription.Parameter( "value", Type, "the child XML node's value as Double" ) ); } }
    }

    /// <summary>
    /// WriteXmlDouble(xml, tagPath, value) stores a double at a tag path.
    /// </summary>
    public class WriteXmlDouble : Function
    {
      public WriteXmlDouble() : base( "WriteXmlDouble", Value.Types.Void ) {}
      public override int ArgumentCount { get { return 3; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        Double value = stack.PopDouble();
        String path = stack.PopString();
        int xmlHandle = stack.PopInt().Value;
        MyXml xml = GetXml( stack.Parent.Script.ResourceManager, xmlHandle );
        // Exceptions from WriteDouble reach the script, because this method has no try/catch.
        xml.WriteDouble( path.Value, value.Value );
        return new Void();
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Write the child XML node's value as Double to the XML node, using a slash separated tag path.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "tagPath", Value.Types.String, "the tag path pointing to the child XML node" ),
          new FunctionDescription.Parameter( "value", Value.Types.Double, "the child XML node's value" ) },
        new FunctionDescription.Parameter( "", Type, "" ) ); } }
    }

    /// <summary>
    /// GetXmlBool(xml, tagPath, defaultValue) reads a boolean at a tag path.
    /// </summary>
    public class GetXmlBool : Function
    {
      public GetXmlBool() : base( "GetXmlBool", Value.Types.Bool ) {}
      public override int ArgumentCount { get { return 3; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        Bool defaultValue = stack.PopBool();
        String path = stack.PopString();
        int xmlHandle = stack.PopInt().Value;
        MyXml xml = GetXml( stack.Parent.Script.ResourceManager, xmlHandle );
        bool value;
        // The script's default is used only when TryGetBool returns false. For example, a default
        // of true comes back as true when the lookup fails.
        if (!xml.TryGetBool( path.Value, out value ))
          value = defaultValue.Value;
        return new Bool( value );
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Get the child XML node's value as Bool from the XML node, using a slash separated tag path.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "tagPath", Value.Types.String, "the tag path pointing to the child XML node" ),
          new FunctionDescription.Parameter( "defaultValue", Value.Types.Bool, "the value to be returned when the child can't be found" ) },
        new FunctionDescription.Parameter( "value", Type, "the child XML node's value as Bool" ) ); } }
    }

    /// <summary>
    /// WriteXmlBool(xml, tagPath, value) stores a boolean at a tag path.
    /// </summary>
    public class WriteXmlBool : Function
    {
      public WriteXmlBool() : base( "WriteXmlBool", Value.Types.Void ) {}
      public override int ArgumentCount { get { return 3; } }
      public override Value GetValue( EvaluatorStack stack )
      {
        Bool value = stack.PopBool();
        String path = stack.PopString();
        int xmlHandle = stack.PopInt().Value;
        MyXml xml = GetXml( stack.Parent.Script.ResourceManager, xmlHandle );
        // The path and the value's text form are handled by MyXml.WriteBool. A bad handle has
        // already thrown in GetXml before this line runs.
        xml.WriteBool( path.Value, value.Value );
        return new Void();
      }
      public override FunctionDescription Description { get { return new FunctionDescription( this, "Write the child XML node's value as Bool to the XML node, using a slash separated tag path.",
        new List<FunctionDescription.Parameter>
        { new FunctionDescription.Parameter( "xmlNode", Value.Types.Int, "(handle for) the XML node" ),
          new FunctionDescription.Parameter( "tagPath", Value.Types.String, "the tag path pointing to the child XML node" ),
          new FunctionDescription.Parameter( "value", Value.Types.Bool, "the child XML node's value" ) },
        new FunctionDescription.Parameter( "", Type, "" ) ); } }
    }
  }

}
