/*
 * Tests the permission key helpers against fixture enums and attributed types declared here. Each
 * fact either builds a key from strings or enum members and compares it with the expected dotted
 * text, or reads an attribute back through reflection. Together the assertions fix the key forms
 * "system.enter", "system.page.Page.Action", "system.api.Controller.Method" and the open key.
 */
using System.Reflection;
using Xunit;

namespace Stingray.UserManagement.Tests;

[PermissionPages]
public enum Page
{
    /// <summary>
    /// Mixes an enum member with a plain string; the reflection test expects the member to come
    /// back as its name, giving "Edit" and "export".
    /// </summary>
    [PageActions(Action.Edit, "export")]
    Orders = 1,
    Customers = 2,
    /// <summary>
    /// Orders | Customers equals 3, so Enum.Parse would map "Orders,Customers" to this defined
    /// member, which the typed opened-page test still expects refused.
    /// </summary>
    Both = 3,
    /// <summary>
    /// The dotted action makes reading this attribute throw, as the reflection test expects.
    /// </summary>
    [PageActions("bad.action")]
    Broken = 4,
}

public enum Action
{
    View,
    Edit,
}

/// <summary>
/// Read | Write is 3, a value no single member names, so Name is expected to refuse it.
/// </summary>
[System.Flags]
public enum Access
{
    Read = 1,
    Write = 2,
}

[GrantedByPage(Page.Orders, Action.Edit)]
public class GrantedController
{
    [GrantedByEntry]
    public void Ping()
    {
    }
}

/// <summary>One test a job of the library, each with the rules and error paths it rests on.</summary>
public class PermissionKeysTests
{
    [Fact]
    public void EntryKey() => Assert.Equal("crm.enter", PermissionKeys.Entry("crm"));

    [Fact]
    public void PageKeyFromStringsAndEnums()
    {
        Assert.Equal("crm.page.Orders.Edit", PermissionKeys.Page("crm", "Orders", "Edit"));
        Assert.Equal("crm.page.Orders.Edit", PermissionKeys.Page("crm", Page.Orders, Action.Edit));
    }

    [Fact]
    public void OpenKeyFromStringAndEnum()
    {
        Assert.Equal("crm.page.Orders.open", PermissionKeys.Open("crm", "Orders"));
        // The enum overload must equal a page key whose action is the open constant.
        Assert.Equal(PermissionKeys.Page("crm", "Orders", PermissionKeys.OpenAction),
            PermissionKeys.Open("crm", Page.Orders));
    }

    [Fact]
    public void ApiKey() => Assert.Equal("crm.api.Orders.List", PermissionKeys.Api("crm", "Orders", "List"));

    [Fact]
    public void NameTakesPlainNamesAndDefinedMembersOnly()
    {
        Assert.Equal("Orders", PermissionKeys.Name("Orders"));
        Assert.Equal("Edit", PermissionKeys.Name(Action.Edit));
        // A dotted name, an empty string, an undefined value, combined flags and null must each
        // throw ArgumentException.
        foreach (var bad in new object[] { "Orders.Edit", "", (Action)7, Access.Read | Access.Write, null })
        {
            Assert.Throws<System.ArgumentException>(() => PermissionKeys.Name(bad));
        }
    }

    [Fact]
    public void OpenedPageFromKey()
    {
        Assert.True(PermissionKeys.TryGetOpenedPage("crm", "crm.page.Orders.open", out string page));
        Assert.Equal("Orders", page);
        // Refused in turn: another system, a non-open action, an extra segment, a missing page
        // segment, and null.
        foreach (var key in new[] { "erp.page.Orders.open", "crm.page.Orders.edit", "crm.page.Orders.edit.open",
            "crm.page.open", null })
        {
            Assert.False(PermissionKeys.TryGetOpenedPage("crm", key, out string _), key);
        }
    }

    [Fact]
    public void TypedOpenedPageTakesExactMemberNamesOnly()
    {
        Assert.True(PermissionKeys.TryGetOpenedPage("crm", "crm.page.Orders.open", out Page page));
        Assert.Equal(Page.Orders, page);
        // Enum.Parse would accept numbers, other case, comma lists and padding; exact member names
        // alone must match.
        foreach (var name in new[] { "7", "orders", " 1", "+1", "Orders,Customers", " Orders", "Orders " })
        {
            Assert.False(PermissionKeys.TryGetOpenedPage("crm", $"crm.page.{name}.open", out Page _), name);
        }
    }

    [Fact]
    public void PagesAndActionsReadThroughReflection()
    {
        Assert.True(typeof(Page).IsDefined(typeof(PermissionPagesAttribute)));
        var actions = typeof(Page).GetField(nameof(Page.Orders)).GetCustomAttribute<PageActionsAttribute>();
        Assert.Equal(new[] { "Edit", "export" }, actions.Actions);
        // A bad action is only checked when the attribute is built, which is when it is read.
        Assert.Throws<System.ArgumentException>(
            () => typeof(Page).GetField(nameof(Page.Broken)).GetCustomAttribute<PageActionsAttribute>());
    }

    [Fact]
    public void GrantedByPageOrEntry()
    {
        var grant = typeof(GrantedController).GetCustomAttribute<GrantedByPageAttribute>();
        Assert.Equal(("Orders", "Edit"), (grant.Page, grant.Action));
        Assert.True(typeof(GrantedController).GetMethod(nameof(GrantedController.Ping))
            .IsDefined(typeof(GrantedByEntryAttribute)));
    }
}
