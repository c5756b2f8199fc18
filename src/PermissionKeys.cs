namespace Stingray.UserManagement;

/// <summary>
/// Builds permission keys.
///
/// A key is <c>{system}.enter</c>, the right to enter the system at all,
/// <c>{system}.page.{page}.{action}</c>, the action of a page, or
/// <c>{system}.api.{controller}.{action}</c>, an endpoint of an api.
/// A page name never contains a dot (enum identifiers cannot), so scanning a key from
/// the end reads its action before its page.
/// </summary>
public static class PermissionKeys
{
    /// <summary>
    /// TryGetOpenedPage matches this suffix ordinally, so an action enum member named Open builds a
    /// ".Open" key that it does not recognize.
    /// </summary>
    public const string OpenAction = "open";

    /// <summary>The right to enter a system at all.</summary>
    public static string Entry(string system) => system + ".enter";

    /// <summary>A page's action.</summary>
    public static string Page(string system, string page, string action) =>
        $"{system}.page.{page}.{action}";

    /// <summary>
    /// The right to open a page.
    /// </summary>
    public static string Open(string system, string page) => Page(system, page, OpenAction);

    /// <summary>
    /// An endpoint of an api.
    /// </summary>
    public static string Api(string system, string controller, string action) =>
        $"{system}.api.{controller}.{action}";

    public static string Page<TPage, TAction>(string system, TPage page, TAction action)
        where TPage : struct, System.Enum
        where TAction : struct, System.Enum =>
        Page(system, page.ToString(), action.ToString());

    /// <summary>
    /// The right to open a page given as an enum value.
    /// </summary>
    public static string Open<TPage>(string system, TPage page)
        where TPage : struct, System.Enum =>
        Open(system, page.ToString());

    /// <summary>
    /// The permission name of a page or an action, given as a non-empty name without dots
    /// or as a defined enum value, so a key is never spelled by hand as a literal.
    /// </summary>
    public static string Name(object value) => PermissionName.Of(value);

    /// <summary>
    /// The page a permission key is the right to open, recognized by its shape, or false
    /// if it is not one.
    /// </summary>
    public static bool TryGetOpenedPage(string system, string key, out string page)
    {
        // System and key are compared ordinally, so the system's case must match exactly.
        var head = $"{system}.page.";
        var tail = $".{OpenAction}";
        page = "";
        // With system "crm", "crm.page.open" is 13 characters against 9 + 5. Head and tail would
        // share its dot, and slicing would have a start past its end.
        if (key is null || key.Length <= head.Length + tail.Length
            || !key.StartsWith(head, System.StringComparison.Ordinal)
            || !key.EndsWith(tail, System.StringComparison.Ordinal))
        {
            return false;
        }

        // "crm.page.Orders.open" yields "Orders".
        page = key[head.Length..^tail.Length];
        // A middle such as "Orders.edit" has the wrong shape for an open key, since page names
        // carry no dots.
        return page.Length > 0 && !page.Contains('.');
    }

    /// <summary>
    /// The typed page behind a right to open one, if the pages enum has a defined
    /// member with that exact name.
    /// </summary>
    public static bool TryGetOpenedPage<TPage>(string system, string key, out TPage page)
        where TPage : struct, System.Enum
    {
        // On false the out value is the zero value, which need not be a member.
        page = default;
        if (!TryGetOpenedPage(system, key, out var name))
        {
            return false;
        }

        // TryParse alone also takes numbers, padded text, signs and comma lists, so the name must
        // first be a defined member's exact name.
        return System.Enum.IsDefined(typeof(TPage), name)
            && System.Enum.TryParse(name, ignoreCase: false, out page);
    }
}
