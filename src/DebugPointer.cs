using System;
using System.Linq.Expressions;
using System.Reflection;

/// <summary>
/// A field or property of an object, read and written by name for the debug values page.
/// </summary>
public class DebugPointer
{
    private object parent;
    private MemberInfo member;

    public void InitValue<TParent, TType>(object parentInstance, Expression<Func<TParent, TType>> propertyExpression)
    {
        parent = parentInstance;
        // The body must be a plain member access such as x => x.Field. Any other expression makes
        // this cast throw.
        member = ((MemberExpression)propertyExpression.Body).Member;
    }

    public bool IsAlive
    {
        // A destroyed Unity object is still non-null here, but its ToString gives "null".
        get { return parent != null && parent.ToString() != "null"; }
    }

    public string ValueName
    {
        get { return member.Name; }
    }

    public Type ValueType
    {
        // Any member that isn't a field is taken to be a property.
        get { return member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType; }
    }

    public object Value
    {
        get { return member is FieldInfo ? ((FieldInfo)member).GetValue(parent) : ((PropertyInfo)member).GetValue(parent); }
        set
        {
            if (member is FieldInfo)
            {
                ((FieldInfo)member).SetValue(parent, value);
            }
            else
            {
                ((PropertyInfo)member).SetValue(parent, value);
            }
        }
    }
}
