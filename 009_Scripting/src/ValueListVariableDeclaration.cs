using System.Collections.Generic;
using System.Text;

namespace Scripting
{
    /// <summary>
    /// A declaration of a ValueList variable. The declaration takes the form
    ///	TypeName	variableName [count] (= '{' init-values })
    /// where the init-values expression can be left out.
    /// </summary>
    public class ValueListVariableDeclaration : Declaration
    {
        /// <summary>
        /// The element type of the list.
        /// </summary>
        private Value.Types _elementType;

        /// <summary>
        /// The count of the list (in the declaration). Can be left out when
        /// an init value is present which determins the length, or for the
        /// declaration in the main container.
        /// </summary>
        private PostfixExpression _count;

        /// <summary>
        /// The optional init values of the list. The list after the comma cannot
        /// be empty.
        /// </summary>
        private List<PostfixExpression> _initValues;

        /// <summary>
        /// Builds a declaration of a list variable; count and initValues may both be null, and the
        /// stored type is always ValueList while elementType keeps the element type.
        /// </summary>
        public ValueListVariableDeclaration(Container parent, string name, Value.Types elementType,
            PostfixExpression count = null, List<PostfixExpression> initValues = null) :
            base(parent, name, Value.Types.ValueList)
        {
            _elementType = elementType;
            _count = count;
            _initValues = initValues;
        }

        /// <summary>
        /// Copies the declaration into another container; count and each init expression are
        /// rebound to the new parent so they resolve identifiers there.
        /// </summary>
        public override Statement New(Container parent)
        {
            var newCount = (_count == null) ? null : _count.New(parent) as PostfixExpression;
            List<PostfixExpression> newInitValues = null;
            if(_initValues != null)
            {
                newInitValues = new List<PostfixExpression>();
                foreach(var initValue in _initValues)
                {
                    newInitValues.Add(initValue.New(parent) as PostfixExpression);
                }
            }
            return new ValueListVariableDeclaration(parent, Name, _elementType, newCount, newInitValues);
        }

        public override void Declare()
        {
            // Only registers the name with a null list; Initialize must run afterwards to give it
            // a value, else the variable holds no list.
            Parent.AddIdentifier(new ValueListVariable(Name, _elementType, null));
        }

        public override void Initialize()
        {
            // A missing count is passed on as -1, which ValueList gets in place of an explicit
            // length.
            var count = (_count == null) ? -1 : _count.Evaluate().CastToInt().Value;
            List<Value> initValues = null;
            if (_initValues != null)
            {
                initValues = new List<Value>();
                foreach (var initValue in _initValues)
                {
                    initValues.Add(initValue.Evaluate());
                }
            }

            ValueList valueList = new ValueList(_elementType, count, initValues);
            (Parent.GetIdentifier(Name) as ValueListVariable).AssignValue(null, valueList);
        }

        /// <summary>
        /// Unlike Declare plus Initialize, this evaluates and adds the variable in one step, when
        /// the script reaches the declaration.
        /// </summary>
        public override void Run()
        {
            var count = (_count == null) ? -1 : _count.Evaluate().CastToInt().Value;
            List<Value> initValues = null;
            if (_initValues != null)
            {
                initValues = new List<Value>();
                foreach (var initValue in _initValues)
                {
                    initValues.Add(initValue.Evaluate());
                }
            }
            var valueList = new ValueList(_elementType, count, initValues);
            Parent.AddIdentifier(new ValueListVariable(Name, _elementType, valueList));
        }

        /// <summary>
        /// Renders as "int name[count] = { a, b }"; the brackets are always written, empty when no
        /// count was given.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("{0} {1}", Declarator.GetTypeText(_elementType), Name);
            sb.Append("[");
            if(_count != null)
            {
                sb.Append(_count.ToString());
            }
            sb.Append("]");
            if(_initValues != null)
            {
                sb.Append(" = { ");
                for (int i = 0; i < _initValues.Count; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(_initValues[i].ToString());
                }
                sb.Append(" }");
            }
            return sb.ToString();
        }

        public override void Decompile(StringBuilder sb, int indentLevel)
        {
            sb.AppendFormat("{0}{1};\n", Indent(indentLevel), this);
        }
    }
}
