using System.Linq;

namespace Stingray.UserManagement;

/// <summary>
/// Marks an <c>enum</c> as the pages of some system.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Enum)]
public sealed class PermissionPagesAttribute : System.Attribute
{
    public PermissionPagesAttribute()
    {
    }
}

/// <summary>
/// Marks an enum field as a page and lists the actions of that page.
/// </summary>
/// <remarks>
/// Each action is given as a non-empty name without dots or as a defined enum value, and is
/// stored as its permission name.
/// </remarks>
[System.AttributeUsage(System.AttributeTargets.Field)]
public sealed class PageActionsAttribute : System.Attribute
{
    public PageActionsAttribute(params object[] actions)
    {
        // Each action is checked when the attribute is constructed, which happens when the
        // attribute is read through reflection, so a bad action throws then rather than at compile
        // time.
        Actions = actions.Select(PermissionName.Of).ToArray();
    }

    public string[] Actions { get; }
}

/// <summary>
/// Marks a class or method as granted by whatever grants the given action of the given page.
/// Stuff that is granted by the entry permission instead is marked
/// <see cref="GrantedByEntryAttribute"/>.
/// </summary>
/// <remarks>
/// The page and the action are each given as a non-empty name without dots or as a defined
/// enum value, for example <c>GrantedByPage(MyPage.List, MyAction.View)</c>.
/// </remarks>
[System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Method)]
public sealed class GrantedByPageAttribute : System.Attribute
{
    public GrantedByPageAttribute(object page, object action)
    {
        // Names are stored as strings, so members with the same name in different enums yield the
        // same page or action.
        Page = PermissionName.Of(page);
        Action = PermissionName.Of(action);
    }

    public string Page { get; }

    public string Action { get; }
}

/// <summary>
/// Marks an endpoint, or every endpoint of a controller, as granted by the entry
/// permission of the system.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Method)]
public sealed class GrantedByEntryAttribute : System.Attribute
{
    public GrantedByEntryAttribute()
    {
    }
}

/// <summary>
/// Turns a value given to <see cref="PermissionKeys"/> or the attributes into a
/// permission name fragment.
///
/// An enum value that is not defined, for example cast from an int, would make its
/// <c>ToString</c> a number, a name with no meaning, so it is rejected.
/// </summary>
internal static class PermissionName
{
    public static string Of(object value)
    {
        switch (value)
        {
            // Keys are read back by splitting on dots, so a dotted or empty fragment would shift
            // or blur the page and action positions.
            case string name when name.Length > 0 && !name.Contains('.'):
                return name;
            // A [Flags] combination with no declared member of its own also fails this check,
            // since IsDefined needs a named member.
            case System.Enum member when System.Enum.IsDefined(member.GetType(), member):
                return member.ToString();
            default:
                // A null value also lands here, and the message then shows empty quotes.
                throw new System.ArgumentException(
                    $"A page or action is a non-empty name without dots or a defined enum value, not '{value}'.");
        }
    }
}
