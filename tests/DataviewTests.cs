/*
 * Drives the administration dataviews under dv/ as a signed-in Tenant. The views covered are
 * members, roles and their links, menus, routes, permission definitions, material groups and
 * materials, system config and the request log, plus the app/file/upload endpoint. Rows are either
 * seeded straight into the shared store or created through each view's save action, then read back
 * through query, list, turn-page-list, edit-data or tree actions. The query body is conditions
 * (field, op, value) with optional orderBy and paging, and Where builds a body with one condition.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Data.Enums;
using BelraNo.Supports;
using Microsoft.Extensions.DependencyInjection;

namespace BackEnd.Tests;

/// <summary>Jobs 7 and 9 to 14: the administration dataviews, materials and upload.</summary>
[Collection("app")]
public class DataviewTests(AppFactory app)
{
    /// <summary>
    /// Reads the id of every row in a JSON array, in the array's order, so comparisons also check
    /// order.
    /// </summary>
    private static long[] Ids(JsonElement rows) => rows.EnumerateArray().Select(r => r.GetProperty("id").GetInt64()).ToArray();

    /// <summary>
    /// Builds a query body with a single condition. The value always travels as a string, even for
    /// ids, as the callers' ToString calls show.
    /// </summary>
    private static object Where(string field, string op, string value) => new { conditions = new[] { new { field, op, value } } };

    /// <summary>
    /// Seeds a member with the shared password. The email may be left out.
    /// </summary>
    private long SeedMember(string? email = null) =>
        app.Seed(new MsMemberEntity { Account = AppFactory.NewName(), Email = email!, Name = "Member", Password = AppFactory.Hash(AppFactory.Password) });

    [Fact]
    public async Task Members_are_listed_without_excluded_roles_approved_and_reset()
    {
        var (client, _) = await app.SignedIn();
        var roleId = app.Seed(new MsRoleEntity { Name = AppFactory.NewName("role") });
        var email = AppFactory.NewName() + "@example.com";
        var withRole = SeedMember();
        var member = SeedMember(email);
        app.Seed(new MsMemberRoleEntity { MemberId = withRole, RoleId = roleId });

        // With the "in" filter on Id, only the two seeded members are considered. The one holding
        // roleId is excluded.
        var list = await client.PostData("dv/ms-member/list", new { conditions = new[] { new { field = "Id", op = "in", value = $"{withRole},{member}" } }, excludeRoleIds = new[] { roleId } });
        Assert.Equal([member], Ids(list));

        // Member approval mirrors account approval: data is the plain password, Valid becomes 1
        // and the role link is added. Rejection with "0" returns an empty string and sets Valid to
        // 0.
        var password = (await client.PostData("dv/ms-member/active", new { id = member.ToString(), approveResult = "1", roles = new[] { new { id = roleId } } })).GetString()!;
        var stored = app.Db.Queryable<MsMemberEntity>().Where(m => m.Id == member).First()!;
        Assert.Equal((1, AppFactory.Hash(password)), (stored.Valid, stored.Password));
        Assert.Single(app.Db.Queryable<MsMemberRoleEntity>().Where(r => r.MemberId == member && r.RoleId == roleId).ToList());
        Assert.Equal("", (await client.PostData("dv/ms-member/active", new { id = withRole.ToString(), approveResult = "0" })).GetString());
        Assert.Equal(0, app.Db.Queryable<MsMemberEntity>().Where(m => m.Id == withRole).First()!.Valid);

        // A reset stores the hash of the returned password. An unknown id yields code 400.
        var reset = (await client.PostData($"dv/ms-member/reset-password/{member}", new { })).GetString()!;
        Assert.Equal(AppFactory.Hash(reset), app.Db.Queryable<MsMemberEntity>().Where(m => m.Id == member).First()!.Password);
        Assert.Equal(400, await (await client.PostAsync("dv/ms-member/reset-password/999999", null)).Code());
    }

    [Fact]
    public async Task Actions_that_NotAllowAccessAction_names_are_gone()
    {
        var (client, _) = await app.SignedIn();
        // The removed actions answer HTTP 404 rather than a JSON envelope. The same action name on
        // another view, such as ms-role/query, still answers 200.
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsJsonAsync("dv/ms-member/turn-page-list", new { })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsJsonAsync("dv/ms-member/query", new { })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsJsonAsync("dv/message/save", new { })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync("dv/ms-role/query", new { })).StatusCode);
        // Without a session the dataview answers 401, so authentication is checked before the
        // action runs.
        Assert.Equal(HttpStatusCode.Unauthorized, (await app.NewClient().PostAsJsonAsync("dv/ms-role/query", new { })).StatusCode);
    }

    [Fact]
    public async Task Roles_load_their_routes_and_permission_points_through_the_link_dataviews()
    {
        var (client, _) = await app.SignedIn();
        // The save action returns the new row's id as data.
        var roleId = (await client.PostData("dv/ms-role/save", new { name = AppFactory.NewName("role"), desc = "Editors" })).GetInt64();
        var routeId = (await client.PostData("dv/ms-route/save", new { name = AppFactory.NewName("r"), title = AppFactory.NewName("T"), route = "/users" })).GetInt64();
        var pointId = app.Seed(new Permission { Key = AppFactory.NewName("k"), Name = "Add" });
        await client.PostData("dv/ms-role-route/save", new { roleId, routeId });
        await client.PostData("dv/ms-role-permission-point/save", new { roleId, permissionPointDefId = pointId });

        // The role's edit data includes its linked routes and permission points, taken from the
        // link rows saved just above.
        var role = await client.GetData($"dv/ms-role/get-edit-data-by-rec-id/{roleId}");
        Assert.Equal([routeId], Ids(role.GetProperty("routes")));
        Assert.Equal([pointId], Ids(role.GetProperty("permissionPoints")));
        // The link view can also be queried on its own, filtered by RoleId.
        var links = await client.PostData("dv/ms-role-route/query", Where("RoleId", "eq", roleId.ToString()));
        Assert.Equal(routeId, Assert.Single(links.EnumerateArray()).GetProperty("routeId").GetInt64());
    }

    [Fact]
    public async Task Saving_a_menu_replaces_its_permission_points_and_routes_and_lists_join_the_route()
    {
        var (client, _) = await app.SignedIn();
        var routeTitle = AppFactory.NewName("T");
        var routeId = app.Seed(new MsRoute { Name = AppFactory.NewName("r"), Title = routeTitle, Route = "/a" });
        var first = new { key = AppFactory.NewName("k"), name = "Add" };
        // The first save creates the menu with two permission points and links routeId.
        var menuId = (await client.PostData("dv/ms-menu/save", new { title = "Users", routeId, permissionPoints = new[] { first, new { key = AppFactory.NewName("k"), name = "Edit" } } })).GetInt64();
        var childRoute = new { name = AppFactory.NewName("r"), title = AppFactory.NewName("T"), route = "/b" };
        // The second save with the menu's id sends only the first point and one new child route.
        // Afterwards only that point remains for the menu, while the title "Users", which this
        // save does not send, is kept.
        await client.PostData("dv/ms-menu/save", new { id = menuId, permissionPoints = new[] { first }, routes = new[] { childRoute } });

        // A menu query row carries routeTitle, taken from the linked route, along with the nested
        // permission points and routes.
        var menu = Assert.Single((await client.PostData("dv/ms-menu/query", Where("Id", "eq", menuId.ToString()))).EnumerateArray());
        Assert.Equal(("Users", routeTitle), (menu.GetProperty("title").GetString(), menu.GetProperty("routeTitle").GetString()));
        Assert.Equal([first.key], menu.GetProperty("permissionPoints").EnumerateArray().Select(p => p.GetProperty("key").GetString()));
        Assert.Equal([childRoute.name], menu.GetProperty("routes").EnumerateArray().Select(p => p.GetProperty("name").GetString()));
        // The store agrees: exactly one Permission row is left for the menu.
        Assert.Single(app.Db.Queryable<Permission>().Where(p => p.MenuId == menuId).ToList());
    }

    [Fact]
    public async Task Member_role_rows_load_their_member_and_definitions_are_saved()
    {
        var (client, _) = await app.SignedIn();
        var member = SeedMember();
        var roleId = app.Seed(new MsRoleEntity { Name = AppFactory.NewName("role") });
        // The member-role query row nests the linked member, so its id can be compared with the
        // seeded one.
        await client.PostData("dv/ms-member-role/add", new { memberId = member, roleId });
        var row = Assert.Single((await client.PostData("dv/ms-member-role/query", Where("RoleId", "eq", roleId.ToString()))).EnumerateArray());
        Assert.Equal(member, row.GetProperty("member").GetProperty("id").GetInt64());

        var key = AppFactory.NewName("k");
        var defId = (await client.PostData("dv/ms-permission-point-def/save", new { menuId = 1, key, name = "Export" })).GetInt64();
        Assert.Equal(key, (await client.GetData($"dv/ms-permission-point-def/get-detail-main-rec-id/{defId}")).GetProperty("key").GetString());
    }

    [Fact]
    public async Task A_query_filters_orders_and_pages_with_the_total()
    {
        var (client, _) = await app.SignedIn();
        var prefix = AppFactory.NewName("p");
        // Seeds five routes named prefix-1 to prefix-5, out of order. All five match the "like"
        // filter on the prefix.
        foreach (var n in new[] { 3, 1, 5, 2, 4 }) app.Seed(new MsRoute { Name = $"{prefix}-{n}", Title = $"{prefix}-{n}", Route = "/" });

        var response = await client.PostAsJsonAsync("dv/ms-route/turn-page-list", new
        {
            pageNum = 2, pageRecCount = 2,
            conditions = new[] { new { field = "name", op = "like", value = prefix } },
            orderBy = new[] { new { field = "Name", desc = true } },
        });
        var body = await response.Body();
        Assert.Equal(5, body.GetProperty("totalRecCount").GetInt32());
        // Sorted by Name descending, the order is 5, 4, 3, 2, 1. Page 2 with 2 rows per page skips
        // the first two, giving 3 and 2. totalRecCount is 5, the count before paging.
        Assert.Equal([$"{prefix}-3", $"{prefix}-2"], body.GetProperty("data").EnumerateArray().Select(r => r.GetProperty("name").GetString()));
        // An operator the query doesn't accept ("between" with one value) gives code 400.
        Assert.Equal(400, await (await client.PostAsJsonAsync("dv/ms-route/query", Where("Name", "between", "x"))).Code());
    }

    [Fact]
    public async Task Export_is_a_csv_headed_by_the_column_titles()
    {
        var (client, _) = await app.SignedIn();
        var name = AppFactory.NewName("r");
        app.Seed(new MsRoute { Name = name, Title = "Title, with comma", Icon = "mdi-x", Route = "/x" });
        var csv = await (await client.PostAsJsonAsync("dv/ms-route/export", Where("Name", "eq", name))).Content.ReadAsStringAsync();
        // The header row uses the column titles, and a value containing a comma is quoted.
        Assert.Equal(["图标,路由名称,路由标题,路由定义", $"mdi-x,{name},\"Title, with comma\",/x"], csv.TrimEnd().Split(Environment.NewLine));
    }

    [Fact]
    public async Task Material_groups_nest_in_the_tree_and_materials_are_listed()
    {
        var (client, _) = await app.SignedIn();
        var rootId = (await client.PostData("dv/ms-material-group/save", new { desc = AppFactory.NewName("root") })).GetInt64();
        var childId = (await client.PostData("dv/ms-material-group/save", new { desc = "child", parentGroupId = rootId })).GetInt64();
        var materialId = (await client.PostData("dv/ms-material/save", new { desc = "logo", materialGroupId = childId, type = 1, path = "/uploads/logo.png" })).GetInt64();

        // The tree nodes use value for the group id and label for its text. The child group sits
        // in its parent's children.
        var root = (await client.GetData("dv/material-group-tree/tree")).EnumerateArray().Single(n => n.GetProperty("value").GetInt64() == rootId);
        var child = Assert.Single(root.GetProperty("children").EnumerateArray());
        Assert.Equal(("child", "mdi-folder-multiple-image"), (child.GetProperty("label").GetString(), child.GetProperty("icon").GetString()));
        Assert.Equal([materialId], Ids(await client.PostData("dv/ms-material/query", Where("MaterialGroupId", "eq", childId.ToString()))));
    }

    [Fact]
    public async Task Config_and_request_log_lists_leave_out_their_large_columns()
    {
        var (client, _) = await app.SignedIn();
        var key = AppFactory.NewName("key");
        // The config row's value is stored on save but comes back null in the page list. Only the
        // edit data carries it.
        var configId = (await client.PostData("dv/ms-sys-config/save", new { key, type = "text", value = "secret" })).GetInt64();
        var listed = Assert.Single((await client.PostData("dv/ms-sys-config/turn-page-list", Where("Key", "eq", key))).EnumerateArray());
        Assert.Equal(JsonValueKind.Null, listed.GetProperty("value").ValueKind);
        Assert.Equal("secret", (await client.GetData($"dv/ms-sys-config/get-edit-data-by-rec-id/{configId}")).GetProperty("value").GetString());

        // The request-log page list likewise leaves content null.
        var log = (await client.PostData("dv/ms-request-log/turn-page-list", new { })).EnumerateArray().First();
        Assert.Equal(JsonValueKind.Null, log.GetProperty("content").ValueKind);
    }

    private static MultipartFormDataContent Upload(string fileName, params (string Name, string Value)[] fields)
    {
        // Each upload carries a 3-byte file under the field "file", plus any extra form fields
        // given.
        var form = new MultipartFormDataContent { { new ByteArrayContent([1, 2, 3]), "file", fileName } };
        foreach (var (name, value) in fields) form.Add(new StringContent(value), name);
        return form;
    }

    [Fact]
    public async Task Upload_stores_the_file_and_files_it_as_material()
    {
        var (client, _) = await app.SignedIn();
        // The returned url serves back the same three bytes.
        var url = (await (await client.PostAsync("app/file/upload", Upload("photo.png"))).Data()).GetProperty("url").GetString()!;
        Assert.Equal([1, 2, 3], await client.GetByteArrayAsync(url));

        var groupId = app.Seed(new MaterialGroup { Desc = AppFactory.NewName("g") });
        // With saveToMaterial and a groupId, a Material row is added in that group. An .mp4 is
        // typed VIDEO, and its path is the returned url.
        var filed = (await (await client.PostAsync("app/file/upload", Upload("clip.mp4", ("saveToMaterial", "1"), ("groupId", groupId.ToString())))).Data()).GetProperty("url").GetString();
        var material = app.Db.Queryable<Material>().Where(m => m.MaterialGroupId == groupId).First()!;
        Assert.Equal((MaterialTypeEnum.VIDEO, filed), (material.Type, material.Path));
    }

    [Fact]
    public async Task Upload_refuses_a_disallowed_file_and_removes_one_without_a_group()
    {
        var (client, _) = await app.SignedIn();
        Assert.Equal("上传文件不合法！", (await (await client.PostAsync("app/file/upload", Upload("run.exe"))).Body()).GetProperty("msg").GetString());

        // The count is taken from the storage provider's folder. A refused material upload must
        // leave no new file behind.
        var folder = app.Services.GetRequiredService<LocalStorageProvider>().Folder;
        var before = Directory.GetFiles(folder).Length;
        var refused = await client.PostAsync("app/file/upload", Upload("doc.pdf", ("saveToMaterial", "1")));
        Assert.Equal("素材上传失败!请指定素材分组!", (await refused.Body()).GetProperty("msg").GetString());
        // The file count is unchanged, so the material upload refused for lack of a group leaves
        // no stored file behind.
        Assert.Equal(before, Directory.GetFiles(folder).Length);
    }
}
