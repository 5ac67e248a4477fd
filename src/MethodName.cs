/*
 * Wraps a single method-name string in a value type; the default value, Empty, holds null, and
 * This holds the text "this". Operator methods are spelled "operator " followed by one or two
 * symbol characters: FromOperator builds that spelling from a CxOperator and OperatorKind parses
 * it back, so every operator FromOperator knows round-trips. FromName accepts only text that
 * passes the grammar's id rule, while the internal constructor takes any string unchecked.
 * Equality and ordering depend only on the wrapped string, and ToSet wraps the name as a one-part
 * QualifiedName.
 */
using System;

[SecondMarker][Flag][Inline]
internal partial struct MethodName : System.IEquatable<MethodName>, System.IComparable<MethodName> { 
    public static readonly MethodName Empty = (default(MethodName)); 
    public static readonly MethodName This = (new MethodName("this"));
	
    /// <summary>
    /// Null only for Empty and other default values; the members below treat null as having no
    /// name.
    /// </summary>
    private readonly string name;

    public bool IsNull
    {
        get 
        { 
            return ((name == null)); 
        }
    }

    /// <summary>
    /// Never null: a missing name shows as "?", which is also what ToString returns.
    /// </summary>
    public string DisplayText
    {
        get 
        { 
            if ((name != null)) { 
                return (name); 
            } 
            return ("?"); 
        }
    }

    /// <summary>
    /// The prefix "operator " is nine characters including the space, so index 9 holds the first
    /// symbol, and only lengths 10 and 11 can name an operator. For "operator &lt;=", the length is
    /// 11, name[10] is '=' and name[9] is '&lt;', which gives LessOrEqual. Names such as "operator
    /// =" or "operator &amp;&amp;" match no case and fall through to None.
    /// </summary>
    public CxOperator OperatorKind 
    {
        get 
        { 
            // A null, too short or too long name, or one without the prefix, yields None before
            // any character is indexed, so the lookups below cannot go out of range.
            if (((((name == null) 
                        || (name.Length < 10)) 
                        || (name.Length > 11)) 
                        || (!name.StartsWith("operator ")))) { 
                return (CxOperator.None); 
            } 
            if ((name.Length == 10)) { 
                switch (name[9]) { 
                    case '+': 
                        return (CxOperator.Plus); 
                    case '-': 
                        return (CxOperator.Minus); 
                    case '!': 
                        return (CxOperator.Negation); 
                    case '~': 
                        return (CxOperator.Invert); 
                    case '*': 
                        return (CxOperator.Multiply); 
                    case '/': 
                        return (CxOperator.Divide); 
                    case '%': 
                        return (CxOperator.Modulo); 
                    case '&': 
                        return (CxOperator.And); 
                    case '|': 
                        return (CxOperator.Or); 
                    case '^': 
                        return (CxOperator.XOr); 
                    case '<': 
                        return (CxOperator.Less); 
                    case '>': 
                        return (CxOperator.Greater); 
                } 
            } 
            else { 
                // Two-symbol operators are matched on their second character first, and the first
                // character then decides among the comparison operators.
                if ((name.Length == 11)) { 
                    switch (name[10]) { 
                        case '<': 
                            if ((name[9] == '<')) { 
                                return (CxOperator.ShiftLeft); 
                            } 
                            break; 
                        case '>': 
                            if ((name[9] == '>')) { 
                                return (CxOperator.ShiftRight); 
                            } 
                            break; 
                        case '=': 
                            if ((name[9] == '=')) { 
                                return (CxOperator.Equal); 
                            } else if ((name[9] == '!')) { 
                                return (CxOperator.NotEqual); 
                            } else if ((name[9] == '<')) { 
                                return (CxOperator.LessOrEqual); 
                            } else if ((name[9] == '>')) { 
                                return (CxOperator.GreaterOrEqual); 
                            } 
                            break; 
                    } 
                } 
            } 
            return (CxOperator.None); 
        } 
    }

    [Factory]
    public static MethodName FromOperator(CxOperator op) { 
        switch (op) { 
            case CxOperator.Plus: 
                return (new MethodName("operator +")); 
            case CxOperator.Minus: 
                return (new MethodName("operator -")); 
            case CxOperator.Negation: 
                return (new MethodName("operator !")); 
            case CxOperator.Invert: 
                return (new MethodName("operator ~")); 
            case CxOperator.Multiply: 
                return (new MethodName("operator *")); 
            case CxOperator.Divide: 
                return (new MethodName("operator /")); 
            case CxOperator.Modulo: 
                return (new MethodName("operator %")); 
            case CxOperator.And: 
                return (new MethodName("operator &")); 
            case CxOperator.Or: 
                return (new MethodName("operator |")); 
            case CxOperator.XOr: 
                return (new MethodName("operator ^")); 
            case CxOperator.ShiftLeft: 
                return (new MethodName("operator <<")); 
            case CxOperator.ShiftRight: 
                return (new MethodName("operator >>")); 
            case CxOperator.Equal: 
                return (new MethodName("operator ==")); 
            case CxOperator.NotEqual: 
                return (new MethodName("operator !=")); 
            case CxOperator.Less: 
                return (new MethodName("operator <")); 
            case CxOperator.Greater: 
                return (new MethodName("operator >")); 
            case CxOperator.LessOrEqual: 
                return (new MethodName("operator <=")); 
            case CxOperator.GreaterOrEqual: 
                return (new MethodName("operator >=")); 
            default: 
                return (MethodName.Empty); 
        } 
    }

    [Factory]
    public static MethodName FromName(string text) { 
        // The text must pass the grammar's "id" rule, or ThrowOnError stops here before a name is built.
        // Operator spellings contain a space, so they come from FromOperator instead.
        ParserExtensions.Parse((CodeUnit.Grammar.GetInstance().GetRule("id")), text).ThrowOnError(); 
        return (new MethodName(text)); 
    }
    
    /// <summary>
    /// Ordering is delegated to StringUtil.Compare on the two wrapped strings.
    /// </summary>
    public int CompareTo(MethodName other) { 
        return (StringUtil.Compare(name, other.name)); 
    }
    
    /// <summary>
    /// String == compares by content, so two instances built from equal text are equal, and any two
    /// Empty values are equal to each other.
    /// </summary>
    public bool Equals(MethodName other) { 
        return ((name == other.name)); 
    }

    [HotPath]
    public QualifiedName ToSet(bool isGlobal = false) { 
        return (new QualifiedName(isGlobal, new MethodName[] { this })); 
    }
    
    public override string ToString() { 
        return (DisplayText); 
    }
    
    /// <summary>
    /// Performs no validation, unlike FromName, so operator spellings and any other text can be
    /// wrapped.
    /// </summary>
    internal MethodName(string text) { 
        name = text; 
    }
}
