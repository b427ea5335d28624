/*
 * Defines declaration statements and a list type for them. Declaration holds a name and a value
 * type, and Declarations clones, declares or runs all its items in order. VariableDeclaration puts
 * a Variable into its Parent by one of two paths: Declare adds it with a null value and Initialize
 * then assigns the initial value, while Run evaluates the initializer and adds a filled Variable
 * in one step.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Scripting
{
    public class Declaration : Statement
    {
        public Declaration(Container parent, string name, Value.Types type)
            : base(parent)
        {
            _name = name;
            _type = type;
        }
        public string Name
        {
            get { return _name; }
        }
        public Value.Types Type
        {
            get { return _type; }
        }
        /// <summary>
        /// The base does nothing; subclasses add their identifier to the parent here.
        /// </summary>
        public virtual void Declare()
        {
        }
        public override void Decompile(StringBuilder sb, int indentLevel)
        {
            sb.AppendFormat("{0}{1}\n",
                Indent(indentLevel),
                string.Format("Declaration( {0} );", this.Name));
        }
        string _name;
        Value.Types _type;
    }

    public class Declarations : List<Declaration>
    {
        /// <summary>
        /// Builds a copy whose items belong to the new parent container, through each item's own
        /// New.
        /// </summary>
        public Declarations New(Container parent)
        {
            Declarations clone = new Declarations();
            foreach (Declaration item in this)
            {
                clone.Add(item.New(parent) as Declaration);
            }
            return clone;
        }
        public virtual void Declare()
        {
            foreach (Declaration item in this)
            {
                item.Declare();
            }
        }
        public void Run()
        {
            foreach (Declaration item in this)
            {
                item.Run();
            }
        }
    }

    public class VariableDeclaration : Declaration
    {
        public VariableDeclaration(Container parent, string name, Value.Types type, PostfixExpression initValue = null)
            : base(parent, name, type)
        {
            _initValue = initValue;
        }
        /// <summary>
        /// Copies the initializer for the new parent as well, so the clone evaluates in its own
        /// container.
        /// </summary>
        public override Statement New(Container parent)
        {
            PostfixExpression e = null;
            if (_initValue != null)
            {
                e = _initValue.New(parent) as PostfixExpression;
            }
            return new VariableDeclaration(parent, this.Name, this.Type, e);
        }
        /// <summary>
        /// Adds the variable with no value yet; Initialize fills it in later.
        /// </summary>
        public override void Declare()
        {
            Parent.AddIdentifier(new Variable(Name, Type, null));
        }
        /// <summary>
        /// Declare must have run on the same Parent first so the lookup finds the Variable; without
        /// an initializer Declarator.New supplies the type's default value.
        /// </summary>
        public override void Initialize()
        {
            Value v;
            v = _initValue == null ? Declarator.New(Type) : _initValue.Evaluate();
            Variable var = Parent.GetIdentifier(Name) as Variable;
            var.AssignValue(null, v);
        }
        /// <summary>
        /// Evaluates the initializer, if any, and adds a new Variable holding the result; with no
        /// initializer the value stays null.
        /// </summary>
        public override void Run()
        {
            Value value = null;
            if (_initValue != null)
            {
                value = _initValue.Evaluate();
            }
            Parent.AddIdentifier(new Variable(Name, Type, value));
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0} {1}", Declarator.GetTypeText(Type), Name);
            if (_initValue != null)
            {
                sb.AppendFormat(" = {0}", _initValue);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Emits the ToString text, indented and ended with a semicolon.
        /// </summary>
        public override void Decompile(StringBuilder sb, int indentLevel)
        {
            sb.AppendFormat("{0}{1};\n",
                Indent(indentLevel),
                this);
        }
        PostfixExpression _initValue;
    }
}
