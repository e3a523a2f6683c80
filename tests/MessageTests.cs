/*
 * Exercises the message module over HTTP with signed-in clients from the shared app fixture:
 * receiver lookups, message and notification types, sending to members or roles, inbox reading and
 * unread counts, the SignalR push and to-dos. Send posts one message with a chosen broadcast range
 * and targets, and Inbox reads back the caller's rows. Each test signs in fresh accounts, so a
 * single-row inbox assertion means exactly the messages that test sent. Data seeded by other tests
 * in the "app" collection can still be present, so shared lists are checked with Contains and
 * unique names.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using BelraNo.Ms.Data.Entitys;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.SignalR.Client;

namespace BackEnd.Tests;

/// <summary>Jobs 15 to 21: receivers, message types, sending, the inbox, to-dos and notifications.</summary>
[Collection("app")]
public class MessageTests(AppFactory app)
{
    /// <summary>
    /// Posts pageRecCount 0 and flattens the returned data array; the tests treat the result as
    /// every inbox row of the calling account.
    /// </summary>
    private static async Task<JsonElement[]> Inbox(HttpClient client) =>
        (await client.PostData("dv/message/turn-page-list", new { pageRecCount = 0 })).EnumerateArray().ToArray();

    /// <summary>
    /// As the tests use it, range 1 targets member ids and range 2 role ids. The title gets a
    /// unique "title" prefix, so later checks use StartsWith, and "MS" is the one value
    /// notification/types lists.
    /// </summary>
    private static Task<JsonElement> Send(HttpClient client, int range, params long[] targets) =>
        client.PostData("dv/message/send", new { title = AppFactory.NewName("title"), content = "Hello", broadcastRangeType = range, broadcastRangeTargets = targets, notificationTypes = new[] { "MS" } });

    [Fact]
    public async Task Receivers_are_listed_by_type()
    {
        var (client, _) = await app.SignedIn();
        var types = await client.GetData("dv/message/receiver/types");
        // Exactly two receiver types, in this order.
        Assert.Equal(["MEMBER", "ROLE"], types.EnumerateArray().Select(t => t.GetProperty("value").GetString()));

        var account = app.SeedAccount();
        // MEMBER with recIds limits the rows to those ids, so one seeded id gives one row labelled
        // with its account name.
        var members = await client.PostData("dv/message/receiver/data", new { type = "MEMBER", recIds = new[] { account.Id } });
        Assert.Equal(account.Account, Assert.Single(members.EnumerateArray()).GetProperty("label").GetString());
        var roleId = app.Seed(new MsRole { Name = AppFactory.NewName("role"), Desc = "Readers" });
        // ROLE without recIds returns roles in general, so the seeded role is found by its id
        // among roles other tests may have added.
        Assert.Contains((await client.PostData("dv/message/receiver/data", new { type = "ROLE" })).EnumerateArray(), r => r.GetProperty("value").GetInt64() == roleId);
        // An unknown receiver type gives JSON null data rather than an empty array.
        Assert.Equal(JsonValueKind.Null, (await client.PostData("dv/message/receiver/data", new { type = "NOBODY" })).ValueKind);
    }

    [Fact]
    public async Task Types_come_from_the_settings_and_the_notification_services()
    {
        var (client, _) = await app.SignedIn();
        var types = await client.GetData("dv/message/types");
        Assert.Equal(["Message", "Todo"], types.EnumerateArray().Select(t => t.GetProperty("name").GetString()));
        Assert.Equal("MS", Assert.Single((await client.GetData("notification/types")).EnumerateArray()).GetProperty("value").GetString());
    }

    [Fact]
    public async Task A_message_reaches_each_receiver_inbox_only()
    {
        var (sender, _) = await app.SignedIn();
        var (first, firstAccount) = await app.SignedIn();
        var (second, secondAccount) = await app.SignedIn();
        // One send with range 1 and two member ids.
        await Send(sender, 1, firstAccount.Id, secondAccount.Id);

        var row = Assert.Single(await Inbox(first));
        // Each receiver gets its own row carrying its own member id and the type Message.
        Assert.Equal((firstAccount.Id, "Message"), (row.GetProperty("memberId").GetInt64(), row.GetProperty("type").GetString()));
        Assert.StartsWith("title", row.GetProperty("title").GetString());
        Assert.Equal(secondAccount.Id, Assert.Single(await Inbox(second)).GetProperty("memberId").GetInt64());

        // Reading by messageId returns the content and marks the row read: the unread count goes 1
        // to 0 and isRead becomes 1, while the second receiver's count stays at 1, so read state
        // is kept per receiver.
        Assert.Equal(1, (await first.GetData("dv/message/unread/count")).GetInt32());
        var messageId = row.GetProperty("messageId").GetInt64();
        Assert.Equal("Hello", (await first.GetData($"dv/message/read/{messageId}")).GetProperty("content").GetString());
        Assert.Equal(0, (await first.GetData("dv/message/unread/count")).GetInt32());
        Assert.Equal(1, Assert.Single(await Inbox(first)).GetProperty("isRead").GetInt32());
        Assert.Equal(1, (await second.GetData("dv/message/unread/count")).GetInt32());
    }

    [Fact]
    public async Task A_role_range_reaches_the_role_members_and_an_unknown_range_nobody()
    {
        var (sender, _) = await app.SignedIn();
        var (receiver, account) = await app.SignedIn();
        var roleId = app.Seed(new MsRole { Name = AppFactory.NewName("role") });
        // The role link is what makes range 2 with this role id reach the account.
        app.Seed(new MsAccountRole { AccountId = account.Id, RoleId = roleId });

        await Send(sender, 2, roleId);
        Assert.Single(await Inbox(receiver));
        // Range 3 delivers nothing: the inbox still holds only the role message.
        await Send(sender, 3, account.Id);
        Assert.Single(await Inbox(receiver));
    }

    [Fact]
    public async Task The_hub_pushes_a_sent_message_to_the_signed_in_receiver()
    {
        var account = app.SeedAccount();
        // Cookies are not handled by the client, so the auth cookie is taken from Set-Cookie by
        // hand and handed to the hub.
        var client = app.CreateClient(new WebApplicationFactoryClientOptions { HandleCookies = false });
        client.DefaultRequestHeaders.Add("X-Client-Id", "hub-client");
        // Keeps only the name=value part before the first ';' of the first Set-Cookie header.
        var cookie = (await app.Login(client, account.Account)).Headers.GetValues("Set-Cookie").First().Split(';')[0];

        // Connections run over the test server's handler and use long polling, so every hub
        // request goes through plain HTTP calls to that handler.
        HubConnection Connect(string? withCookie) => new HubConnectionBuilder().WithUrl(new Uri(app.Server.BaseAddress, "hubs/notification"), options =>
        {
            options.HttpMessageHandlerFactory = _ => app.Server.CreateHandler();
            options.Transports = HttpTransportType.LongPolling;
            if (withCookie != null) options.Headers["Cookie"] = withCookie;
        }).Build();

        // Without the cookie the negotiate request fails with 401.
        var anonymous = await Assert.ThrowsAsync<HttpRequestException>(() => Connect(null).StartAsync());
        Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);

        await using var hub = Connect(cookie);
        var received = new TaskCompletionSource<JsonElement>();
        // The handler is registered before StartAsync so no push is missed, and TrySetResult lets
        // only the first push complete the task.
        hub.On<JsonElement>("Message", data => received.TrySetResult(data));
        await hub.StartAsync();
        var (sender, senderAccount) = await app.SignedIn();
        await Send(sender, 1, account.Id);

        // Bounds the wait at ten seconds; a missing push fails the test with a timeout.
        var push = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(("Message", senderAccount.Account), (push.GetProperty("type").GetString(), push.GetProperty("sender").GetProperty("nickName").GetString()));
        Assert.StartsWith("title", push.GetProperty("intro").GetString());
    }

    [Fact]
    public async Task A_todo_messages_its_related_members_and_changes_only_its_status()
    {
        var (creator, creatorAccount) = await app.SignedIn();
        var (related, relatedAccount) = await app.SignedIn();
        var meta = await creator.GetData("dv/todo/meta");
        // The meta lists four status types; the priority label at index 2 is checked as given.
        Assert.Equal(4, meta.GetProperty("statusTypes").GetArrayLength());
        Assert.Equal("紧急", meta.GetProperty("priorityTypes")[2].GetProperty("label").GetString());

        var intro = AppFactory.NewName("todo");
        await creator.PostData("dv/todo/create", new { memberId = creatorAccount.Id, intro, content = "Details", relatedMemberIds = new[] { relatedAccount.Id } });
        var todo = app.Db.Queryable<MsMemberTodoEntity>().Where(t => t.Intro == intro).First()!;
        Assert.Equal(creatorAccount.Id, todo.Creator);
        var row = Assert.Single(await Inbox(related));
        Assert.Equal(("Todo", $"{creatorAccount.Account}->{intro}"), (row.GetProperty("type").GetString(), row.GetProperty("title").GetString()));

        // Status 2 stores COMPLETED, and the unchanged intro shows that only the status is
        // written.
        await creator.PostData("dv/todo/modify/status", new { id = todo.Id, status = 2 });
        var changed = app.Db.Queryable<MsMemberTodoEntity>().Where(t => t.Id == todo.Id).First()!;
        Assert.Equal((BelraNo.Ms.Data.Enums.MsTodoStatusEnum.COMPLETED, intro), (changed.Status, changed.Intro));
        // An unknown id fails, so the raw body is read to check the error message.
        Assert.Equal("待办事项不存在", (await (await creator.PostAsJsonAsync("dv/todo/modify/status", new { id = 999999, status = 1 })).Body()).GetProperty("msg").GetString());
        Assert.Contains((await creator.PostData("dv/todo/query", new { })).EnumerateArray(), t => t.GetProperty("id").GetInt64() == todo.Id);
    }
}
