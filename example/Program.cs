using System.Reflection;

namespace Stingray.UserManagement.Example;

/// <summary>The pages of a shop, as a caller of the library declares them.</summary>
[PermissionPages]
public enum ShopPage
{
    [PageActions(PermissionKeys.OpenAction, ShopAction.View, ShopAction.Edit)]
    Orders,
    [PageActions(PermissionKeys.OpenAction, ShopAction.View)]
    Customers,
}

/// <summary>The actions that the shop's pages share.</summary>
public enum ShopAction
{
    View,
    Edit,
}

/// <summary>An api controller whose endpoints are granted by the pages or by entry.</summary>
[GrantedByPage(ShopPage.Orders, ShopAction.Edit)]
public class OrdersController
{
    [GrantedByEntry]
    public void Ping()
    {
    }
}

/// <summary>Prints the keys of the shop and reads its attributes back.</summary>
public static class Program
{
    public static void Main()
    {
        const string system = "shop";
        System.Console.WriteLine($"entry: {PermissionKeys.Entry(system)}");
        System.Console.WriteLine($"page: {PermissionKeys.Page(system, "Customers", "View")}");
        System.Console.WriteLine($"page: {PermissionKeys.Page(system, ShopPage.Orders, ShopAction.Edit)}");
        System.Console.WriteLine($"open: {PermissionKeys.Open(system, "Customers")}");
        var open = PermissionKeys.Open(system, ShopPage.Orders);
        System.Console.WriteLine($"open: {open}");
        System.Console.WriteLine($"api: {PermissionKeys.Api(system, "Orders", "Ping")}");

        // The attributes are read as a caller's access check would read them.
        foreach (var field in typeof(ShopPage).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            var actions = field.GetCustomAttribute<PageActionsAttribute>().Actions;
            System.Console.WriteLine($"actions of {field.Name}: {string.Join(", ", actions)}");
        }

        var grant = typeof(OrdersController).GetCustomAttribute<GrantedByPageAttribute>();
        System.Console.WriteLine($"OrdersController granted by page {grant.Page}, action {grant.Action}");
        var byEntry = typeof(OrdersController).GetMethod(nameof(OrdersController.Ping))
            .IsDefined(typeof(GrantedByEntryAttribute));
        System.Console.WriteLine($"Ping granted by entry: {byEntry}");

        if (PermissionKeys.TryGetOpenedPage(system, open, out string page)
            && PermissionKeys.TryGetOpenedPage(system, open, out ShopPage typed))
        {
            System.Console.WriteLine($"opened page: {page}, typed: {typed}");
        }

        try
        {
            PermissionKeys.Name("Orders.View");
        }
        catch (System.ArgumentException e)
        {
            System.Console.WriteLine($"refused: {e.Message}");
        }
    }
}
